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
        }

        public string ApplicationName { get; set; }
        public Guid Guid { get; set; }

        /// <summary>Added by a reseller (not by the OEM).</summary>
        public bool IsResellerTask { get; set; }
    }
}
