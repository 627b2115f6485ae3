/*
 * Shows and stores the product's four icons. Load copies them from UiSettingsData into the four
 * properties the view binds to, and each browse command fills one property with a copy of the
 * picked file placed in the data folder. The Validation handler writes the four properties back to
 * UiSettingsData, but only after checking that all four are present when the product has a custom
 * name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.ProductIcon
{
    /// <summary>
    /// OEM-only wizard page for the product's icons: the desktop icon (also the installer's icon)
    /// and the three system tray icons, kept in UiSettingsData. A renamed product needs all four.
    /// </summary>
    [Feature]
    internal class ProductIconViewModel : FeatureViewModel, ILoadableModel
    {
        /// <summary>
        /// Backing fields for the bound icon properties; null means no icon is chosen yet.
        /// </summary>
        private BitmapImage _desktopIcon;
        private BitmapImage _trayIconSuccess;
        private BitmapImage _trayIconWarning;
        private BitmapImage _trayIconError;

        /// <summary>
        /// The Product.Oem flag limits this page to the OEM edition. Setting e.Cancel in the
        /// Validation handler rejects the page.
        /// </summary>
        public ProductIconViewModel()
        {
            Name = Resources_Wizard.ProductIconViewModell_PRODUCT_ICON;
            AvailableEdition = Product.Oem;
            Validation += ProductIconViewModelValidation;
        }

        public BitmapImage DesktopIcon
        {
            get { return _desktopIcon; }
            set { _desktopIcon = value; NotifyPropertyChanged("DesktopIcon"); }
        }

        public BitmapImage TrayIconSuccess
        {
            get { return _trayIconSuccess; }
            set { _trayIconSuccess = value; NotifyPropertyChanged("TrayIconSuccess"); }
        }

        public BitmapImage TrayIconWarning
        {
            get { return _trayIconWarning; }
            set { _trayIconWarning = value; NotifyPropertyChanged("TrayIconWarning"); }
        }

        public BitmapImage TrayIconError
        {
            get { return _trayIconError; }
            set { _trayIconError = value; NotifyPropertyChanged("TrayIconError"); }
        }

        public ICommand BrowseDesktopIconCommand
        {
            // Each get builds a new command. The lambda passed in is the only difference between
            // the four commands, so BrowseIcon serves all of them.
            get { return new RelayCommand(param => BrowseIcon(icon => DesktopIcon = icon)); }
        }

        public ICommand BrowseTrayIconSuccessCommand
        {
            get { return new RelayCommand(param => BrowseIcon(icon => TrayIconSuccess = icon)); }
        }

        public ICommand BrowseTrayIconWarningCommand
        {
            get { return new RelayCommand(param => BrowseIcon(icon => TrayIconWarning = icon)); }
        }

        public ICommand BrowseTrayIconErrorCommand
        {
            get { return new RelayCommand(param => BrowseIcon(icon => TrayIconError = icon)); }
        }

        /// <summary>
        /// Lets the user pick an icon file; one that IconFile cannot read is refused. The icon is
        /// copied into the data folder (as "CA_&lt;seconds&gt;.ico"), which the package carries.
        /// </summary>
        private static void BrowseIcon(Action<BitmapImage> setIcon)
        {
            // The outer catch reports copy or dialog failures as errors and logs them. The inner
            // one only warns about an unreadable icon.
            try
            {
                BitmapImage picked;
                // A cancelled dialog leaves the current icon unchanged.
                if (!WindowsUtils.ShowBrowseForImageDialog(out picked, true))
                {
                    return;
                }
                string path = picked.UriSource.LocalPath;
                try
                {
                    // The icon is loaded only as a check, and the loaded result is thrown away.
                    new IconFile().Load(path);
                }
                catch (Exception ex)
                {
                    MessageBoxView.WizardWarn(ex.Message);
                    return;
                }
                // Counts the seconds since 1 Jan 2000 (UTC). The value is a double, so it can
                // carry a fraction, and the invariant culture always writes it with a dot. For
                // example, one day and a quarter second after that date gives "CA_86400.25.ico".
                var seconds = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds.ToString(CultureInfo.InvariantCulture);
                // The property receives the copy in the data folder, not the picked original.
                setIcon(SetupCompleteViewModel.CopyFileAndChangeName(path, GlobalApplicationInfo.ApplicationDataPath, "CA_" + seconds + ".ico"));
            }
            catch (Exception ex)
            {
                MessageBoxView.WizardError(ex.Message);
                SbaLogger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Assigning through the setters raises the change notifications, so the view shows the
        /// stored icons.
        /// </summary>
        public void Load()
        {
            DesktopIcon = UiSettingsData.DesktopIcon;
            TrayIconSuccess = UiSettingsData.TrayIconSuccess;
            TrayIconWarning = UiSettingsData.TrayIconWarning;
            TrayIconError = UiSettingsData.TrayIconError;
        }

        private void ProductIconViewModelValidation(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            // The product's own icons go with its own name only.
            if (!StringUtils.IsTrimmedStringNullOrEmpty(UiSettingsData.ProductName))
            {
                // Reports only the first missing icon, checked in the order desktop, success,
                // warning, error. If only the warning icon is null, just its message appears.
                string missing = DesktopIcon == null ? Resources_Wizard.MissingDesktopIcon
                    : TrayIconSuccess == null ? Resources_Wizard.MissingTrayIconSuccess
                    : TrayIconWarning == null ? Resources_Wizard.MissingTrayIconWarning
                    : TrayIconError == null ? Resources_Wizard.MissingTrayIconError
                    : null;
                if (missing != null)
                {
                    MessageBoxView.WizardWarn(missing);
                    e.Cancel = true;
                    return;
                }
            }

            // This is also reached when the product keeps its own name, so null icons are stored
            // as they are.
            UiSettingsData.DesktopIcon = DesktopIcon;
            UiSettingsData.TrayIconSuccess = TrayIconSuccess;
            UiSettingsData.TrayIconWarning = TrayIconWarning;
            UiSettingsData.TrayIconError = TrayIconError;
        }
    }
}
