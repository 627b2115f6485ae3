/*
 * Declares the XmLtype enumeration, five values from UIsetting through PcHealthCenterUiData.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
    public enum XmLtype
    {
        UIsetting, ResellerUiSettingsData, UiCustomApplicationsData, SoftwareMonitorXmlData, PcHealthCenterUiData
    }
}
