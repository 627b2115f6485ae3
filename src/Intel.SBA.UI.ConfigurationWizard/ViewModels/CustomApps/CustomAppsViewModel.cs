/*
 * Backs the wizard page where custom programs are listed, added and removed: a form (name,
 * description, executable, arguments, icon, optional link and description image) is filled through
 * bound properties and browse commands, then AddApplicationCommand checks it and appends a
 * TaskItemViewModel to TaskList. NevigationLoad reads the field length limits and, on the first
 * visit only, builds TaskList from UiAllApplicationsData, so later visits keep the user's edits.
 * Each entry gets RemoveTaskFromList as its callback, which updates the shared application data
 * and the CustomAppsChanged, OldAppDeleted and CustomAppDeleted flags. When the base raises
 * Validation, CustomAppsViewModelValidation may cancel leaving the page and copies the entries
 * chosen by those flags into UiCustomApplicationsData.Applications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.Security.Authenticode;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.Utils;
using System.Windows.Input;
using Microsoft.Win32;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete;
using Intel.SBA.Common.UI.Properties;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using System.Windows.Media.Imaging;


namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.CustomApps
{
    [Feature]
    class CustomAppsViewModel : FeatureViewModel, ILoadableModel
    {
        /// <summary>
        /// Prefix and suffix of the names given to icon files copied into the application data
        /// folder, as in CA_&lt;seconds&gt;.png, where seconds counts from 2000-01-01 UTC.
        /// </summary>
        public const string ExtractedIconsPrefix = "CA_";
        public const string ExtractedIconsSufix = ".png";

        private ObservableCollection<TaskItemViewModel> _taskList;

        private bool _canDeleteApplicationIcon;
        private bool _canDeleteDescriptionImage;
        /// <summary>
        /// Gives each entry added in this class the next Position; it is never lowered on removal,
        /// so positions stay distinct but can have gaps.
        /// </summary>
        private int _currentPosition;
        private bool _isUnsignedAppWarningVisible;

        public int FieldCustomAppsNameMaxLength { get; set; }
        public int FieldCustomAppsDescriptionMaxLength { get; set; }

        public int FieldCustomAppsUrlMaxLength { get; set; }
        public int FieldCustomAppsUrlDescriptionMaxLength { get; set; }


        /// <summary>
        /// Sets the form to its empty state and hooks the Validation event, which lets the page
        /// veto navigation through CancelEventArgs.
        /// </summary>
        public CustomAppsViewModel()
        {  
            Name = Resources_Wizard.CustomAppsViewModell_CUSTOM_APPS;
            AvailableEdition = Product.All;
            _canDeleteApplicationIcon = false;
            _canDeleteDescriptionImage = false;
            CustomAppsChanged = false;
            // Assigned through the field so no change notifications fire while the object is still
            // being built.
            _applicationExecutable = "";
            // Null means "not loaded yet"; NevigationLoad checks this to build the list only once.
            _taskList = null;
            IsUnsignedAppWarningVisible = false;
            Validation += CustomAppsViewModelValidation;
        }

        public ObservableCollection<TaskItemViewModel> TaskList
        {
            get
            {
                return _taskList;
            }
            set
            {
                _taskList = value;
                NotifyPropertyChanged("TaskList");
            }
        }

        public bool IsUnsignedAppWarningVisible
        {
            get
            {
                return _isUnsignedAppWarningVisible;
            }
            set
            {
                _isUnsignedAppWarningVisible = value;
                NotifyPropertyChanged("IsUnsignedAppWarningVisible");
            }
        }

        /// <summary>
        /// The max lengths are reread on every visit, but the list is built only while _taskList is
        /// null.
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            FieldCustomAppsNameMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.CustomAppsName);
            FieldCustomAppsDescriptionMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.CustomAppsDescription);
            FieldCustomAppsUrlMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.CustomAppsUrl);
            FieldCustomAppsUrlDescriptionMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.CustomAppsUrlDescription);

            if (_taskList == null)
            {
                LoadCustomApps();
            }
        }



        /// <summary>
        /// Skips prebundled and backup entries; positions continue from _currentPosition, so on a
        /// first load with three apps they are 0, 1 and 2.
        /// </summary>
        private void LoadCustomApps()
        {          
            _taskList = new ObservableCollection<TaskItemViewModel>();

            foreach (ApplicationModelBase application in UiAllApplicationsData.NonIntelApps.Where(app=> (!app.IsPreBundle && !app.IsBackUp)))
            {
                _taskList.Add(new TaskItemViewModel
                {
                    RemoveTaskFromListCallback = RemoveTaskFromList,
                    Application = application,
                    Position = _currentPosition++
                });               
                
            }
        }


        /// <summary>
        /// Each read returns a new command; the steps are folder setup, file dialog, icon size
        /// check, signature check with an optional confirmation, and only then the form fields are
        /// set.
        /// </summary>
        public ICommand BrowseUploadApplication
        {
            get
            {
                return new RelayCommand(param =>
                    {
                        try
                        {
                            string uploadedAppPath;
                            BitmapImage extractedLogo;

                            // Seconds since 2000-01-01 UTC as a double with a fraction, so a file
                            // name may read like CA_789000000.25.png, with the decimal mark of the
                            // current culture.
                            var epoch = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;

                            //We try to create a folder for extracted icons from .exe files
                            if (!Directory.Exists(GlobalApplicationInfo.ApplicationDataPath))
                            {
                                // The dialog writes the extracted icon into this folder, so it has
                                // to exist first.
                                Directory.CreateDirectory(GlobalApplicationInfo.ApplicationDataPath);
                            }
                            //Clear any ACEs that the created folder might have
                            FileSystemAccessControl.ClearFolderAcls(GlobalApplicationInfo.ApplicationDataPath);
                            
                            // The dialog returns the chosen path and an icon extracted from it
                            // into the given file; false means nothing was chosen.
                            var result = WindowsUtils.ShowBrowseForExecutableDialog(out uploadedAppPath, out extractedLogo, GlobalApplicationInfo.ApplicationDataPath + ExtractedIconsPrefix + Convert.ToString(epoch) + ExtractedIconsSufix, MessagesId.BrowseUploadApplication);

                            // An oversized extracted icon drops the whole selection, including the
                            // executable, before the signature is checked.
                            if (result && !(ValidationUtils.ValidateMaxImageSize(extractedLogo.UriSource)))
                            {
                                MessageBoxView.WizardWarn(Resources.Image_size_too_big);
                                return;
                            }                     
                                                  
                            if (result)
                            {
                                //If app is not signed, ask user for confirmation
                                var appIsSigned = Authenticode.VerifyFileTrust(uploadedAppPath, true);
                                if (!appIsSigned)
                                {
                                    Action<bool?> confirmAction = UnsignedEXESelected;
                                    // Kept so a declined prompt can restore the warning that
                                    // belongs to the executable still in the form.
                                    bool warningWasVisible = IsUnsignedAppWarningVisible;
                                    IsUnsignedAppWarningVisible = false;
                                    MessageBoxView.Ask(GlobalApplicationInfo.DefaultIntelProductName, Properties.Resources_Wizard.UnSignedAppSelected_YESNO, confirmAction, false);
                                    // The prompt's answer reaches this method only through
                                    // UnsignedEXESelected, on the flag cleared above. The flag is
                                    // read right after Ask, so a "yes" counts only if that
                                    // callback has run by the time Ask returns. Otherwise the
                                    // program is dropped and the earlier program's warning kept.
                                    if (!IsUnsignedAppWarningVisible)
                                    {
                                        IsUnsignedAppWarningVisible = warningWasVisible;
                                        return;
                                    }
                                }
                                else
                                {
                                    // A signed program hides any warning left from an earlier
                                    // unsigned pick.
                                    IsUnsignedAppWarningVisible = false;
                                }
                                // Each setter raises AllRequiredInformationSupplied, so the add
                                // button can enable once name and description are also filled.
                                ApplicationExecutable = uploadedAppPath;                        
                                ApplicationIcon = extractedLogo;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure is shown and logged; fields not yet assigned keep their
                            // previous values.
                            MessageBoxView.WizardError(e.Message);
                            SbaLogger.Instance.Error(e);
                        }

                        
                    });

            }
        }
        /// <summary>
        /// Confirmation callback for the unsigned prompt; only a true answer sets the flag, which
        /// BrowseUploadApplication reads to keep the selection.
        /// </summary>
        private void UnsignedEXESelected(bool? isConfirmed)
        {
            if (isConfirmed.Value)
            {
                //the user wants to still use the unsigned app
                //we show a warning message
                IsUnsignedAppWarningVisible = true;
            }
        }


        /// <summary>
        /// Empty by design of this class; loading happens in NevigationLoad instead.
        /// </summary>
        void ILoadableModel.Load()
        {
        }

        /// <summary>
        /// Creates a new valid Guid
        /// </summary>
        private Guid NewGuid()
        {
            // Draws random Guids until one is non-empty and matches no known application, no list
            // entry and not BackupReplacmentApp; the known list is reread on each try.
            bool validGuid = false;
            var newGuid = new Guid();

            while (!validGuid)
            {
                newGuid = Guid.NewGuid();
                if (newGuid != Guid.Empty)
                {
                    //check that Guid doesn't already exist in the list of known apps
                    List<ApplicationModelBase> applications;
                    applications = UiAllApplicationsData.AllApplications;
                    if (!applications.Any(entry => entry != null && entry.Guid == newGuid))
                    {
                        //additional check for Guid in the newly uploaded list of apps
                        if (!_taskList.Any(entry => entry != null && entry.Application!=null && entry.Application.Guid == newGuid))
                        {
                            // A match with the backup replacement program also forces another
                            // draw.
                            if(BackupReplacmentApp != null)
                                validGuid = BackupReplacmentApp.Guid != newGuid;
                            else
                                validGuid = true;
                        }
                    }
                }
            }

            return newGuid;
        }


        public ICommand AddApplicationCommand
        {
            get
            {
                return
                    new RelayCommand(
                        paramAddAppCommand =>
                            {
                                // Link checks run first: a non-blank link must pass
                                // IsValidwebsite, a link needs text and text needs a link, while
                                // both blank is allowed; each failure warns and returns with the
                                // form left as typed.
                                try
                                {
                                    // valid URL
                                    if (!ApplicationLink.IsTrimmedStringNullOrEmpty() &&
                                        !WindowsUtils.IsValidwebsite(ApplicationLink))
                                    {
                                        MessageBoxView.WizardWarn(
                                            Resources_Wizard.BackupRestoreViewModel_Link_to_Web_Page_is_not_a_Valid_URL);
                                        return;
                                    }
                                    // valid URL description
                                    if (!ApplicationLink.IsTrimmedStringNullOrEmpty() &&
                                        ApplicationLinkDescription.IsTrimmedStringNullOrEmpty())
                                    {
                                        MessageBoxView.WizardWarn(
                                            Resources_Wizard.CustomAppsViewModel_Please_enter_Text_For_the_Link);
                                        return;
                                    }
                                    if (!ApplicationLinkDescription.IsTrimmedStringNullOrEmpty() &&
                                        ApplicationLink.IsTrimmedStringNullOrEmpty())
                                    {
                                        MessageBoxView.WizardWarn(
                                            Resources_Wizard.CustomAppsViewModel_You_have_entered_Text_For);
                                        return;
                                    }


                                    // Look for duplicates

                                    // Check against already known apps                                

                                    List<ApplicationModelBase> applications;

                                    // Known applications are checked before list entries; null
                                    // entries are skipped.
                                    applications = UiAllApplicationsData.AllApplications;

                                    // A name is compared lower-cased after
                                    // ToLowerReplaceCopyrights, with only the typed name trimmed.
                                    // Any match, among known apps or list entries, means a
                                    // duplicate.
                                    var sameNameCount =
                                        applications.Count(
                                            application =>
                                                application != null &&
                                                application.ApplicationName.ToLowerReplaceCopyrights() ==
                                                ApplicationName.ToLowerReplaceCopyrights().Trim());


                                    // Check against newly uploaded apps
                                    for (var i = 0; i < _taskList.Count && sameNameCount < 2; i++)
                                    {
                                        // The loop stops once the count reaches 2; any count above
                                        // zero ends in the same warning.
                                        var newAppExists = _taskList[i] != null &&
                                                           _taskList[i].Application.ApplicationName.ToLowerReplaceCopyrights
                                                               () ==
                                                           ApplicationName.ToLowerReplaceCopyrights().Trim();
                                        if (newAppExists)
                                        {
                                            sameNameCount++;
                                        }
                                    }

                                    // Here both names are trimmed, and a match with the backup
                                    // replacement program is forced to count as a duplicate.
                                    if (sameNameCount < 2 && BackupReplacmentApp != null &&
                                        ApplicationName.ToLowerReplaceCopyrights().Trim() ==
                                        BackupReplacmentApp.ApplicationName.ToLowerReplaceCopyrights().Trim())
                                        sameNameCount = 2;

                                    // Only a count of zero adds; for example, typed "  My Tool"
                                    // against a list entry "my tool" counts 1 and only shows the
                                    // warning.
                                    if (sameNameCount == 0)
                                    {
                                        // The name is stored trimmed, the link as the Uri parsed
                                        // by the ApplicationLink setter (null if unparsable), and
                                        // the signature is read from the executable file.
                                        var app = new ApplicationModelBase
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
                                                FileCertInfoObject = Authenticode.GetFileSignature(ApplicationExecutable)
                                            };
                                        // IsNew marks the entry to be copied out by
                                        // CustomAppsViewModelValidation even if nothing was
                                        // deleted.
                                        _taskList.Add(new TaskItemViewModel
                                            {
                                                RemoveTaskFromListCallback = RemoveTaskFromList,
                                                Application = app,
                                                Position = _currentPosition++,
                                                IsNew = true
                                            });

                                        NotifyPropertyChanged("TaskList");
                                        // The form is emptied only after a successful add, so a
                                        // rejected add keeps the user's input.
                                        ClearApplication();
                                        CustomAppsChanged = true;
                                    }
                                    else
                                    {
                                        MessageBoxView.WizardWarn(Resources_Wizard.DuplicateCustomApplicationName);
                                    }
                                }
                                catch (Exception e)
                                {
                                    MessageBoxView.WizardError(e.Message);
                                    SbaLogger.Instance.Error(e);
                                }


                            });
            }
        }

        /// <summary>
        /// Signature matching RemoveTaskFromList, the method each entry is given as its remove
        /// callback.
        /// </summary>
        public delegate void RemoveTaskFromListCallback(TaskItemViewModel task);

        /// <summary>
        /// Does nothing for a task not in the list; otherwise drops it from the list, from the
        /// shared list by name and from CustomApps by Guid.
        /// </summary>
        public void RemoveTaskFromList(TaskItemViewModel task)
        {
            try
            {
                if (_taskList.Contains(task))
                {
                    _taskList.Remove(task);

                    if(task.Application!=null)
                        UiAllApplicationsData.RemoveIfExistFromAllApplications(task.Application.ApplicationName);

                    // Removing an entry that was loaded, not added here, counts as a change that
                    // persists for the session.
                    if(!task.IsNew)
                        OldAppDeleted = true;

                    // Recomputed after each removal: adding one program and then removing it, with
                    // no loaded entry deleted, brings it back to false.
                    CustomAppsChanged = _taskList.Any(item => item.IsNew) || OldAppDeleted;

                    // Once set, the validation handler copies every remaining entry, not only the
                    // new ones.
                    CustomAppDeleted = true;

                    // Matched by Guid, while the removal from the shared list above matches by
                    // name.
                    UiAllApplicationsData.CustomApps.RemoveAll(apps => apps.Guid == task.Application.Guid);
                }
            }
            catch (Exception e)
            {
                MessageBoxView.WizardError(e.Message);
                SbaLogger.Instance.Error(e);
            }
        }

        public ICommand ClearApplicationCommand
        {
            get
            {
                return
                    new RelayCommand(
                        param => ClearApplication());
            }
        }
        /// <summary>
        /// Every field goes through its setter so bindings and derived flags follow; an empty link
        /// also sets _link to null, since new Uri("") throws.
        /// </summary>
        void ClearApplication()
        {
            ApplicationName = "";
            ApplicationDescription = "";
            ApplicationLink = String.Empty;
            ApplicationLinkDescription = "";
            ApplicationExecutable = "";
            ApplicationArguments = "";
            ApplicationIcon = null;
            ApplicationDescriptionImage = null;
            IsUnsignedAppWarningVisible = false;
        }

        private string _applicationName;

        /// <summary>
        /// AllRequiredInformationSupplied depends on this value, so it is announced with it.
        /// </summary>
        public string ApplicationName
        {
            get { return _applicationName; }
            set
            {
                _applicationName = value;
                NotifyPropertyChanged("ApplicationName");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        private string _applicationDescription;

        public string ApplicationDescription
        {
            get { return _applicationDescription; }
            set
            {
                _applicationDescription = value;
                NotifyPropertyChanged("ApplicationDescription");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        private string _applicationExecutable;

        /// <summary>
        /// Three derived properties read this field, so each is announced on every change.
        /// </summary>
        public string ApplicationExecutable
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

        /// <summary>
        /// True once the path holds any non-whitespace text.
        /// </summary>
        public Boolean ApplicationUploaded
        {
            get { return !_applicationExecutable.IsTrimmedStringNullOrEmpty(); }
        }

        private BitmapImage _applicationIcon;

        /// <summary>
        /// Keeps CanDeleteApplicationIcon in step with whether an icon is set.
        /// </summary>
        public BitmapImage ApplicationIcon
        {
            get { return _applicationIcon; }
            set
            {
                _applicationIcon = value;

                CanDeleteApplicationIcon = _applicationIcon != null;

                NotifyPropertyChanged("ApplicationIcon");
                NotifyPropertyChanged("AllRequiredInformationSupplied");
            }
        }

        private string _applicationArguments;

        public string ApplicationArguments
        {
            get { return _applicationArguments; }
            set
            {
                _applicationArguments = value;
                NotifyPropertyChanged("ApplicationArguments");
            }
        }

        private string _applicationLink;
        private Uri _link;

        /// <summary>
        /// The getter turns null into empty text for the add checks; the setter parses the text,
        /// and text without a scheme or null leaves _link null.
        /// </summary>
        public string ApplicationLink
        {
            get { return _applicationLink ?? String.Empty; }
            set
            {
                _applicationLink = value;
                NotifyPropertyChanged("ApplicationLink");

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

        private string _applicationLinkDescription;

        /// <summary>
        /// Not required, so it does not raise AllRequiredInformationSupplied.
        /// </summary>
        public string ApplicationLinkDescription
        {
            get { return _applicationLinkDescription; }
            set
            {
                _applicationLinkDescription = value;
                NotifyPropertyChanged("ApplicationLinkDescription");
            }
        }

        private BitmapImage _applicationDescriptionImage;

        /// <summary>
        /// Optional, so it does not take part in AllRequiredInformationSupplied.
        /// </summary>
        public BitmapImage ApplicationDescriptionImage
        {
            get { return _applicationDescriptionImage; }
            set
            {
                _applicationDescriptionImage = value;

                CanDeleteDescriptionImage = _applicationDescriptionImage != null;

                NotifyPropertyChanged("ApplicationDescriptionImage");

            }
        }

        #region Delete Application Icon and Description Image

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

        /// <summary>
        /// Clears only the form's reference to the icon, which also makes
        /// AllRequiredInformationSupplied false.
        /// </summary>
        public ICommand RemoveApplicationIconCommand
        {
            get
            {
                return
                    new RelayCommand(
                        delegate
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
                return
                    new RelayCommand(
                        delegate
                        {
                            ApplicationDescriptionImage = null;
                            CanDeleteDescriptionImage = false;
                        });
            }
        }

        #endregion

        /// <summary>
        /// The picked image is not used directly: UpdateApplicationIcon copies it and the copy
        /// becomes the icon.
        /// </summary>
        public ICommand BrowseApplicationIcon
        {
            get
            {
                return new RelayCommand(
                    delegate
                        {
                            try
                            {                                
                                BitmapImage browsedIcon;
                                var result = WindowsUtils.ShowBrowseForImageDialog(out browsedIcon, true);
                                if (result)
                                {
                                    ApplicationIcon = UpdateApplicationIcon(browsedIcon);                                  
                                }
                            }
                            catch (Exception e)
                            {
                                MessageBoxView.WizardError(e.Message);
                                SbaLogger.Instance.Error(e);
                            }
                            return;
                        });
            }
        }


        /// <summary>
        /// Copies the image under a new CA_&lt;seconds&gt;.png name: into the application data
        /// folder when no icon is set, else into the folder of the current icon file. The choice
        /// depends on ApplicationIcon even when called for the description image.
        /// </summary>
        public BitmapImage UpdateApplicationIcon(BitmapImage applicationIcon)
        {
            if (ApplicationIcon == null)
            {
                var epoch = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;
                return SetupCompleteViewModel.CopyFileAndChangeName(applicationIcon.UriSource.LocalPath, GlobalApplicationInfo.ApplicationDataPath, ExtractedIconsPrefix + Convert.ToString(epoch) + ExtractedIconsSufix);
            }

            //get current path and append the filename to it
            var epochValue = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;
            // The current icon's file decides where the copy goes.
            var file = new FileInfo(ApplicationIcon.UriSource.LocalPath);
            return SetupCompleteViewModel.CopyFileAndChangeName(applicationIcon.UriSource.LocalPath, file.DirectoryName, ExtractedIconsPrefix + Convert.ToString(epochValue) + ExtractedIconsSufix);
        }

        /// <summary>
        /// The size check runs on the picked file before it is copied, and an oversized image
        /// leaves the current one in place.
        /// </summary>
        public ICommand BrowseDescriptionImage
        {
            get
            {
                return new RelayCommand(
                    delegate
                        {
                            try
                            {                                
                                BitmapImage descriptionImage;
                                var result = WindowsUtils.ShowBrowseForImageDialog(out descriptionImage, false);
                                if (result)
                                {
                                    if (!ValidationUtils.ValidateMaxImageSize(descriptionImage.UriSource))
                                    {
                                        MessageBoxView.WizardWarn(Resources.Image_size_too_big);
                                        return;
                                    }
                                    ApplicationDescriptionImage = UpdateApplicationIcon(descriptionImage);                                   
                                }
                            }
                            catch (Exception e)
                            {
                                MessageBoxView.WizardError(e.Message);
                                SbaLogger.Instance.Error(e);
                            }
                        });
            }
        }

        /// <summary>
        /// The button reads as a replace action once an executable path is set, else as browse.
        /// </summary>
        public string UploadApplicationButtonName
        {
            get
            {
                if (!_applicationExecutable.IsTrimmedStringNullOrEmpty())
                    return Properties.Resources_Wizard.ReplaceString;
                return Properties.Resources_Wizard.Wizard_Browse;

            }
        }

        /// <summary>
        /// Link, arguments and description image are optional; all four of the checked fields must
        /// hold non-blank text or an image.
        /// </summary>
        public bool AllRequiredInformationSupplied
        {
            get
            {

                return !ApplicationName.IsTrimmedStringNullOrEmpty() &&
                       !ApplicationDescription.IsTrimmedStringNullOrEmpty() &&
                       !_applicationExecutable.IsTrimmedStringNullOrEmpty() &&
                       ApplicationIcon != null;

            }
        }



        /// <summary>
        /// Runs when the base raises Validation; a filled but unadded form asks for confirmation,
        /// and the export below runs even when navigation is cancelled.
        /// </summary>
        private void CustomAppsViewModelValidation(object sender, CancelEventArgs e)
        {
            e.Cancel = false;

            try
            {
                if (AllRequiredInformationSupplied == true)
                {
                    var shouldExit = true;
                    MessageBoxView.WizardWarnConfirm(Resources_Wizard.CustomAppsViewModel_AppNotAdded,
                        delegate(bool? msgresult)
                        {
                            if (msgresult == null || (bool)msgresult == false)
                                shouldExit = false;
                        });
                    // shouldExit is read right after WizardWarnConfirm, so a "no" counts only if
                    // the callback has already run; no answer (null) also cancels.
                    if (!shouldExit)
                    {                        
                        e.Cancel = true;
                    }
                }
                //Empty the list before adding new apps, because we don't take out what the user deleted
                UiCustomApplicationsData.Applications.Clear();

                // Without a deletion only new entries go out; after one, every remaining entry
                // does, so two loaded and one new entry export one item before a deletion and two
                // after deleting a loaded one.
                foreach (var item in _taskList)
                {
                    if(CustomAppDeleted || item.IsNew)
                        UiCustomApplicationsData.Applications.Add(item.Application);                                           
                }
                // The backup replacement program is appended unless CustomApps already holds its
                // Guid.
                if (BackupReplacmentApp != null)
                {
                    if (!UiAllApplicationsData.CustomApps.Any(app => app.Guid == BackupReplacmentApp.Guid))
                    {
                        UiCustomApplicationsData.Applications.Add(BackupReplacmentApp);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBoxView.WizardError(exception.Message);
                SbaLogger.Instance.Error(exception);
                // A failure keeps the user on the page.
                e.Cancel = true;
                return;
            }
        }
    }
}
