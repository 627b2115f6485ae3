/*
 * Reads the software monitor's lists of watched programs: the product's own from one fixed file
 * under the application data folder, and the OEM and reseller entries merged into one list from
 * the other files that share the prefix.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.SBA.Common.Configuration;
using Intel.SBA.SoftwareMonitor.Common;

namespace Intel.SBA.SoftwareMonitor.UI.ViewModel
{
    /// <summary>The product's own monitored programs.</summary>
    public static class IntelSoftwareMonitorData
    {
        public static SoftwareMonitorXmlData Load()
        {
            return SoftwareMonitorXmlData.Load(GlobalApplicationInfo.ApplicationDataPath + SoftwareMonitorXmlData.FilePrefix + "Intel.xml", XmlFileSecurity.None);
        }
    }

    /// <summary>The monitored programs that OEMs and resellers added, from all their files.</summary>
    public static class NonIntelSoftwareMonitorData
    {
        public static SoftwareMonitorXmlData Load()
        {
            var data = new SoftwareMonitorXmlData();
            // Wrapping the merged entries in a SoftwareMonitorXmlData gives callers the same type
            // that IntelSoftwareMonitorData.Load returns.
            data.SoftwareData.AddRange(LoadLocalizedSwMonitor(null));
            return data;
        }

        /// <summary>The programs as translated into <paramref name="lang"/>.</summary>
        public static IEnumerable<SoftwareData> LoadLocalizedSwMonitor(string lang)
        {
            string prefix = SoftwareMonitorXmlData.FilePrefix;
            // SelectMany joins the files' lists in order, and ToList reads them all at once, so
            // enumerating the result again does not load the files again.
            return SoftwareMonitorXmlData.LoadAll(prefix, lang, prefix + "Intel", prefix + "Order").SelectMany(file => file.SoftwareData).ToList();
        }
    }
}
