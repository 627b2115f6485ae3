using System;

namespace Intel.SBA.SoftwareMonitor.Common
{
    /// <summary>A program or service that the software monitor watches.</summary>
    public class SoftwareData
    {
        public SoftwareData()
        {
        }

        public SoftwareData(SoftwareData data)
        {
            ApplicationName = data.ApplicationName;
            Guid = data.Guid;
            IsResellerTask = data.IsResellerTask;
            ExecutableName = data.ExecutableName;
            IsService = data.IsService;
        }

        public string ApplicationName { get; set; }
        public Guid Guid { get; set; }

        /// <summary>Added by a reseller (not by the OEM).</summary>
        public bool IsResellerTask { get; set; }

        /// <summary>The process (its executable name without ".exe") or the service to watch.</summary>
        public string ExecutableName { get; set; }

        /// <summary>ExecutableName names a service, not a process.</summary>
        public bool IsService { get; set; }
    }
}
