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
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel", "SBA", "Theme") + Path.DirectorySeparatorChar;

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

        /// <summary>
        /// Nothing here is kept per culture (every value is read when asked), so a change of
        /// culture leaves nothing to forget.
        /// </summary>
        public static void ResetData()
        {
        }

        /// <summary>Set (DWORD 1) in the product's registry key when the user asked not to be reminded of driver updates.</summary>
        public static bool DontRemindOnDriverUpdate
        {
            get
            {
                using (Microsoft.Win32.RegistryKey key = RegistryInterface.SbaRegistryKey)
                {
                    return key != null && 1.Equals(key.GetValue("DontRemindOnDriverUpdate"));
                }
            }
        }

        /// <summary>A reseller customized the product: its UI settings file exists for a supported language.</summary>
        public static bool IsSbaCustomized
        {
            get
            {
                string fileName = LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataFileName);
                foreach (string language in LocalizationHelper.SupportedLanguages)
                {
                    if (File.Exists(Path.Combine(Path.Combine(ApplicationDataPath, language), fileName)))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>Days between two reminders of the notifier task.</summary>
        public const int IntervalBetweenNotificationsInDays = 7;

        /// <summary>Days before the notifier task first reminds the user.</summary>
        public const int DelayBeforeFirstNotificationInDays = 1;

        /// <summary>The product's own applications: its UI, its credentials (the service's security settings), its associate data.</summary>
        public static readonly Guid SbaUiGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7010");
        public static readonly Guid SbaCredentialsGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7011");
        public static readonly Guid CcfDataGuid = new Guid("3c0a6b1e-52a4-4f7e-9f0b-1d2e5a6f7012");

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
