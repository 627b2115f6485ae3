/*
 * Drives the license agreement page for the Oem edition. It shows either the built-in agreement
 * text or one the user supplies, and on validation writes the chosen text into the shared
 * settings, or null for the default. A custom agreement is allowed only when ProductName in the
 * shared settings is non-blank. The custom text and its changed flag are static, so all instances
 * share them, and Load restores a saved agreement into them.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.Utils;
using UserControl = System.Windows.Controls.UserControl;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.LicenseAgreement
{
    [Feature]
    internal class LicenseAgreementViewModel : FeatureViewModel, ILoadableModel
    {
        private static String _oemEula = "";
        public static Boolean EulaChanged = false;

        public LicenseAgreementViewModel()
        {
            Name = Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT;
            AvailableEdition = Product.Oem;
            Validation += LicenseAgreementViewModelValidation;
        }

        /// <summary>
        /// The flags read shared settings that this class does not watch, so each navigation
        /// re-raises their notifications to refresh bound controls.
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            NotifyPropertyChanged(() => IsAssignedEula);
            NotifyPropertyChanged(() => IsUserAssignedEula);
            NotifyPropertyChanged(() => Eula);
        }

        /// <summary>
        /// True when ProductName is blank; then the built-in text is always shown and a custom one
        /// is never saved.
        /// </summary>
        public Boolean IsAssignedEula
        {
            get
            {
                return StringUtils.IsTrimmedStringNullOrEmpty(ConfigurationWizardViewModelBase.UiSettingsData.ProductName);
            }
        }

        public Boolean IsUserAssignedEula
        {
            get
            {
                return !IsAssignedEula;
            }
        }
        
        /// <summary>
        /// Returns the custom text only when a custom agreement is allowed and has been set;
        /// setting it marks the agreement changed even if the new text is blank.
        /// </summary>
        public String Eula
        {
            get
            {
                return (IsAssignedEula || !EulaChanged) ? Resources_Wizard.EULA : _oemEula;
            }
            set
            {
                _oemEula = value;
                EulaChanged = true;
                NotifyPropertyChanged(() => Eula);
                NotifyPropertyChanged(() => IsNotDefaultEula);
            }
        }

        public Boolean IsNotDefaultEula
        {
            get { return EulaChanged; }
        }

        public ICommand BrowseTextFile
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        String filePath;
                        // Whatever string the dialog returns through its out value becomes the
                        // agreement text and marks it changed.
                        Boolean dialogResult = WindowsUtils.ShowBrowseForTextDialog(out filePath);
                        if (dialogResult)
                        {
                            Eula = filePath;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBoxView.WizardError(ex.Message);
                        SbaLogger.Instance.Error(ex);
                    }
                });
            }
        }

        public ICommand RestoreDefault
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        // Clearing the flag makes Eula fall back to the built-in text and makes
                        // validation save null.
                        _oemEula = String.Empty;
                        EulaChanged = false;
                        NotifyPropertyChanged(() => Eula);
                        NotifyPropertyChanged(() => IsNotDefaultEula);
                    }
                    catch (Exception ex)
                    {                        
                        MessageBoxView.WizardError(ex.Message);
                        SbaLogger.Instance.Error(ex);
                    }
                });
            }
        }

        private void LicenseAgreementViewModelValidation(Object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            // A changed but blank custom agreement blocks leaving the page; when custom agreements
            // are not allowed, this check is skipped.
            if (IsUserAssignedEula && StringUtils.IsTrimmedStringNullOrEmpty(_oemEula) && EulaChanged)
            {
                MessageBoxView.WizardWarn(Resources_Wizard.WizardMissingLicenseAgreement);
                e.Cancel = true;
                return;
            }

            if (IsUserAssignedEula && IsNotDefaultEula)
            {
                ConfigurationWizardViewModelBase.UiSettingsData.LicenseAgreement = Eula;
            }
            else
            {
                ConfigurationWizardViewModelBase.UiSettingsData.LicenseAgreement = null;
            }
        }

        public void Load()
        {
            // Only a non-blank saved agreement is restored; going through the setter also sets
            // EulaChanged, so validation saves it again.
            if (!StringUtils.IsTrimmedStringNullOrEmpty(ConfigurationWizardViewModelBase.UiSettingsData.LicenseAgreement))
            {
                Eula = ConfigurationWizardViewModelBase.UiSettingsData.LicenseAgreement;
            }
        }
    }
}
