using System;
using System.Collections.Generic;
using System.IO;
using Intel.SBA.Utils;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// Facts about the product that every part shares: where its data lies, its name, the ids of
    /// its applications.
    /// </summary>
    public static class GlobalApplicationInfo
    {
        private static string _applicationDataPath =
            Path.Combine(Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel"), "SBA"), "Theme"), string.Empty);

        /// <summary>
        /// The folder of the product's data files, ending with a separator (file names are
        /// appended to it).
        /// </summary>
        public static string ApplicationDataPath
        {
            get { return _applicationDataPath; }
            set { _applicationDataPath = value; }
        }

        /// <summary>The product name shipped with the product.</summary>
        public static string DefaultIntelProductName
        {
            get { return LocalizedMessages.GetMessage(MessagesId.IntelSba); }
        }

        /// <summary>The product name shown to the user.</summary>
        public static string ProductName
        {
            get { return DefaultIntelProductName; }
        }

        /// <summary>The product name in logs: never translated.</summary>
        public static string NonLocalizedProductName
        {
            get { return LocalizedMessages.GetUnlocalizedMessage(MessagesId.IntelSba); }
        }

        /// <summary>Installed product versions this wizard can customize (substrings of the version).</summary>
        public static readonly IEnumerable<string> validVersions = new[] { "1.2", "2.0" };

        // The applications of the product, by id.
        public static readonly Guid EnergySaverGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7001");
        public static readonly Guid UsbBlockerGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7002");
        public static readonly Guid WirelessDisplayGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7003");
        public static readonly Guid SmartConnectGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7004");
        public static readonly Guid IntelAppUpGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7005");
        public static readonly Guid PcHealthGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7006");
        public static readonly Guid SwMonitorGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7007");
        public static readonly Guid BackupRecoverGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7008");
        public static readonly Guid RemoteUsbUnblockGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7009");
        public static readonly Guid IntelAntiTheftGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f700a");
    }
}
