using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Intel.SBA.Utils;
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

    /// <summary>Other Windows services the service needs.</summary>
    public static class WindowsServiceAPIs
    {
        public const string EventLogServiceName = "EventLog";
        public const string TaskSchedulerServiceName = "Schedule";

        /// <summary>Starts the service and waits up to the given minutes; true when it runs.</summary>
        public static bool StartService(string serviceName, int timeoutInMinutes)
        {
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(timeoutInMinutes));
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Warning("Cannot start the service " + serviceName + ": " + e.Message);
                return false;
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
