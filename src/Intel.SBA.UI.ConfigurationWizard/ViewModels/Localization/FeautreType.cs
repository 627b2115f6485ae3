/*
 * Declares the FeautreType enumeration, seven values from ProductName through BackupRestore.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    public enum FeautreType
    {
        ProductName, Eula, ContactDetails, CustomApp, SoftwareMonitor, HealthCenter, BackupRestore
    }
}
