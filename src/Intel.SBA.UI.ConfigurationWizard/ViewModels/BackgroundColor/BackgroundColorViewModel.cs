/*
 * A wizard feature page for the Oem edition that lets the user pick a light or dark background.
 * IsLight and IsDark are two views of the single UiSettingsData.BackgroundColor value, so setting
 * either one changes both. The page also reports whether the running platform is CloverTrail.
 */
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.BackgroundColor
{
    [Feature]
    internal class BackgroundColorViewModel : FeatureViewModel
    {
        public BackgroundColorViewModel()
        {
            Name = Resources_Wizard.BackgroundColorViewModel_BACKGROUND_COLOR;
            AvailableEdition = Product.Oem;
        }

        public bool IsLight
        {
            get { return UiSettingsData.BackgroundColor == BackgroundColorTheme.Light; }
            set
            {
                // Setting false picks the other theme, e.g. IsLight = false stores Dark, so IsDark
                // then reads true; both names are raised for that reason.
                UiSettingsData.BackgroundColor = value ? BackgroundColorTheme.Light : BackgroundColorTheme.Dark;
                NotifyPropertyChanged("IsDark");
                NotifyPropertyChanged("IsLight");
            }
        }

        public bool IsDark
        {
            get { return UiSettingsData.BackgroundColor == BackgroundColorTheme.Dark; }
            set
            {
                UiSettingsData.BackgroundColor = value ? BackgroundColorTheme.Dark : BackgroundColorTheme.Light;
                NotifyPropertyChanged("IsLight");
                NotifyPropertyChanged("IsDark");
            }
        }

        public bool IsClovertrail
        {
            // Read from the platform singleton on each get, with no change notification, so the
            // value is expected to stay fixed for the session.
            get { return PlatformFeatureManager.Instance.MyPlatform == Platform.CloverTrail; }
        }

        public bool IsNotClovertrail
        {
            get { return !IsClovertrail; }
        }
    }
}
