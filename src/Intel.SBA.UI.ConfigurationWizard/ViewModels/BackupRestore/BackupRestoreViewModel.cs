/*
 * Drives the wizard page where the user either keeps the default data backup and restore solution
 * or puts a custom application in its place. Load looks for an application flagged IsBackUp in
 * UiAllApplicationsData. If it finds one, it switches the page to the replacement option and lists
 * that application in TaskList. Otherwise the user fills in the form fields and picks an
 * executable (with an Authenticode check) and images. AddApplicationCommand then validates the
 * input, asks for confirmation and builds a new IsBackUp application. The Validation handler,
 * attached in the constructor, settles BackupReplacmentApp and BackupReplacmentAppChanged when the
 * page is left, and can cancel leaving.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.Security.Authenticode;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.CustomApps;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete;
using Intel.SBA.UI.ConfigurationWizard.Views.BackupRestore;
using Intel.SBA.Utils;

#endregion

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.BackupRestore
{
    [Feature]
    class BackupRestoreViewModel : FeatureViewModel, ILoadableModel
    {
        #region Private Members

        /// <summary>
        /// UpdateApplicationIcon joins this prefix with a seconds count and ExtractedIconsSufix;
        /// 12.5 elapsed seconds gives CA_12.5.png under a culture whose decimal separator is a dot.
        /// </summary>
        public const string ExtractedIconsPrefix = "CA_"; //file names of extracted icons start with a letter
        public const string ExtractedIconsSufix = ".png";
        /// <summary>
        /// These four resource texts are read once, when the instance is constructed, so a later
        /// culture change is not reflected in them.
        /// </summary>
        readonly string WizardBackupIntro = Properties.Resources_Wizard.BackupRestoreViewModel_WizardBackupIntro;
        readonly string WizardReplaceBackupTitle = Properties.Resources_Wizard.BackupRestoreViewModel_WizardReplaceBackupTitle_REPLACE_BACKUP_AND_RESTORE_SOLUTION;
        readonly string WizardBackupAndRestoreReplacementMissing = Properties.Resources_Wizard.BackupRestoreViewModel_Please_upload;
        /// <summary>
        /// AddApplicationCommand uses this as a string.Format pattern, with the trimmed application
        /// name and the executable path as its two arguments.
        /// </summary>
        readonly string WizardBackupAndRestoreNoteAfterSuccessUpload = Properties.Resources_Wizard.BackupRestoreViewModel_WizardBackupAndRestoreNoteAfterSuccessUpload_will_serve_as_a_replacement_for_Intel;
        private bool _isDataBackupAndRestoreEnabled;
        private string _useDefaultDataBackupAndRestoreSolutionText;
        private bool _canDeleteApplicationIcon;
        private bool _canDeleteDescriptionImage;
        /// <summary>
        /// The field is static, so the shell most recently passed to NevigationLoad by any instance
        /// is the one every instance sees.
        /// </summary>
        private static ShellViewModel _svw;
        /// <summary>
        /// It is incremented after each TaskItemViewModel is created, giving positions 0, 1, 2 and
        /// so on; removing a task does not lower it.
        /// </summary>
        private int _currentPosition; //used to count the position of tasks   
        /// <summary>
        /// Load records here whether a stored backup application switched the page to the
        /// replacement option; validation uses it to report a change when the user goes back to the
        /// default.
        /// </summary>
        private bool _wasBackupReplacmentApp;
        /// <summary>
        /// Set only when the user confirms adding a replacement and never cleared in this class, so
        /// one confirmed add makes validation report a change while the replacement option is
        /// chosen.
        /// </summary>
        private bool _backupReplacmentAppAdded;
        private bool _isUnsignedAppWarningVisible;
        /// <summary>
        /// The parsed form of ApplicationLink, or null when the text cannot be parsed; it becomes
        /// the created application's DescriptionLinkUri.
        /// </summary>
        private Uri _link;

        #endregion


        #region Constructor

        /// <summary>
        /// Starts with the default solution enabled and an empty executable string, so
        /// UploadApplicationButtonName shows the browse label. Attaching BackupViewModelValidation
        /// to Validation is what ties the page's checks and cancellation to the base class.
        /// </summary>
        public BackupRestoreViewModel()
            : base()
        {
            Name = Properties.Resources_Wizard.BackupRestoreViewModel_DATA_BACKUP_AND_RESTORE;
            AvailableEdition = Product.All;
            _isDataBackupAndRestoreEnabled = true;
            _canDeleteApplicationIcon = false;
            _canDeleteDescriptionImage = false;
            _applicationExecutable = "";
            // Assigned through the property rather than the field, so bindings receive a change
            // notification.
            IsUnsignedAppWarningVisible = false;
            Validation += BackupViewModelValidation;
        }

        #endregion

        #region Loadable Model Overrides

        /// <summary>
        /// Stores the shell in the static _svw field, replacing any shell stored earlier by any
        /// instance.
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            _svw = svw;
        }

        #endregion
        public String WizardBackupIntroString
        {
            get
            {
                return WizardBackupIntro;
            }
        }

        public String WizardReplaceBackupTitleString
        {
            get
            {
                return WizardReplaceBackupTitle;
            }
        }

        public string UseDefaultDataBackupAndRestoreSolutionText
        {
            get { return _useDefaultDataBackupAndRestoreSolutionText; }
            set
            {
                _useDefaultDataBackupAndRestoreSolutionText = value;
                NotifyPropertyChanged("UseDefaultDataBackupAndRestoreSolutionText");
            }
        }

        /// <summary>
        /// Replacing the whole collection notifies both TaskList and
        /// AllRequiredInformationSupplied; adding or removing items in the existing collection does
        /// not raise either notification from this setter.
        /// </summary>
        private ObservableCollection<TaskItemViewModel> _taskList = new ObservableCollection<TaskItemViewModel>();
        public ObservableCollection<TaskItemViewModel> TaskList
        {
            get { return _taskList; }
            set
            {
                _taskList = value;
                NotifyPropertyChanged("TaskList");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        public String EnableGroup
        {
            get
            {
                return "EnableGroup";
            }
        }

        public String DisableGroup
        {
            get
            {
                return "DisableGroup";
            }
        }

        /// <summary>
        /// Any assignment, even of the current value, removes the current replacement from the
        /// all-applications list by name and sets BackupReplacmentApp to null; the
        /// IsDataBackupAndRestoreDisabled setter does neither.
        /// </summary>
        public bool IsDataBackupAndRestoreEnabled
        {
            get { return _isDataBackupAndRestoreEnabled; }
            set
            {
                _isDataBackupAndRestoreEnabled = value;

                if (BackupReplacmentApp != null)
                { 
                    UiAllApplicationsData.RemoveIfExistFromAllApplications(BackupReplacmentApp.ApplicationName);
                }
                BackupReplacmentApp = null;
                NotifyPropertyChanged("IsDataBackupAndRestoreDisabled");
                NotifyPropertyChanged("IsDataBackupAndRestoreEnabled");
            }
        }

        /// <summary>
        /// Only inverts the shared field and raises both notifications.
        /// </summary>
        public bool IsDataBackupAndRestoreDisabled
        {
            get { return !_isDataBackupAndRestoreEnabled; }
            set
            {
                _isDataBackupAndRestoreEnabled = !value;
                NotifyPropertyChanged("IsDataBackupAndRestoreEnabled");
                NotifyPropertyChanged("IsDataBackupAndRestoreDisabled");
            }
        }

        public bool IsUnsignedAppWarningVisible
        {
            get { return _isUnsignedAppWarningVisible; }
            set
            {
                _isUnsignedAppWarningVisible = value;
                NotifyPropertyChanged("IsUnsignedAppWarningVisible");
            }
        }

        /// <summary>
        /// The order matters: LoadExistingCustomBackup may switch to the replacement option, and
        /// only after that is the state captured in _wasBackupReplacmentApp.
        /// BackupReplacmentAppChanged is then reset, so a fresh load reports no change.
        /// </summary>
        void ILoadableModel.Load()
        {
            // string.Format with no arguments still parses the resource as a format pattern, so
            // doubled braces in it come out single.
            UseDefaultDataBackupAndRestoreSolutionText =
                string.Format(CultureInfo.InvariantCulture, Properties.Resources_Wizard.BackupRestoreViewModel_Use_default_Data_Backup_and_Restore_solution);   
            LoadExistingCustomBackup();
            _wasBackupReplacmentApp = IsDataBackupAndRestoreDisabled;
            BackupReplacmentAppChanged = false;
        }

        /// <summary>
        /// Only the first application with IsBackUp set is considered; if there is none, the page
        /// stays on the default option and TaskList is left untouched.
        /// </summary>
        private void LoadExistingCustomBackup()
        {
            var backup = UiAllApplicationsData.AllApplications.FirstOrDefault(app => app.IsBackUp);
            if (backup == null)
            {
                return;
            }

            // Goes through the Disabled setter, which leaves BackupReplacmentApp alone. Setting
            // IsDataBackupAndRestoreEnabled to false instead would run the removal by name before
            // the assignment below.
            IsDataBackupAndRestoreDisabled = true;
            // The listed task holds a new ApplicationModelBase built from the stored entry. The
            // now non-empty TaskList makes AllRequiredInformationSupplied false while this
            // replacement is listed.
            BackupReplacmentApp = new ApplicationModelBase(backup);
            TaskList.Add(new TaskItemViewModel
            {
                RemoveTaskFromListCallback = RemoveTaskFromList,
                Application = BackupReplacmentApp,
                Position = _currentPosition++,
                IsNew = true
            }); // last param true to show that this app is just installed
        }

        #region Private Commands

        private bool _isDataBackup = false;
        /// <summary>
        /// A plain flag with no change notification, so bindings do not see later writes.
        /// </summary>
        public bool IsDataBackup
        {
            get { return _isDataBackup; }
            set { _isDataBackup = value; }
        }

        private String _applicationName = null;
        public String ApplicationName
        {
            get { return _applicationName; }
            set
            {
                _applicationName = value;
                NotifyPropertyChanged("ApplicationName");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        private String _applicationDescription = null;
        public String ApplicationDescription
        {
            get { return _applicationDescription; }
            set
            {
                _applicationDescription = value;
                NotifyPropertyChanged("ApplicationDescription");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        /// <summary>
        /// True only when nothing is listed yet, name, description and executable are non-blank
        /// after trimming, and an icon is set; arguments, link and description image are optional.
        /// For example, the name Backup with a description of only spaces gives false. Each of
        /// these inputs' setters, and TaskList's, raises a notification for this property.
        /// </summary>
        public bool AllRequiredInformationSupplied
        {
            get
            {
                return TaskList.Count == 0 &&
                       !StringUtils.IsTrimmedStringNullOrEmpty(ApplicationName) &&
                          !StringUtils.IsTrimmedStringNullOrEmpty(ApplicationDescription) &&
                       !StringUtils.IsTrimmedStringNullOrEmpty(_applicationExecutable) &&
                       ApplicationIcon != null;
            }
        }

        private String _applicationExecutable = null;
        public String ApplicationExecutable
        {
            get { return _applicationExecutable; }
            set
            {
                _applicationExecutable = value;
                NotifyPropertyChanged("ApplicationExecutable");
                NotifyPropertyChanged("UploadApplicationButtonName");
                NotifyPropertyChanged("ApplicationUploaded");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        private String _applicationArguments = null;
        public String ApplicationArguments
        {
            get { return _applicationArguments; }
            set
            {
                _applicationArguments = value;
                NotifyPropertyChanged("ApplicationArguments");
            }
        }

        private String _applicationLink = null;
        public String ApplicationLink
        {
            get
            {
                // Null is reported as an empty string, so the blank checks in
                // AddApplicationCommand and the binding never receive null.
                if ( _applicationLink == null )
                {
                    return string.Empty;
                }
                return _applicationLink;
            }
            set
            {
                _applicationLink = value;
                NotifyPropertyChanged("ApplicationLink");
                // The Uri constructor throws for null, for text that is not an absolute URI (such
                // as a host name without a scheme) and for malformed text. Each of these cases
                // sets _link to null instead of failing the setter, and ClearApplication relies on
                // this when it assigns null.
                try
                {
                    _link = new Uri(value);
                }
                catch (Exception)
                {
                    _link = null;
                }
                    
            }
        }

        private String _applicationLinkDescription = null;
        public String ApplicationLinkDescription
        {
            get { return _applicationLinkDescription; }
            set
            {
                _applicationLinkDescription = value;
                NotifyPropertyChanged("ApplicationLinkDescription");
            }
        }

        private BitmapImage _applicationDescriptionImage = null;
        public BitmapImage ApplicationDescriptionImage
        {
            get { return _applicationDescriptionImage; }
            set
            {
                _applicationDescriptionImage = value;
                // Keeps the delete flag in step with the image, so assigning null here already
                // sets CanDeleteDescriptionImage to false.
                CanDeleteDescriptionImage = (_applicationDescriptionImage != null);
                NotifyPropertyChanged("ApplicationDescriptionImage");
            }
        }

        public bool CanDeleteApplicationIcon
        {
            get { return _canDeleteApplicationIcon; }
            set
            {
                _canDeleteApplicationIcon = value;
                NotifyPropertyChanged("CanDeleteApplicationIcon");
            }
        }

        public bool CanDeleteDescriptionImage
        {
            get { return _canDeleteDescriptionImage; }
            set
            {
                _canDeleteDescriptionImage = value;
                NotifyPropertyChanged("CanDeleteDescriptionImage");
            }
        }

        public ICommand RemoveApplicationIconCommand
        {
            // Each read of this property builds a new RelayCommand. Clearing the icon through its
            // setter also turns AllRequiredInformationSupplied false.
            get
            {
                return new RelayCommand(param => // remove uploaded icon
                {
                    ApplicationIcon = null;
                    CanDeleteApplicationIcon = false;
                });
            }
        }

        public ICommand RemoveDescriptionImageCommand
        {
            get
            {
                return new RelayCommand(param => // remove uploaded description image
                {
                    ApplicationDescriptionImage = null;
                    CanDeleteDescriptionImage = false;
                });
            }
        }

        public ICommand BrowseApplicationIcon //icon
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        BitmapImage selectedImage;
                        // When the dialog returns true, the chosen file is copied under a fresh
                        // name and the copy, not the original, becomes ApplicationIcon. A failure
                        // shows the message and logs the exception, leaving the icon unchanged.
                        bool res = WindowsUtils.ShowBrowseForImageDialog(out selectedImage, true);
                        if (res)
                        {
                            ApplicationIcon = UpdateApplicationIcon(selectedImage);
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBoxView.WizardError(exception.Message);
                        SbaLogger.Instance.Error(exception);
                    }
                });
            }
        } 
        
        /// <summary>
        /// Copies the chosen image's file to a new name built from the seconds elapsed since a
        /// fixed UTC instant, converted with the current culture, and returns the image that
        /// CopyFileAndChangeName gives back. The new image, and any current ApplicationIcon, must
        /// have a UriSource. Only ApplicationIcon decides the destination folder, also when this
        /// method is called for the description image.
        /// </summary>
        public BitmapImage UpdateApplicationIcon(BitmapImage applicationIcon)
        {
            if (ApplicationIcon == null)
            {
                // With no current icon, the copy is written to ApplicationDataPath.
                double currTime = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;
                return
                    SetupCompleteViewModel.CopyFileAndChangeName(applicationIcon.UriSource.LocalPath,
                        GlobalApplicationInfo.ApplicationDataPath,
                        ExtractedIconsPrefix + Convert.ToString(currTime) + ExtractedIconsSufix);
            } 
            //if an icon already exists, the new one is copied into its folder
            double timeInSeconds = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;
            // Otherwise the copy is written beside the current icon file: if that file is in
            // folder X, the new CA_ file goes into X as well.
            FileInfo oldIconPath = new FileInfo(ApplicationIcon.UriSource.LocalPath);
            return
                SetupCompleteViewModel.CopyFileAndChangeName(applicationIcon.UriSource.LocalPath,
                    oldIconPath.DirectoryName,
                    ExtractedIconsPrefix + Convert.ToString(timeInSeconds) + ExtractedIconsSufix);
        }

        public ICommand BrowseDescriptionImage // description image
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        BitmapImage selectedImage;
                        // The dialog's second argument is false here but true for the icon. The
                        // result still passes through UpdateApplicationIcon, so its folder follows
                        // the current ApplicationIcon.
                        bool res = WindowsUtils.ShowBrowseForImageDialog(out selectedImage, false);
                        if (res)
                        {
                            ApplicationDescriptionImage = UpdateApplicationIcon(selectedImage);
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBoxView.WizardError(exception.Message);
                        SbaLogger.Instance.Error(exception);
                    }
                });
            }
        }

    public String UploadApplicationButtonName
    {
        get
        {
            // Shows the browse label until a non-blank executable is set and the replace label
            // afterwards; the ApplicationExecutable setter raises this property's notification.
            return StringUtils.IsTrimmedStringNullOrEmpty(_applicationExecutable)
                       ? Properties.Resources_Wizard.Wizard_Browse
                       : Properties.Resources_Wizard.ReplaceString;
        }

    }

    public bool ApplicationUploaded 
    {
        get
        {
            // Uses the same blank check as UploadApplicationButtonName, so it becomes true at the
            // moment the label switches to replace.
            return !StringUtils.IsTrimmedStringNullOrEmpty(_applicationExecutable);
        } 
    }

    public ICommand BrowseUploadApplication
    {
        get
        {
            return new RelayCommand(param =>
            {
                try
                {
                    // Counts seconds from the same fixed instant as UpdateApplicationIcon, but
                    // formats them with the invariant culture, so the decimal separator is a dot
                    // whatever the current culture.
                    double currTime = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;

                    // The folder is created if missing because the extracted icon path below
                    // points into it. FileSystemAccessControl.ClearFolderAcls is then called on it
                    // before the dialog opens.
                    if (!Directory.Exists(GlobalApplicationInfo.ApplicationDataPath))
                    {
                        Directory.CreateDirectory(GlobalApplicationInfo.ApplicationDataPath);
                    }

                    FileSystemAccessControl.ClearFolderAcls(GlobalApplicationInfo.ApplicationDataPath);
                    string executable;
                    BitmapImage iconImage;
                    // The icon target path is ApplicationDataPath followed directly by the seconds
                    // and .png, with no separator and no CA_ prefix. If the path ends in a
                    // backslash and the count is 12.5, the file is 12.5.png inside that folder;
                    // without a trailing separator the number is joined onto the folder name.
                    bool res = WindowsUtils.ShowBrowseForExecutableDialog(out executable, out iconImage,
                                                                          GlobalApplicationInfo.ApplicationDataPath +
                                                                          Convert.ToString(currTime,CultureInfo.InvariantCulture) +
                                                                          ExtractedIconsSufix);

                    if (res) //if opened an exe
                    {
                        // A signed file hides any earlier unsigned warning; an unsigned one goes
                        // through the confirmation below.
                        var isSigned = Authenticode.VerifyFileTrust(executable, true);
                        if (!isSigned)
                        {
                            Action<bool?> unSignedEXEsSelected = UnsignedEXESelected;
                            // Accepting is assumed to run the callback before Ask returns; the
                            // check below reads the flag the callback sets, cleared first so only
                            // this answer counts, and declining leaves the previous executable
                            // and icon, and their warning, as they were.
                            bool warningWasVisible = IsUnsignedAppWarningVisible;
                            IsUnsignedAppWarningVisible = false;
                            MessageBoxView.Ask(GlobalApplicationInfo.DefaultIntelProductName, Properties.Resources_Wizard.UnSignedAppSelected_YESNO, unSignedEXEsSelected, false);
                            if (!IsUnsignedAppWarningVisible)
                            {
                                IsUnsignedAppWarningVisible = warningWasVisible;
                                return;
                            }
                        }
                        else
                        {
                            IsUnsignedAppWarningVisible = false;
                        }
                        // Reached only for a signed file or an accepted unsigned one. The icon
                        // assigned here is the one the dialog extracted, not a copy made by
                        // UpdateApplicationIcon.
                        ApplicationExecutable = executable;
                        ApplicationIcon = iconImage;
                    }
                }
                catch (Exception exception)
                {
                    MessageBoxView.WizardError(exception.Message);
                    SbaLogger.Instance.Error(exception);
                }
            });
        }
    }

        /// <summary>
        /// Only a true answer shows the warning; false leaves the flag as the caller cleared it,
        /// and a null answer makes isConfirmed.Value throw InvalidOperationException.
        /// </summary>
        private void UnsignedEXESelected(bool? isConfirmed)
        {
            if(isConfirmed.Value)
            {
                IsUnsignedAppWarningVisible = true;
            }
        }
    /// <summary>
    /// Keeps CanDeleteApplicationIcon in step and refreshes AllRequiredInformationSupplied, because
    /// an icon is one of that property's required inputs.
    /// </summary>
    public BitmapImage ApplicationIcon
        {
            get { return _applicationIcon; }
            set
            {
                _applicationIcon = value;
                CanDeleteApplicationIcon = (_applicationIcon != null);
                NotifyPropertyChanged("ApplicationIcon");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        #region BasePanel Commands
        private BitmapImage _applicationIcon = null;

        /// <summary>
        /// Draws random GUIDs until one is neither Guid.Empty nor already used by an entry in
        /// UiAllApplicationsData.AllApplications or UiCustomApplicationsData.Applications; null
        /// entries in either list are skipped.
        /// </summary>
        private Guid NewGuid()
        {
            bool guidIsValid = false; //Assume guid id invalid until verified
            // Starts as Guid.Empty, which the loop always replaces before returning.
            Guid newGuid = new Guid();
            while (!guidIsValid)
            {
                newGuid = Guid.NewGuid();
                if (newGuid != Guid.Empty)
                {
                    //Guid can't be null so make sure the guid doesn't exist in our app data store
                    if (!UiAllApplicationsData.AllApplications.Any(entry => entry != null && (entry.Guid == newGuid)) &&
                        !UiCustomApplicationsData.Applications.Any(entry => entry != null && (entry.Guid == newGuid)))
                    {
                        guidIsValid = true;
                    }
                }
            }
            return newGuid;
        }

        public ICommand AddApplicationCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        // Three link checks run in this order, and each one warns and returns
                        // without touching the form. A non-blank link must pass
                        // WindowsUtils.IsValidwebsite, a link needs text, and text needs a link;
                        // leaving both blank is allowed.
                        if (!StringUtils.IsTrimmedStringNullOrEmpty(ApplicationLink) && !WindowsUtils.IsValidwebsite(ApplicationLink))
                        {
                            MessageBoxView.WizardWarn(Properties.Resources_Wizard.BackupRestoreViewModel_Link_to_Web_Page_is_not_a_Valid_URL);
                            return;
                        }

                        if ((!StringUtils.IsTrimmedStringNullOrEmpty(ApplicationLink)) && StringUtils.IsTrimmedStringNullOrEmpty(ApplicationLinkDescription))
                        {
                            MessageBoxView.WizardWarn(Properties.Resources_Wizard.BackupRestoreViewModel_Please_enter_Text_For_the_Link);
                            return;
                        }

                        if (!StringUtils.IsTrimmedStringNullOrEmpty(ApplicationLinkDescription) && StringUtils.IsTrimmedStringNullOrEmpty(ApplicationLink))
                        {
                            MessageBoxView.WizardWarn(Properties.Resources_Wizard.BackupRestoreViewModel_You_have_entered_Text_For_the_Link_To_Web_Page_but_have_not_provided_a_link);
                            return;
                        }


                        // Both stores are checked after StringUtils.ToLowerReplaceCopyrights, and
                        // only the entered name is trimmed afterwards. An entered name with
                        // trailing spaces can therefore match a stored one, but a stored name with
                        // trailing spaces does not match a trimmed entry.
                        bool foundDuplicateCustomApplication = (
                            UiAllApplicationsData.AllApplications.Exists(
                            application =>
                            application != null &&
                            (StringUtils.ToLowerReplaceCopyrights(application.ApplicationName) == StringUtils.ToLowerReplaceCopyrights(ApplicationName).Trim()))) ||
                            UiCustomApplicationsData.Applications.Exists(
                            application =>
                            application != null &&
                            (StringUtils.ToLowerReplaceCopyrights(application.ApplicationName) == StringUtils.ToLowerReplaceCopyrights(ApplicationName).Trim()));

                        if (!foundDuplicateCustomApplication)
                        {
                            // The message is built now, but the application is created only when
                            // the confirmation callback receives true; any other answer leaves the
                            // form filled in.
                            string message = string.Format(WizardBackupAndRestoreNoteAfterSuccessUpload, ApplicationName.Trim(), ApplicationExecutable);
                            Action<bool?> addingApplication = (result) =>
                            {
                                if (result != null && result.Value)
                                {
                                    #region Create and Save new custom application

                                    // The fields are read when the callback runs. IsBackUp true is
                                    // the flag LoadExistingCustomBackup searches for, and
                                    // IsResellerApp takes the value of IsSbaWizard.
                                    BackupReplacmentApp = new ApplicationModelBase
                                                              {
                                                                  ApplicationName = ApplicationName.Trim(),
                                                                  LaunchCommand = ApplicationExecutable,
                                            LaunchCommandArguments = ApplicationArguments,
                                            LargeImage = ApplicationIcon,
                                            Description = ApplicationDescription,
                                            DescriptionImage = ApplicationDescriptionImage,
                                                                  DescriptionLinkText = ApplicationLinkDescription,
                                                                  DescriptionLinkUri = _link,
                                                                  Guid = NewGuid(),
                                                                  IsResellerApp = IsSbaWizard,
                                                                  IsBackUp = true
                                                              };

                                    TaskList.Add(new TaskItemViewModel
                                                     {
                                                         RemoveTaskFromListCallback = RemoveTaskFromList,
                                                         Application = BackupReplacmentApp,
                                            Position = _currentPosition++,
                                                        IsNew = true
                                    }); // last param true to show that this app is just installed

                                    // The form is cleared only after every field has been read
                                    // into the new application; executing the command runs
                                    // ClearApplication directly.
                                    ClearApplicationCommand.Execute(null);

                                    #endregion

                                    _backupReplacmentAppAdded = true;
                                }
                            };
                            MessageBoxView.WizardConfirm(message, addingApplication);
                        }
                        else //found duplicate name
                        {
                            MessageBoxView.WizardWarn(
                                Properties.Resources_Wizard.DuplicateCustomApplicationName);
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBoxView.WizardError(exception.Message);
                        SbaLogger.Instance.Error(exception);
                    }
                });
            }
        }

        public ICommand ClearApplicationCommand
        {
            get
            {
                return new RelayCommand(param =>
                                            {
                                                ClearApplication();
                                            });
            }
        }

        /// <summary>
        /// When the task is not listed, this only refreshes AllRequiredInformationSupplied. For a
        /// listed task with an application, it removes the entry from the all-applications list by
        /// name, sets BackupReplacmentApp to null and sets CustomAppDeleted. It then removes custom
        /// apps whose Guid matches the task's. Errors are shown and logged rather than thrown.
        /// </summary>
        public void RemoveTaskFromList(TaskItemViewModel task)
        {
            try
            {
                if (TaskList.Contains(task))
                {
                    TaskList.Remove(task);
                    if (task.Application != null)
                    {
                        UiAllApplicationsData.RemoveIfExistFromAllApplications(task.Application.ApplicationName);
                        BackupReplacmentApp = null;
                        CustomAppDeleted = true;
                    }
                    Intel.SBA.Common.Configuration.UiAllApplicationsData.CustomApps.RemoveAll(apps => apps.Guid == task.Application.Guid);
                }
                // Raised in every case, since TaskList.Count is one of that property's inputs.
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
            catch (Exception exception)
            {
                MessageBoxView.WizardError(exception.Message);
                SbaLogger.Instance.Error(exception);
            }
        }

        /// <summary>
        /// Resets every form field and hides the unsigned warning. Through the property setters it
        /// also turns both delete flags off, sets the upload label back to browse and sets _link to
        /// null. TaskList and BackupReplacmentApp are left alone.
        /// </summary>
        private void ClearApplication()
        {
            ApplicationName = "";
            ApplicationDescription = "";
            ApplicationLink = null;
            ApplicationLinkDescription = "";
            ApplicationExecutable = "";
            ApplicationArguments = "";
            ApplicationIcon = null;
            ApplicationDescriptionImage = null;
            IsUnsignedAppWarningVisible = false;
        }
        #endregion

        #endregion

        /// <summary>
        /// Starts by allowing the move and resets BackupReplacmentAppChanged on each run, then
        /// takes one of two branches depending on the chosen option. Any exception shows the
        /// message, logs it and cancels.
        /// </summary>
        private void BackupViewModelValidation(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            try
            {
                BackupReplacmentAppChanged = false;
                if (IsDataBackupAndRestoreDisabled)
                {
                    // With no current replacement, the first listed task's application is adopted;
                    // if nothing is listed, the user is warned and leaving the page is cancelled.
                    if (BackupReplacmentApp == null)
                    {
                        if (TaskList != null && TaskList.Count > 0)
                        {
                            BackupReplacmentApp = (TaskList[0]).Application;
                        }
                        else
                        {
                            MessageBoxView.WizardWarn(Properties.Resources_Wizard.BackupRestoreViewModel_Please_upload_your_replacement);
                            e.Cancel = true;
                        }
                    }
                    // With the replacement option, a change is reported only if the user confirmed
                    // adding an application in this instance; a replacement found at load is not
                    // enough.
                    if (_backupReplacmentAppAdded)
                    {
                        BackupReplacmentAppChanged = true;
                    }
                }
                else  //IsDataBackupAndRestoreDisabled is false
                {
                    // Choosing the default removes only the first listed task, which also removes
                    // its application by name and sets BackupReplacmentApp to null. A change is
                    // reported only when a replacement existed at load. A stored backup followed
                    // by picking the default gives true, while adding one and then switching back
                    // gives false.
                    if (TaskList != null && TaskList.Count > 0)
                    {
                        RemoveTaskFromList(TaskList[0]);
                    }
                    if (_wasBackupReplacmentApp)
                    {
                        BackupReplacmentAppChanged = true;
                    }
                }
            }
            catch(Exception exception)
            {
                MessageBoxView.WizardError(exception.Message);
                SbaLogger.Instance.Error(exception);
                e.Cancel = true;
            }

        }
    }
}
