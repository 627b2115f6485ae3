using System;
using System.Collections.Generic;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Utils;

namespace Intel.SBA.SoftwareMonitor.Common
{
    /// <summary>
    /// A list of monitored programs kept in one file: SoftwareMonitorDataIntel.xml (the product's
    /// own) or SoftwareMonitorData….xml (added by an OEM or reseller).
    /// </summary>
    public class SoftwareMonitorXmlData : XmlFile<SoftwareMonitorXmlData>
    {
        public SoftwareMonitorXmlData()
        {
            SoftwareData = new List<SoftwareData>();
        }

        public List<SoftwareData> SoftwareData { get; set; }

        /// <summary>The start of the names of the software monitor's files.</summary>
        public static string FilePrefix
        {
            get { return LocalizedMessages.GetMessage(NonLocalizedMessagesId.SoftwareMonitorData); }
        }
    }

    /// <summary>The order and defaults of the monitored programs (SoftwareMonitorDataOrder.xml).</summary>
    public class SoftwareMonitorOrderAndDefaultData : XmlFile<SoftwareMonitorOrderAndDefaultData>
    {
        public SoftwareMonitorOrderAndDefaultData()
        {
            SoftwarePrioritiesAndIsRecommended = new List<SoftwarePriorityAndIsRecommended>();
        }

        protected override string DefaultFileName
        {
            get { return SoftwareMonitorXmlData.FilePrefix + "Order.xml"; }
        }

        public List<SoftwarePriorityAndIsRecommended> SoftwarePrioritiesAndIsRecommended { get; set; }
    }

    /// <summary>The place of one monitored program (1 = first) and whether it is monitored by default.</summary>
    public class SoftwarePriorityAndIsRecommended
    {
        public Guid SoftwareGuid { get; set; }
        public int Priority { get; set; }
        public bool IsRecommended { get; set; }
    }
}
