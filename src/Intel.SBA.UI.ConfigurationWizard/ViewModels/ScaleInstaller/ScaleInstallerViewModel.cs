/*
 * Collects the package choices and passes them to the rest of the wizard. The browse commands and
 * bindings fill the page's fields. On leaving the page, ValidateChoices checks the destination
 * folder, the product's setup file and any earlier package files. Only if those checks pass are
 * the choices copied into the shared wizard state: CreateCabFile, IsScaleInstallerCheckToSign,
 * InstallSbaAsPartOfThePacakge, SbaSelectedInstallationFile and DestPath. Setup complete and
 * CabCreator read that state later, so unticking the package on this page clears signing and the
 * bundled setup as well.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.ScaleInstaller
{
    /// <summary>
    /// The "Scale installer" page: whether Setup complete makes the installer package, where
    /// (DestPath), with the product's own setup inside (SbaSelectedInstallationFile), and whether
    /// it is signed, which makes the certificate page demand a certificate. Also the names of the
    /// files it makes in its destination folder (an unpacked installer's cabinet is sought under
    /// the same name, setup.cab).
    /// </summary>
    [Feature]
    internal class ScaleInstallerViewModel : FeatureViewModel
    {
        /// <summary>The customization cabinet.</summary>
        public const string Installcab = "setup.cab";

        /// <summary>The installer that carries the cabinet.</summary>
        public const string Installexe = "setup.exe";

        /// <summary>
        /// Starts as true, so a package is built unless the user turns it off.
        /// </summary>
        private bool _createScaleInstaller = true;
        private string _destinationFolder;
        private bool _installSba;
        private string _sbaInstallationFile;
        private bool _signInstaller;

        public ScaleInstallerViewModel()
        {
            Name = Resources_Wizard.Scale_Installer;
            AvailableEdition = Product.All;
            Validation += ScaleInstallerViewModelValidation;
        }

        /// <summary>
        /// The setter raises notifications for both names so that controls bound to the inverse
        /// property refresh too.
        /// </summary>
        public bool CreateScaleInstaller
        {
            get { return _createScaleInstaller; }
            set
            {
                _createScaleInstaller = value;
                NotifyPropertyChanged("CreateScaleInstaller");
                NotifyPropertyChanged("DoNotCreateScaleInstaller");
            }
        }

        /// <summary>
        /// The inverse view of CreateScaleInstaller, for a second bound control. Writing it goes
        /// through CreateScaleInstaller.
        /// </summary>
        public bool DoNotCreateScaleInstaller
        {
            get { return !CreateScaleInstaller; }
            set { CreateScaleInstaller = !value; }
        }

        public string DestinationFolder
        {
            get { return _destinationFolder; }
            set { _destinationFolder = value; NotifyPropertyChanged("DestinationFolder"); }
        }

        public bool InstallSba
        {
            get { return _installSba; }
            set { _installSba = value; NotifyPropertyChanged("InstallSba"); }
        }

        public string SbaInstallationFile
        {
            get { return _sbaInstallationFile; }
            set { _sbaInstallationFile = value; NotifyPropertyChanged("SbaInstallationFile"); }
        }

        public bool SignInstaller
        {
            get { return _signInstaller; }
            set { _signInstaller = value; NotifyPropertyChanged("SignInstaller"); }
        }

        public ICommand BrowseDestinationCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // The dialog opens at the current folder, or with an empty path when none is
                    // set. Only OK replaces the folder.
                    using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = DestinationFolder ?? string.Empty })
                    {
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            DestinationFolder = dialog.SelectedPath;
                        }
                    }
                });
            }
        }

        public ICommand BrowseInstallationFileCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    string path;
                    // Choosing a file also ticks InstallSba.
                    if (WindowsUtils.ShowBrowseForExecutableDialog(out path, null))
                    {
                        SbaInstallationFile = path;
                        InstallSba = true;
                    }
                });
            }
        }

        private void ScaleInstallerViewModelValidation(object sender, CancelEventArgs e)
        {
            // ValidateChoices shows its own warning, and a false result cancels the page before
            // any shared state is changed.
            e.Cancel = !ValidateChoices();
            if (e.Cancel)
            {
                return;
            }

            // Signing and the bundled setup count only when a package is built. Even if their
            // boxes stay ticked, unticking CreateScaleInstaller stores false for both.
            CreateCabFile = CreateScaleInstaller;
            IsScaleInstallerCheckToSign = CreateScaleInstaller && SignInstaller;
            InstallSbaAsPartOfThePacakge = CreateScaleInstaller && InstallSba;
            // Set to null when the product's setup is not included.
            SbaSelectedInstallationFile = InstallSbaAsPartOfThePacakge ? SbaInstallationFile : null;
            // CabCreator appends the file names to it.
            DestPath = CreateScaleInstaller ? Path.GetFullPath(DestinationFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar : null;
        }

        private bool ValidateChoices()
        {
            if (!CreateScaleInstaller)
            {
                // Without a package, none of the other fields are checked.
                return true;
            }
            if (StringUtils.IsTrimmedStringNullOrEmpty(DestinationFolder))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.ScaleInstallerView_Where_to_locate);
                return false;
            }
            try
            {
                // Called only to see whether it throws on a malformed path. The validation step
                // makes the same call again to build DestPath, so it must succeed here.
                Path.GetFullPath(DestinationFolder);
            }
            catch (Exception)
            {
                MessageBoxView.WizardWarn(Resources_Wizard.ScaleInstallerView_Where_to_locate);
                return false;
            }
            if (InstallSba)
            {
                // A blank or missing file is refused before its extension or version is read.
                if (StringUtils.IsTrimmedStringNullOrEmpty(SbaInstallationFile) || !File.Exists(SbaInstallationFile))
                {
                    MessageBoxView.WizardWarn(Resources_Wizard.ScaleInstallerViewModel_The_selected_SBA_installation_file_doesn_t_exist);
                    return false;
                }
                // The comparison ignores case, so "SETUP.EXE" passes.
                if (!".exe".Equals(Path.GetExtension(SbaInstallationFile), StringComparison.OrdinalIgnoreCase))
                {
                    MessageBoxView.WizardWarn(Resources_Wizard.ScaleInstallerViewModel__Selected_SBA_installation_file_is_not_a_valid_file);
                    return false;
                }
                // The same versions this wizard customizes once installed
                string version = FileVersionInfo.GetVersionInfo(SbaInstallationFile).ProductVersion ?? string.Empty;
                // Passes when the file's product version contains any listed entry as a substring.
                // A file with no version info is treated as an empty string.
                if (!GlobalApplicationInfo.validVersions.Any(version.Contains))
                {
                    MessageBoxView.WizardWarn(Resources_Wizard.ScaleInstallerViewModel_version_not_compatible);
                    return false;
                }
            }

            // Files of an earlier package are replaced only when the user agrees.
            bool overwrite = true;
            // Finding either of the two file names triggers a single confirmation.
            if (File.Exists(Path.Combine(DestinationFolder, Installcab)) || File.Exists(Path.Combine(DestinationFolder, Installexe)))
            {
                // The callback sets overwrite from the answer. Anything other than true stores
                // false, which rejects the page.
                MessageBoxView.WizardWarnConfirm(Resources_Wizard.ScaleInstallerViewModel_Installation_file_s_exist_in_the_requested_destination,
                    answer => overwrite = answer == true);
            }
            return overwrite;
        }
    }
}
