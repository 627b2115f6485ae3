using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>The service's own entry in the service control manager.</summary>
    public static class SbaServiceController
    {
        public const string ServiceName = "SbaService";

        /// <summary>Sets the service to start automatically, delayed, from the next boot on.</summary>
        public static void SetServiceToStartAtDelayedStart()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName))
            {
                key.SetValue("Start", 2, RegistryValueKind.DWord);
                key.SetValue("DelayedAutostart", 1, RegistryValueKind.DWord);
            }
        }
    }

    /// <summary>Installs what depends on the operating system again, after it was upgraded.</summary>
    public static class SBA_InstallerHelper
    {
        /// <summary>Registers the service's WMI classes (its MOF file) with the new system's WMI.</summary>
        public static void InstallUtils()
        {
            string mofFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SBA.mof");
            using (Process process = Process.Start(Path.Combine(Environment.SystemDirectory, "wbem", "mofcomp.exe"), "\"" + mofFile + "\""))
            {
                process.WaitForExit();
            }
        }
    }
}
