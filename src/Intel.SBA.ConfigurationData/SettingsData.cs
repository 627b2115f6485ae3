using Intel.SBA.IsvSdk.Common;
using Intel.SBA.Utils;

namespace Intel.SBA.ConfigurationData
{
    /// <summary>The UI settings per language (language to the settings' XML).</summary>
    public class AllUiSettingsData
    {
        public AllUiSettingsData()
        {
            AllLocalizedUiSettingsData = new XmlSerializableDictionary<string, string>();
        }

        public XmlSerializableDictionary<string, string> AllLocalizedUiSettingsData { get; set; }

        public void SetNewUiSettingsData(XmlSerializableDictionary<string, string> uiSettingsData)
        {
            AllLocalizedUiSettingsData = uiSettingsData;
        }
    }

    /// <summary>The reseller's UI settings per language (language to the settings' XML).</summary>
    public class AllResellerUiSettingsData
    {
        public AllResellerUiSettingsData()
        {
            AllLocalizedUiSettingsData = new XmlSerializableDictionary<string, string>();
        }

        public XmlSerializableDictionary<string, string> AllLocalizedUiSettingsData { get; set; }

        public void SetNewUiSettingsData(XmlSerializableDictionary<string, string> uiSettingsData)
        {
            AllLocalizedUiSettingsData = uiSettingsData;
        }
    }

    /// <summary>The product's application list per language (language to the list's XML).</summary>
    public class AllApplicationsData
    {
        public AllApplicationsData()
        {
            AllLocalizedApplicationsData = new XmlSerializableDictionary<string, string>();
        }

        public XmlSerializableDictionary<string, string> AllLocalizedApplicationsData { get; set; }
    }
}
