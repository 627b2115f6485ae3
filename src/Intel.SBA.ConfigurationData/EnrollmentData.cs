using Intel.SBA.ServiceManager.Common;

namespace Intel.SBA.ConfigurationData
{
    /// <summary>The service's integration with the vPro console (IEC).</summary>
    public enum IntegrationMode
    {
        OFF,
        ON,
        ON_SET,
        SHUTDOWN_ON_UNINTEGRATION
    }

    /// <summary>The state of an integration with the vPro console.</summary>
    public class VproInteropData
    {
        public IntegrationMode IntegrationMode { get; set; }

        /// <summary>When a running integration is abandoned (ticks; 0: none running).</summary>
        public long IntegrationTimeout { get; set; }
    }

    /// <summary>The service's configuration: whether and by whom it was configured.</summary>
    public class EnrollmentData
    {
        public EnrollmentData()
        {
            ServiceCredentials = new ServiceCredentials();
            VproInteropData = new VproInteropData();
            PasswordSessionData = new SessionLockoutData();
            RemediationAnswerSessionData = new SessionLockoutData();
        }

        public bool ServiceConfigured { get; set; }

        public ServiceCredentials ServiceCredentials { get; set; }

        public VproInteropData VproInteropData { get; set; }

        public SessionLockoutData PasswordSessionData { get; set; }

        public SessionLockoutData RemediationAnswerSessionData { get; set; }

        /// <summary>The configuration was reported to the update service.</summary>
        public bool ConfigureEventSent { get; set; }

        public string LastKnownCulture { get; set; }

        /// <summary>The Windows release the service last ran on.</summary>
        public Intel.SBA.Utils.Version OperatingSystemVersionData { get; set; }

        /// <summary>
        /// Forgets the configuration, as a new EnrollmentData holds none. The object stays the one
        /// the service saves, and the lock-out data stay the ones its lockers count in.
        /// </summary>
        public void Clear()
        {
            ServiceConfigured = false;
            ServiceCredentials = new ServiceCredentials();
            VproInteropData = new VproInteropData();
            ConfigureEventSent = false;
            LastKnownCulture = null;
            OperatingSystemVersionData = Intel.SBA.Utils.Version.Unknown;
        }
    }

    /// <summary>The state of the software update check.</summary>
    public class UpdateData
    {
        /// <summary>Time of the last successful check (invariant culture).</summary>
        public string LastCheckForUpdate { get; set; }

        public bool UpdateAvailable { get; set; }

        /// <summary>The user accepted the licence under which updates are checked for.</summary>
        public bool AutoUpdateEnableByAcceptingLicense { get; set; }
    }

    /// <summary>Counters and the trusted key of settings profiles.</summary>
    public class ExportImportData
    {
        public int ExportedVersion { get; set; }

        public int ImportedVersion { get; set; }

        /// <summary>The key that signed the last imported profile.</summary>
        public System.Security.Cryptography.RSAParameters PublicKey { get; set; }
    }

    /// <summary>The power scheme settings saved to be restored later (null: nothing to restore).</summary>
    public class WindowsPowerManagementData
    {
        public PowerSchemeSettings PowerSchemeSettings { get; set; }
    }
}
