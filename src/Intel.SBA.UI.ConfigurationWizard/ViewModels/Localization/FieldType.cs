/*
 * Defines an enum naming fifteen field kinds.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    /// <summary>
    /// Members take implicit values 0 through 14 in declaration order, so inserting or reordering
    /// members renumbers later ones.
    /// </summary>
    public enum FieldType
    {
        ProductName,
        Eula,
        CompanyName,
        SupportPhoneNum,
        SupportMail,
        CompanyWebsite,
        CompanyMailingAddress,
        AppName,
        AppDiscription,
        AppUrl,
        AppTextUrl,
        SoftwareMonitor,
        SoftwareToMonitorName,
        HealthCenter,
        HealthCenterTaskName
    }
}
