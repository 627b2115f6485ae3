using System;
using System.Runtime.InteropServices;
using Intel.SBA.Common.Configuration;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// The update client's description of the installed product (version and subject), read by the
    /// update library.
    /// </summary>
    public class TangoCreekXmlFile : XmlFile<TangoCreekXmlFile>
    {
        private static TangoCreekXmlFile _instance;

        public static TangoCreekXmlFile Instance
        {
            get
            {
                return _instance ?? (_instance = new TangoCreekXmlFile
                {
                    FullFileName = GlobalApplicationInfo.ApplicationDataPath + "TangoCreek.xml",
                    Version = typeof(TangoCreekXmlFile).Assembly.GetName().Version.ToString(),
                    Subject = GlobalApplicationInfo.ProductName
                });
            }
        }

        public string Version { get; set; }

        public string Subject { get; set; }
    }

    /// <summary>Notices to the update service.</summary>
    public static class TangoCreekUtil
    {
        /// <summary>Tells the update service that the product was configured; 0 on success.</summary>
        public static int ConfigurationNotificationEvent()
        {
            return UpdateUtils.NativeMethods.SbaUpdateNotifyConfigured(TangoCreekXmlFile.Instance.Version);
        }
    }

    /// <summary>The update library: asks the update service whether a newer version exists.</summary>
    public class UpdateUtils
    {
        public enum SbaUpdateStatus
        {
            SbaUpdateStatusCurrent,
            SbaUpdateStatusAvailable
        }

        /// <summary>Opens a session with the update service; 0 on success.</summary>
        public int InitUpdate(out IntPtr session)
        {
            return NativeMethods.SbaUpdateInit(TangoCreekXmlFile.Instance.Version, out session);
        }

        public int GetUpdateStatus(IntPtr session, out SbaUpdateStatus status)
        {
            int value;
            int result = NativeMethods.SbaUpdateGetStatus(session, out value);
            status = (SbaUpdateStatus)value;
            return result;
        }

        public void Cleanup(IntPtr session)
        {
            NativeMethods.SbaUpdateCleanup(session);
        }

        internal static class NativeMethods
        {
            [DllImport("SbaUpdate.dll", CharSet = CharSet.Ansi)]
            internal static extern int SbaUpdateInit(string installedVersion, out IntPtr session);

            [DllImport("SbaUpdate.dll")]
            internal static extern int SbaUpdateGetStatus(IntPtr session, out int status);

            [DllImport("SbaUpdate.dll")]
            internal static extern void SbaUpdateCleanup(IntPtr session);

            [DllImport("SbaUpdate.dll", CharSet = CharSet.Ansi)]
            internal static extern int SbaUpdateNotifyConfigured(string installedVersion);
        }
    }
}
