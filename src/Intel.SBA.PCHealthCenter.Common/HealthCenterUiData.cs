using System;
using System.Collections.Generic;
using System.Linq;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Utils;

namespace Intel.SBA.PCHealthCenter.Common
{
    /// <summary>
    /// A list of health center tasks kept in one file: HealthCenterDataIntel.xml (the product's
    /// own) or HealthCenterData….xml (added by an OEM or reseller).
    /// </summary>
    public class HealthCenterUiData : XmlFile<HealthCenterUiData>
    {
        public HealthCenterUiData()
        {
            HealthCenterTasks = new List<HealthCenterConfigurationItem>();
        }

        public List<HealthCenterConfigurationItem> HealthCenterTasks { get; set; }

        internal static string FilePrefix
        {
            get { return LocalizedMessages.GetMessage(NonLocalizedMessagesId.HealthCenterData); }
        }
    }

    /// <summary>The product's own health center tasks.</summary>
    public static class IntelHealthCenterUiData
    {
        public static HealthCenterUiData Load()
        {
            return HealthCenterUiData.Load(GlobalApplicationInfo.ApplicationDataPath + HealthCenterUiData.FilePrefix + "Intel.xml", XmlFileSecurity.None);
        }
    }

    /// <summary>The health center tasks that OEMs and resellers added, from all their files.</summary>
    public static class NonIntelHealthCenterUiData
    {
        public static HealthCenterUiData Load()
        {
            var data = new HealthCenterUiData();
            data.HealthCenterTasks.AddRange(LoadLocalizedHealthCenterTasks(null));
            return data;
        }

        /// <summary>The tasks as translated into <paramref name="lang"/>.</summary>
        public static IEnumerable<HealthCenterConfigurationItem> LoadLocalizedHealthCenterTasks(string lang)
        {
            string prefix = HealthCenterUiData.FilePrefix;
            return HealthCenterUiData.LoadAll(prefix, lang, prefix + "Intel", prefix + "Order").SelectMany(file => file.HealthCenterTasks).ToList();
        }
    }
}
