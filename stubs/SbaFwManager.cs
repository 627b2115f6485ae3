// Stand-in for the platform firmware (the management engine reached over HECI and WS-Man) behind
// IntelSba.ISbaFwManager. The device's state is kept in the file $SBA_STUB_STATE/firmware.xml
// (default: <temp>/sba-stubs/firmware.xml); without the file it is a capable (SBA, vPro, CCM
// provisioned, standard power package), unconfigured machine. Accounts are checked against the
// stored ones (user and SHA-256 of the password). Compiled into 014 (IntelSba).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Intel.SBA.ServiceManager.Common;

namespace IntelSba
{
    public class SbaFwManager : ISbaFwManager
    {
        public class Account
        {
            public string User { get; set; }
            public string PasswordHash { get; set; }
        }

        public class FirmwareState
        {
            public bool SbaMachine = true;
            public bool VProMachine = true;
            public ProvisioningMode ProvisioningMode = ProvisioningMode.CCM_PROVISIONED;
            public PowerPackage PowerPackage = PowerPackage.Standard;
            public string HeciVersion = "11.0.0.1202";
            public Realm[] RequiredRealms = { Realm.Redirection, Realm.RemoteControl };
            public bool Configured;
            public List<Account> Accounts = new List<Account>();
            public DateTime LastTimeSync;
            public string AlarmClockNamesVersion;
        }

        private static readonly object Sync = new object();

        private static string StateFile
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("SBA_STUB_STATE") ?? Path.Combine(Path.GetTempPath(), "sba-stubs"), "firmware.xml"); }
        }

        private static T Use<T>(Func<FirmwareState, T> operation)
        {
            lock (Sync)
            {
                var serializer = new XmlSerializer(typeof(FirmwareState));
                FirmwareState state;
                if (File.Exists(StateFile))
                {
                    using (var stream = File.OpenRead(StateFile))
                    {
                        state = (FirmwareState)serializer.Deserialize(stream);
                    }
                }
                else
                {
                    state = new FirmwareState();
                }
                T result = operation(state);
                Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
                using (var stream = File.Create(StateFile))
                {
                    serializer.Serialize(stream, state);
                }
                return result;
            }
        }

        private static string Hash(SecureString password)
        {
            if (password == null)
            {
                return null;
            }
            IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(password);
            try
            {
                using (var sha = SHA256.Create())
                {
                    return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Marshal.PtrToStringUni(text))));
                }
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(text);
            }
        }

        private static bool Authenticated(FirmwareState state, Credentials credentials)
        {
            return credentials != null && state.Accounts.Any(a => a.User == credentials.User && a.PasswordHash == Hash(credentials.Password));
        }

        private static Status Authenticate(FirmwareState state, Credentials credentials)
        {
            if (!state.Configured)
            {
                return Status.NotConfigured;
            }
            return Authenticated(state, credentials) ? Status.Success : Status.AuthenticationFailed;
        }

        public Status IsFwConfigured(out bool configured)
        {
            configured = Use(s => s.Configured);
            return Status.Success;
        }

        public Status Enroll(Credentials amtAdmin, Credentials fwUser)
        {
            return Use(s =>
            {
                if (s.Configured)
                {
                    return Status.AlreadyConfigured;
                }
                if (amtAdmin == null || !amtAdmin.Ready || fwUser == null || !fwUser.Ready)
                {
                    return Status.InvalidParameter;
                }
                s.Configured = true;
                s.Accounts = new List<Account>
                {
                    new Account { User = amtAdmin.User, PasswordHash = Hash(amtAdmin.Password) },
                    new Account { User = fwUser.User, PasswordHash = Hash(fwUser.Password) }
                };
                return Status.Success;
            });
        }

        public Status UnConfigure()
        {
            return Use(s =>
            {
                s.Configured = false;
                s.Accounts.Clear();
                return Status.Success;
            });
        }

        public Status GetProvisioningMode(out ProvisioningMode mode)
        {
            mode = Use(s => s.ProvisioningMode);
            return Status.Success;
        }

        public Status IsSbaMachine(out bool isSbaMachine)
        {
            isSbaMachine = Use(s => s.SbaMachine);
            return Status.Success;
        }

        public Status IsVProMachine(out bool isVProMachine)
        {
            isVProMachine = Use(s => s.VProMachine);
            return Status.Success;
        }

        public Status VerifyAccount(Credentials credentials, PowerPackage expectedPowerPackage)
        {
            return Use(s =>
            {
                Status status = Authenticate(s, credentials);
                return status == Status.Success && s.PowerPackage != expectedPowerPackage ? Status.InvalidParameter : status;
            });
        }

        public Status GetRequiredRealms(out List<Realm> realms)
        {
            realms = Use(s => new List<Realm>(s.RequiredRealms));
            return Status.Success;
        }

        public Status GetHeciVersion(ref uint major, ref uint minor, ref uint hotfix, ref uint build)
        {
            uint[] parts = Use(s => s.HeciVersion.Split('.').Select(uint.Parse).ToArray());
            major = parts[0];
            minor = parts[1];
            hotfix = parts[2];
            build = parts[3];
            return Status.Success;
        }

        public Status SynchNetworkTime(Credentials credentials)
        {
            return Use(s =>
            {
                Status status = Authenticate(s, credentials);
                if (status == Status.Success)
                {
                    s.LastTimeSync = DateTime.UtcNow;
                }
                return status;
            });
        }

        public Status UpgradeSbaAlarmClockNames(Credentials credentials, Version previousVersion)
        {
            return Use(s =>
            {
                Status status = Authenticate(s, credentials);
                if (status == Status.Success)
                {
                    s.AlarmClockNamesVersion = typeof(SbaFwManager).Assembly.GetName().Version.ToString();
                }
                return status;
            });
        }

        public Status IsWsmanConfigured(Credentials credentials)
        {
            return Use(s => Authenticate(s, credentials));
        }

        public Status GetPowerPackage(Credentials credentials, out PowerPackage powerPackage)
        {
            var result = Use(s => Tuple.Create(Authenticate(s, credentials), s.PowerPackage));
            powerPackage = result.Item2;
            return result.Item1;
        }
    }
}
