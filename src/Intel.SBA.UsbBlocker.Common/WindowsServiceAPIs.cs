/*
 * Starts Windows services that this one depends on, named by their service names, and reports the
 * outcome as a bool with a logged warning instead of an exception.
 */
using System;
using System.ServiceProcess;
using Intel.SBA.Utils;

namespace Intel.SBA.UsbBlocker.Common
{
    /// <summary>Other Windows services the service needs.</summary>
    public static class WindowsServiceAPIs
    {
        /// <summary>
        /// Service names as ServiceController expects them, not display names.
        /// </summary>
        public const string EventLogServiceName = "EventLog";
        public const string TaskSchedulerServiceName = "Schedule";

        /// <summary>Starts the service and waits up to the given minutes; true when it runs.</summary>
        public static bool StartService(string serviceName, int timeoutInMinutes)
        {
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    // A service already running returns true at once, without waiting.
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        // Running out of time throws System.ServiceProcess.TimeoutException, which
                        // the catch turns into false.
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(timeoutInMinutes));
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                // An unknown service name, missing rights or a timeout all end here.
                SbaLogger.Instance.Warning("Cannot start the service " + serviceName + ": " + e.Message);
                return false;
            }
        }
    }
}
