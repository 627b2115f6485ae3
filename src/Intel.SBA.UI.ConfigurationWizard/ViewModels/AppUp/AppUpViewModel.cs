/*
 * A wizard feature page that exposes one stored flag, whether the AppUp store is displayed,
 * through two inverse boolean properties. Each property reads and writes the OEM settings when
 * IsOemWizard is true and the reseller settings otherwise. Both properties therefore share one
 * stored value.
 */
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.AppUp
{
    [Feature]
    internal class AppUpViewModel : FeatureViewModel
    {
        public AppUpViewModel()
        {
            Name = Resources_Wizard.AppUpViewModel_INTEL_APPUP_STORE;
            SortOrder = 8;
            AvailableEdition = Product.All;
            // This goes through the setter, so the settings object chosen at construction starts
            // with the store displayed.
            IsAppUpStoreEnabled = true;
        }

        public bool IsAppUpStoreEnabled
        {
            get { return IsOemWizard ? UiSettingsData.AppUpStoreDisplayed : ResellerUiSettingsData.AppUpStoreDisplayed; }
            set
            {
                if (IsOemWizard)
                {
                    UiSettingsData.AppUpStoreDisplayed = value;
                }
                else
                {
                    ResellerUiSettingsData.AppUpStoreDisplayed = value;
                }
                NotifyPropertyChanged("IsAppUpStoreEnabled");
                // Both names are raised because each property is the inverse of the other.
                // Bindings to the untouched one would go stale otherwise.
                NotifyPropertyChanged("IsAppUpStoreDisabled");
            }
        }

        public bool IsAppUpStoreDisabled
        {
            get { return IsOemWizard ? !UiSettingsData.AppUpStoreDisplayed : !ResellerUiSettingsData.AppUpStoreDisplayed; }
            set
            {
                if (IsOemWizard)
                {
                    // Stores the negation: setting this property to true writes false to
                    // AppUpStoreDisplayed.
                    UiSettingsData.AppUpStoreDisplayed = !value;
                }
                else
                {
                    ResellerUiSettingsData.AppUpStoreDisplayed = !value;
                }
                NotifyPropertyChanged("IsAppUpStoreEnabled");
                NotifyPropertyChanged("IsAppUpStoreDisabled");
            }
        }
    }
}
