/*
 * Drives the certificate page of the wizard. ChangesRequireCert decides from the user's other
 * choices whether the changes need a signing certificate. BrowseCommand lets the user pick
 * certificate files with a password and lists each accepted one. The Validation handler blocks
 * leaving the page until a certificate is chosen or a visible skip is ticked. ILoadableModel.Load
 * must create the task list before BrowseCommand runs, because the command reads and adds to it.
 * NevigationLoad and ValidateCertificate both copy the selected item's path and password into the
 * shared FeatureViewModel.SelectedCertData when FeatureViewModel.SelectedCert is null.
 */
using Intel.SBA.Common;
using Intel.SBA.Common.UI;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.UI.ConfigurationWizard.Views.Certificate;
using Intel.SBA.Utils;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Security;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Input;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Certificate
{
    /// <summary>
    /// The selected list item lives in _certificate. The public Cert field holds the last
    /// certificate file that loaded, even one that validation then rejected, because BrowseCommand
    /// writes it on every attempt.
    /// </summary>
    [Feature]
    class CertificateViewModel : FeatureViewModel, ILoadableModel
    {
        #region Data Members

        /// <summary>
        /// certificate need or not
        /// </summary>
        private bool _certificateNeeded;

        /// <summary>
        /// certificate not needed
        /// </summary>
        private bool _certificateNotNeeded;

        /// <summary>
        /// Backing field for SkipVisible; its setter can replace the assigned value with false.
        /// </summary>
        private bool _skipVisible;

        /// <summary>
        /// task item list (in upper window)
        /// </summary>
        private ObservableCollection<TaskItemViewModel> _taskList;

        /// <summary>
        /// pass step check ox for the window (enable for changes that does not require certificate)
        /// </summary>
        private bool _passStep;

        /// <summary>
        /// task item (in bottom window)
        /// </summary>
        private TaskItemViewModel _certificate;

        /// <summary>
        /// the loaded cetificate
        /// </summary>
        public X509Certificate2 Cert;
        #endregion

        /// <summary>
        /// initializer
        /// </summary>
        public CertificateViewModel()
        {
            Name = Resources_Wizard.CertificateViewModel_CERTIFICATE;
            AvailableEdition = Product.All;
            Validation += CertificateViewModelValidation;
        }

        #region methods

        /// <summary>
        /// gets or sets the task lists (in upper window)
        /// </summary>
        public ObservableCollection<TaskItemViewModel> TaskList
        {
            get { return _taskList; }
            set
            {
                _taskList = value;
                NotifyPropertyChanged("TaskList");
            }
        }

        /// <summary>
        /// true when changes required to import certificate
        /// </summary>
        public bool CertificateNeeded
        {

            get { return _certificateNeeded; }

            set
            {
                _certificateNeeded = value;
               // Keeps the two flags complementary, but only CertificateNeeded is raised here, so
               // NevigationLoad sets both properties to refresh both bindings.
               _certificateNotNeeded = !value;
                NotifyPropertyChanged("CertificateNeeded");
            }
        }

        public bool SkipVisible
        {
            get { return _skipVisible; }
            set
            {
                _skipVisible = value;
                // Installer signing or a localization that needs a certificate rules out skipping.
                // For example, assigning true while LocalizationRequireCert is set still stores
                // false.
                if (IsScaleInstallerCheckToSign||LocalizationRequireCert)
                {
                    _skipVisible = false;
                                }
                NotifyPropertyChanged("SkipVisible");
            }
        }

        /// <summary>
        /// gets or sets _certificateNotNeeded
        /// </summary>
        public bool CertificateNotNeeded
        {
            get { return _certificateNotNeeded; }
            set
            {
                _certificateNotNeeded = value;
                _certificateNeeded = !value;
                NotifyPropertyChanged("CertificateNotNeeded");
            }
        }

        /// <summary>
        /// gets or sets _passStep
        /// </summary>
        public bool PassStep
        {
            // The tick only counts while skipping is offered. With _passStep true and SkipVisible
            // false this returns false, so ValidateCertificate still demands a certificate.
            get { return _passStep && SkipVisible; }
            set
            {
                _passStep = value;
                NotifyPropertyChanged("PassStep");
            }
        }

        /// <summary>
        /// gets or sets _certificate
        /// </summary>
        public TaskItemViewModel Certificate
        {
            get { return _certificate; }
            set
            {
                // Null assignments are ignored, so once an item is selected the property never
                // returns to null.
                if (value != null)
                {
                    _certificate = value;
                    NotifyPropertyChanged("Certificate");
                }
            }
        }

        /// <summary>
        /// gets the browse certificate command
        /// </summary>
        public ICommand BrowseCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Ends the loop once it is true. It becomes true on any dialog cancel and on a
                    // certificate that passes validation. It stays false after a load failure or a
                    // rejected certificate, so the file dialog opens again.
                    bool isCancel = false;
                    try
                    {
                        OpenFileDialog dialog = new OpenFileDialog
                        {
                            Title = Resources_Wizard.ProductName,
                            Filter = LocalizedMessages.GetMessage(MessagesId.X509CertificateFilter),
                            RestoreDirectory = true
                        };
                        bool? resultDialogFile;

                        do
                        {
                            resultDialogFile = dialog.ShowDialog();
                            PasswordPopUpView PWwindow = null;
                                if (resultDialogFile != null && (bool) resultDialogFile)
                                {
                                    PWwindow = new PasswordPopUpView
                                    {
                                        DataContext = new PasswordPopUpViewModel(),
                                        Owner = System.Windows.Application.Current.MainWindow
                                    };
                                    resultDialogFile = PWwindow.ShowDialog();
                                    // The password dialog's result reuses resultDialogFile; any
                                    // result but true cancels the whole browse.
                                    if (resultDialogFile == null ||
                                        (resultDialogFile != null && (bool) resultDialogFile == false))
                                    {
                                        isCancel = true;
                                    }
                                    else
                                    {
                                        SecureString pass = ((PasswordPopUpViewModel)PWwindow.DataContext).DetailsViewModel.Password;
                                        try
                                        {
                                            // Cleared first so a file that fails to load leaves
                                            // Cert null and skips the validation switch, letting
                                            // the loop reopen the file dialog.
                                            Cert = null;

                                            // An empty password loads the file with the
                                            // password-less constructor; any other length passes
                                            // the SecureString to X509Certificate2.
                                            if (pass.Length < 1)
                                            {
                                                Cert = new X509Certificate2(dialog.FileName);
                                            }
                                            else
                                            {
                                                Cert = new X509Certificate2(dialog.FileName, pass);
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBoxView.WizardError(Resources_Wizard.InvalidCertificateFile);
                                            SbaLogger.Instance.Error(Resources_Wizard.InvalidCertificateFile);
                                            SbaLogger.Instance.Error(ex);
                                        }
                                    }
                                }
                                else
                                {
                                    isCancel = true;
                                }
                                // Cert can only be non-null here after the password dialog ran in
                                // this pass, so PWwindow is set in the Ok case below.
                                if (!isCancel && Cert != null)
                                {
                                    ConfigurationFileLoadStatus ok = CertifiedXml.ValidateCertificate(Cert);
                                    // A continue inside this switch applies to the do-while and
                                    // jumps to its condition. After Ok, isCancel is true and the
                                    // loop exits. The not-valid-time case leaves isCancel false
                                    // and reopens the file dialog, and the two break cases loop
                                    // again the same way.
                                    switch (ok)
                                    {
                                        case ConfigurationFileLoadStatus.Ok:
                                            // Set before the duplicate check, so a duplicate also
                                            // ends the browse after its message instead of
                                            // reopening the dialog.
                                            isCancel = true;
                                            // The item keeps the file path and the password
                                            // SecureString so the certificate can be handed on as
                                            // CertificateData and loaded again.
                                            TaskItemViewModel task = new TaskItemViewModel
                                            {
                                                Issuer = Cert.Issuer,
                                                CertificateName = Cert.FriendlyName,
                                                ValidTo = Cert.NotAfter,
                                                ValidFrom = Cert.NotBefore,
                                                SerialNumber = Cert.SerialNumber,
                                                FileName = dialog.FileName,
                                                Password =
                                                    ((PasswordPopUpViewModel) PWwindow.DataContext).DetailsViewModel.
                                                        Password,
                                                Subject = Cert.SubjectName.Name
                                            };

                                            bool isAlreadyExist = false;
                                            // Two items match only when both serial number and
                                            // friendly name agree after lower-casing and trimming.
                                            // For example, serial " 0A1B " matches "0a1b" only if
                                            // the names also match.
                                            for (int i = 0; i < _taskList.Count && !isAlreadyExist; i++)
                                            {
                                                isAlreadyExist = _taskList[i] != null &&
                                                                 _taskList[i].SerialNumber.ToLower().Trim().
                                                                     CompareTo(
                                                                         task.SerialNumber.ToLower().Trim()) ==
                                                                 0 &&
                                                                 _taskList[i].CertificateName.ToLower().Trim().CompareTo(
                                                                         task.CertificateName.ToLower().Trim()) ==
                                                                 0;
                                            }
                                            if (!isAlreadyExist)
                                            {
                                                _taskList.Add(task);
                                                NotifyPropertyChanged("TaskList");
                                                // The new item also becomes the selected
                                                // Certificate, which NevigationLoad and
                                                // ValidateCertificate copy into SelectedCertData.
                                                Certificate = task;
                                                continue;
                                            }
                                            MessageBoxView.WizardError(Resources_Wizard.DuplicateCertificate);
                                            continue;
                                        case ConfigurationFileLoadStatus.CertificateNotValidTime:
                                            {
                                                string msg = Resources_Wizard.
                                                    CertificateViewModel_Certificate_is_not_valid_yet_or_has_expired;
                                                {
                                                    MessageBoxView.WizardError(msg);
                                                    continue;
                                                }
                                            }
                                        // A broken chain only warns, but the certificate is not
                                        // added and the loop reopens the file dialog, as in the
                                        // default case.
                                        case ConfigurationFileLoadStatus.CertificateChainBroken:
                                            {
                                                MessageBoxView.WizardWarn(
                                                    Resources_Wizard.
                                                        CertificateViewModel_BrowseCommand_The_certificate_s_chain_of_trust);
                                            }
                                            break;
                                        default:
                                            {
                                                MessageBoxView.WizardError(Resources_Wizard.InvalidCertificate);
                                            }
                                            break;
                                    }
                                }
                        } while (!isCancel);
                    }
                    catch (Exception ex)
                    {
                        // Any exception outside the inner load try, such as one from a dialog,
                        // ends the whole command after an error message and a log entry.
                        MessageBoxView.WizardError(Resources_Wizard.InvalidCertificateFile);
                        SbaLogger.Instance.Error(Resources_Wizard.InvalidCertificateFile);
                        SbaLogger.Instance.Error(ex);
                    }

                }
                    );
            }
        }
        #endregion

        /// <summary>
        /// Replaces the list with an empty one, dropping any items added before; BrowseCommand
        /// indexes _taskList directly, so this must run first.
        /// </summary>
        void ILoadableModel.Load()
        {
            _taskList = new ObservableCollection<TaskItemViewModel>();
        }

        /// <summary>
        /// Copies the selected item into the shared certificate data when no certificate is
        /// selected yet. It then sets CertificateNotNeeded, CertificateNeeded and SkipVisible from
        /// ChangesRequireCert; each is set explicitly because each setter raises only its own
        /// change. SkipVisible can still end up false through its own override.
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            //update certificate data in case we signing the wizard
            if ((FeatureViewModel.SelectedCert == null) && Certificate!=null)
            {
                FeatureViewModel.SelectedCertData = new CertificateData {CertificatePath = Certificate.FileName, CertificatePassword = Certificate.Password};
            }

            CertificateNotNeeded = !ChangesRequireCert;
            CertificateNeeded = ChangesRequireCert;
            SkipVisible = ChangesRequireCert;
        }

        /// <summary>
        /// gets true if a certificate is needed according to the changes user has made, false otherwise.
        /// </summary>
        public bool ChangesRequireCert
        {
            get
            {
                // When settings are imported from an old setup, only the localization and
                // installer-signing checks further down apply.
                if (!ImportSettingsFromOldSetup)
                {

                    // The first two conditions count only together with IsOldSbaVersion; the
                    // remaining ones count on their own.
                    if ((SwMonitorCertificateRequired) && (IsOldSbaVersion()))
                    {
                        return true;
                    }

                    if (IsIntelAppsChanged && IsOldSbaVersion())
                    {
                        return true;
                    }

                    if (CustomAppsChanged)
                    {
                        return true;
                    }

                    if (BackupReplacmentAppChanged)
                    {
                        return true;
                    }

                    if (HealthCenterChanged)
                    {

                        return true;
                    }

                    if (IsCompanyWebsiteNotEmpty)
                    {

                        return true;
                    }

                    if (IsSupportPhoneNumberContainsURL)
                    {

                        return true;
                    }
                }
                // Checked in every case, imported settings included.
                if(LocalizationRequireCert)
                {
                    return true;
                }

                if (IsScaleInstallerCheckToSign)
                {
                    return true;
                }

                return false;
            }
        }
            
     

        private bool IsOldSbaVersion()
        {
            try
            {
                if (IsIntelSbaInstalled)
                {
                    RegistryKey regKey = RegistryInterface.SbaRegistryKey;
                    if (regKey == null)
                    {
                        return true;
                    }

                    string version = (string)regKey.GetValue("Version");
                    if (version == null)
                    {
                        // The key is closed on both paths that read from it; the null-key path has
                        // nothing to close.
                        regKey.Close();
                        return true;
                    }

                    regKey.Close();
                    var v = new System.Version(version.Substring(0, 3));
                    return v <= new System.Version("1.1");
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancel is the inverse of ValidateCertificate, so every warn-and-false path there cancels
        /// the event.
        /// </summary>
        private void CertificateViewModelValidation(object sender, CancelEventArgs e)
        {
            e.Cancel = !ValidateCertificate();
        }
     
        /// <summary>
        /// Acts only when CertificateNeeded is true. With no selected certificate and no valid skip
        /// tick, it warns and returns false, using the installer-signing message when that option
        /// is on. A ticked, visible skip wins even over a selected certificate: it clears
        /// SelectedCertData, warns, and still returns true.
        /// </summary>
        private bool ValidateCertificate()
        {
            if (CertificateNeeded)
            {
                if (FeatureViewModel.SelectedCert == null && Certificate != null)
                {
                    FeatureViewModel.SelectedCertData = new CertificateData { CertificatePath = Certificate.FileName, CertificatePassword =Certificate.Password};
                }

                if (FeatureViewModel.SelectedCert == null && !PassStep)
                {

                    if (IsScaleInstallerCheckToSign)
                    {
                        MessageBoxView.WizardWarn(Resources_Wizard.PassCertificationStepWhenSignInstaller);
                    }
                    else
                    {
                        MessageBoxView.WizardWarn(Resources_Wizard.PassCertificationStep);
                    }
                    return false;
                }
                else if (PassStep)
                {
                    FeatureViewModel.SelectedCertData = null;
                    MessageBoxView.WizardWarn(Resources_Wizard.PassCertificationStep1);
                }
            }
            return true;
        }
    }
}
