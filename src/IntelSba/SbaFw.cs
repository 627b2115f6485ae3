using System;
using System.Collections.Generic;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.ServiceManager.Common.Contracts;

namespace IntelSba
{
    /// <summary>The result of a firmware operation.</summary>
    public enum Status : uint
    {
        Success = 0,
        AuthenticationFailed = 1,
        NotConfigured = 2,
        AlreadyConfigured = 3,
        InvalidParameter = 4
    }

    /// <summary>How the firmware's management engine is provisioned.</summary>
    public enum ProvisioningMode
    {
        /// <summary>Old firmware, never provisioned in client control mode: it cannot be configured.</summary>
        CCM_UNPROVISIONED,
        CCM_PROVISIONED
    }

    /// <summary>The firmware's power package.</summary>
    public enum PowerPackage
    {
        Standard,
        Performance
    }

    /// <summary>A realm of the firmware that an account may need for authentication before the OS runs.</summary>
    public enum Realm
    {
        Redirection,
        RemoteControl
    }

    /// <summary>The platform firmware (management engine) as the service uses it.</summary>
    public interface ISbaFwManager
    {
        Status IsFwConfigured(out bool configured);
        Status Enroll(Credentials amtAdmin, Credentials fwUser);
        Status UnConfigure();
        Status GetProvisioningMode(out ProvisioningMode mode);
        Status IsSbaMachine(out bool isSbaMachine);
        Status IsVProMachine(out bool isVProMachine);
        Status VerifyAccount(Credentials credentials, PowerPackage expectedPowerPackage);
        Status GetRequiredRealms(out List<Realm> realms);
        Status GetHeciVersion(ref uint major, ref uint minor, ref uint hotfix, ref uint build);
        Status SynchNetworkTime(Credentials credentials);
        Status UpgradeSbaAlarmClockNames(Credentials credentials, Version previousVersion);
        Status IsWsmanConfigured(Credentials credentials);
        Status GetPowerPackage(Credentials credentials, out PowerPackage powerPackage);
    }

    /// <summary>Gives the firmware of this machine.</summary>
    public static class SbaFwManagerFactory
    {
        private static readonly ISbaFwManager FwManager = new SbaFwManager();

        public static ISbaFwManager Instance
        {
            get { return FwManager; }
        }
    }

    /// <summary>Runs a firmware operation again, after a pause, while it fails.</summary>
    public static class FwOperationRetryer
    {
        public static Status RetryIfFail(string operationName, Func<Status> operation, TimeSpan pause, int tries, ILogger logger)
        {
            Status status = operation();
            for (int retry = 1; retry < tries && status != Status.Success; retry++)
            {
                logger.Warning(operationName + " failed with status " + status + ", retrying");
                System.Threading.Thread.Sleep(pause);
                status = operation();
            }
            return status;
        }
    }
}
