/*
 * Builds the wizard page where the user picks which optional apps to include, in two lists of
 * TaskItemViewModel entries: apps to install and display apps. Load fills both lists from a saved
 * XML file, or from the shared UiIntelApplicationsData with every entry preselected when that file
 * holds no apps. Each entry carries ShowHelpWindow as its callback, which fills the help-window
 * properties, and CloseHelpCommand hides the window again. When the base Validate raises the
 * Validation event, AppsViewModelValidation rebuilds the shared Intel application list from the
 * fixed apps plus the selected ones. It also removes unselected apps from the all-applications
 * data and sets IsIntelAppsChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Apps
{
    /// <summary>
    /// AppsViewModel Description:
    /// ----------------------------
    /// - AppsViewModel is a class, extends FeatureViewModel class, inplements ILoadableModel Interface
    /// - The class inhanle the chunk where you can choose which apps related to pchealth you want to install
    /// </summary>
    [Feature]
	class AppsViewModel : FeatureViewModel, ILoadableModel {
		#region Variables

        /// <summary>
        /// Title text for the help window, set by ShowHelpWindow from the task's HelpWindowName.
        /// </summary>
        private string _appName;

        /// <summary>
        /// Body text for the help window, copied from the task's Description.
        /// </summary>
        private string _appDescription;

        /// <summary>
        /// Whether the help window is shown; ShowHelpWindow sets it to true and CloseHelpCommand
        /// sets it back to false.
        /// </summary>
        private bool _showHelp;

        /// <summary>
        /// The image of the app shown in the help window
        /// </summary>
        private BitmapImage _appImageSource;

        /// <summary>
        /// The Assoicted Task
        /// </summary>
        private ObservableCollection<TaskItemViewModel> _taskListInstall;

        /// <summary>
        /// The Assoicted Task
        /// </summary>
        private ObservableCollection<TaskItemViewModel> _taskListDisplay;
		#endregion Variables

		#region Properties
        /// <summary>
        /// List of Task which represent the apps display tasks
        /// </summary>
        public ObservableCollection<TaskItemViewModel> TaskListDisplay
        {
            get
            {
                return _taskListDisplay;
            }
            set
            {
                _taskListDisplay = value;

                NotifyPropertyChanged("TaskListDisplay");
			}
		}
        /// <summary>
        /// Holds the apps offered for installation; the validation handler reads this list before
        /// TaskListDisplay.
        /// </summary>
        public ObservableCollection<TaskItemViewModel> TaskListInstall
        {
            get
            {
                return _taskListInstall;
            }
            set
            {
                _taskListInstall = value;

                NotifyPropertyChanged("TaskListInstall");
			}
		}

        /// <summary>
        /// Each TaskItemViewModel built in Load gets this method as its ShowHelpCallback, so the
        /// item passes itself in; a null task leaves the help window unchanged.
        /// </summary>
        public void ShowHelpWindow(TaskItemViewModel task)
        {
            if (task == null)
            {
                return;
            }

            AppName = task.HelpWindowName;
            AppDescription = task.Description;
            AppImageSource = task.ImageSource;
            // ShowHelp is set last, so by the time its change notification fires, the name,
            // description and image already hold this task's values.
            ShowHelp = true;
        }

        public bool ShowHelp
        {
            get
            {
                return _showHelp;
            }
            set
            {
                _showHelp = value;

                NotifyPropertyChanged("ShowHelp");
            }
        }

        public string AppName
        {
            get
            {
                return _appName;
            }
            set
            {
                _appName = value;

                NotifyPropertyChanged("AppName");
            }
        }

        public string AppDescription
        {
            get
            {
                return _appDescription;
            }
            set
            {
                _appDescription = value;

                NotifyPropertyChanged("AppDescription");
            }
        }

        /// <summary>
        /// The image of the app shown in the help window
        /// </summary>
        public BitmapImage AppImageSource
        {
            get { return _appImageSource; }
            set
            {
                _appImageSource = value;

                NotifyPropertyChanged("AppImageSource");
            }
        }
		#endregion Properties
		
		#region Public Methods
        #region Constructors
        /// <summary>
        /// Constructor of the class
        /// </summary>
        public AppsViewModel()
		{
            // Setting Name also sets SortOrder to the name's index in the base FeaturesList; a
            // name missing from that list gives -1, which the SortOrder setter rejects with an
            // exception.
            this.Name = Resources_Wizard.AppsViewModel_INTEL_SBA_APPS;
            // Product.All lets IsFeatureAvailable return true for whichever product flags are
            // current, as long as they fall within All.
            this.AvailableEdition = Product.All;

            // The base Validate raises Validation and, when this handler sets Cancel, marks the
            // feature as not validated and skips FeatureComplete.
            this.Validation += AppsViewModelValidation;
		}
        #endregion

        /// <summary>
        /// Fill the install and display lists with the apps and their saved selection
        /// </summary>
        void ILoadableModel.Load()
        {
            // Load assigns the backing fields, not the properties, so no change notification is
            // raised for TaskListInstall or TaskListDisplay here, and every call discards the
            // previous lists and selections.
            _taskListInstall = new ObservableCollection<TaskItemViewModel>();
            _taskListDisplay = new ObservableCollection<TaskItemViewModel>();

            // When no apps were saved yet, the apps are selected by default
            bool selectByDefault = false;
            // The file path is the application data path, then the UI folder name, then the
            // applications file name, then the "CW.xml" suffix.
            UiApplicationsData savedApplications = XmlFile<UiApplicationsData>.Load(
                GlobalApplicationInfo.ApplicationDataPath
                + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiFolderName)
                + LocalizedMessages.GetMessage(NonLocalizedMessagesId.IntelApplicationsFileName)
                + "CW.xml",
                XmlFileSecurity.None);

            // When the saved file holds no apps, the shared list is used instead and
            // selectByDefault preselects each entry except the store app, whose selection depends
            // only on the list.
            if (savedApplications.Applications.Count == 0)
            {
                selectByDefault = true;
                savedApplications = ConfigurationWizardViewModelBase.UiIntelApplicationsData;
            }

            // The energy saver entry is added only when the platform is not CloverTrail, so on
            // that platform the install list starts with the USB blocker.
            if (PlatformFeatureManager.Instance.MyPlatform != Platform.CloverTrail)
            {
                // An entry is selected when defaults apply or when the saved list holds an app
                // with the same Guid; names are not compared.
                _taskListInstall.Add(new TaskItemViewModel
                    {
                        IsSelected = selectByDefault || savedApplications.Applications.Any(app => app.Guid == GlobalApplicationInfo.EnergySaverGuid),
                        Guid = GlobalApplicationInfo.EnergySaverGuid,
                        Name = Resources_Wizard.EnergySaverApplicationName,
                        HelpWindowName = Resources_Wizard.AppsViewModel_EnergySaverHelpApplicationName,
                        Description = Resources_Wizard.EnergySaverDescription,
                        ImageSource = new BitmapImage(new Uri("/ValraDex;component/Views/Apps/Images/app-icon_energy_120.png", UriKind.RelativeOrAbsolute)),
                        ShowHelpCallback = ShowHelpWindow
                    });
            }

            _taskListInstall.Add(new TaskItemViewModel
                {
                    IsSelected = selectByDefault || savedApplications.Applications.Any(app => app.Guid == GlobalApplicationInfo.UsbBlockerGuid),
                    Guid = GlobalApplicationInfo.UsbBlockerGuid,
                    Name = Resources_Wizard.UsbBlockingApplicationName,
                    HelpWindowName = Resources_Wizard.AppsViewModel_UsbBlockingApplicationName,
                    Description = Resources_Wizard.UsbBlockerDescription,
                    ImageSource = new BitmapImage(new Uri("/ValraDex;component/Views/Apps/Images/app-icon_USBblocker_120.png", UriKind.RelativeOrAbsolute)),
                    ShowHelpCallback = ShowHelpWindow
                });

            // The wireless display entry is added on every platform, so the display list is never
            // empty after Load.
            _taskListDisplay.Add(new TaskItemViewModel
                {
                    IsSelected = selectByDefault || savedApplications.Applications.Any(app => app.Guid == GlobalApplicationInfo.WirelessDisplayGuid),
                    Guid = GlobalApplicationInfo.WirelessDisplayGuid,
                    Name = Resources_Wizard.WirelessDisplayApplicationName,
                    HelpWindowName = Resources_Wizard.AppsViewModel_WirelessDisplayApplicationName,
                    Description = Resources_Wizard.WirelessDisplayDescription,
                    ImageSource = new BitmapImage(new Uri("/ValraDex;component/Views/Apps/Images/app-icon_WiDi_120.png", UriKind.RelativeOrAbsolute)),
                    ShowHelpCallback = ShowHelpWindow
                });

            // Smart connect follows the same platform rule as energy saver: on CloverTrail the
            // display list holds only the wireless display entry.
            if (PlatformFeatureManager.Instance.MyPlatform != Platform.CloverTrail)
            {
                _taskListDisplay.Add(new TaskItemViewModel
                    {
                        IsSelected = selectByDefault || savedApplications.Applications.Any(app => app.Guid == GlobalApplicationInfo.SmartConnectGuid),
                        Guid = GlobalApplicationInfo.SmartConnectGuid,
                        Name = Resources_Wizard.SmartConnectDisplayApplicationName,
                        HelpWindowName = Resources_Wizard.AppsViewModel_SmartConnectDisplayApplicationName,
                        Description = Resources_Wizard.SmartConnectDisplayDescription,
                        ImageSource = new BitmapImage(new Uri("/ValraDex;component/Views/Apps/Images/Smart_Connect_Icon.png", UriKind.RelativeOrAbsolute)),
                        ShowHelpCallback = ShowHelpWindow
                    });
            }

            // The store app is only selected when it was saved before
            _taskListInstall.Add(new TaskItemViewModel
                {
                    IsSelected = savedApplications.Applications.Any(app => app.Guid == GlobalApplicationInfo.IntelAppUpGuid),
                    Guid = GlobalApplicationInfo.IntelAppUpGuid,
                    Name = Resources_Wizard.AppUpResellerStoreName,
                    HelpWindowName = Resources_Wizard.AppsViewModel_AppUpResellerStoreName,
                    Description = Resources_Wizard.AppUpDisplayDescription,
                    ImageSource = new BitmapImage(new Uri("/ValraDex;component/Views/Apps/Images/AppUp_logo.png", UriKind.RelativeOrAbsolute)),
                    ShowHelpCallback = ShowHelpWindow
                });
        }
		#endregion Public Methods
		
		#region Private Methods
        /// <summary>
        /// Validate the control propertirs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AppsViewModelValidation(object sender, CancelEventArgs e)
        {
            // Cancel starts as false and only the catch block sets it, so the page passes unless
            // an exception is thrown.
            e.Cancel = false;

            try
            {
                // Combain the install and the display list
                List<TaskItemViewModel> listedApps = new List<TaskItemViewModel>();
                // Install entries come before display entries, so selected apps are added to the
                // shared list in that order.
                listedApps.AddRange(this.TaskListInstall);
                listedApps.AddRange(this.TaskListDisplay);

                // Any of the checks below can clear this flag; IsIntelAppsChanged is set to its
                // inverse at the end.
                bool isExpandAppsAvailable = true;

                // Intel Apps are constant
                ConfigurationWizardViewModelBase.UiIntelApplicationsData.Applications.Clear();
                // After the shared list is cleared, PC health and the software monitor are always
                // added back first, whatever the user selected.
                AddSimpleIntelApplication(new TaskItemViewModel
                             {
                                 Name = Resources_Wizard.PcHealthApplicationName,
                                 Guid = GlobalApplicationInfo.PcHealthGuid
                             });

                AddSimpleIntelApplication(new TaskItemViewModel
                             {
                                 Name = Resources_Wizard.SoftwareMonitorApplicationName,
                                 Guid = GlobalApplicationInfo.SwMonitorGuid
                             });

                // Without a backup replacement app, the built-in backup app joins the fixed apps;
                // with one, the backup Guid is removed from the all-applications data and the flag
                // is cleared.
                if (BackupReplacmentApp == null)
                {
                    AddSimpleIntelApplication(new TaskItemViewModel
                                 {
                                     Name = Resources_Wizard.DataBackupAndRestoreApplicationName,
                                     Guid = GlobalApplicationInfo.BackupRecoverGuid
                                 });
                }
                else
                {
                    // Make sure the App Backup doesn't exist in all applications.
                    UiAllApplicationsData.RemoveIfExistFromAllApplications(GlobalApplicationInfo.BackupRecoverGuid);
                    isExpandAppsAvailable = false;
                }

                // This is true only when a listed entry has the remote USB unblock Guid and is
                // selected; if no entry has that Guid it is false.
                UsbRemoteUnblockSelected = listedApps.Any(app => app.Guid == GlobalApplicationInfo.RemoteUsbUnblockGuid && app.IsSelected);

                foreach (var app in listedApps)
                {
                    // Each selected entry goes through AddSimpleIntelApplication, and selecting
                    // the store app or the anti-theft app clears the flag.
                    if (app.IsSelected)
                    {
                        // Add the apps selected to the all-apps file - this apps will show as connected
                        AddSimpleIntelApplication(app);

                        if (app.Guid == GlobalApplicationInfo.IntelAppUpGuid || app.Guid == GlobalApplicationInfo.IntelAntiTheftGuid)
                        {
                            isExpandAppsAvailable = false;
                        }
                    }
                    else
                    {
                        // Remove the app if exists
                        UiAllApplicationsData.RemoveIfExistFromAllApplications(app.Name);

                        if ((app.Guid != GlobalApplicationInfo.IntelAppUpGuid)
                            || app.Guid == GlobalApplicationInfo.IntelAntiTheftGuid)
                        {
                            isExpandAppsAvailable = false;
                        }
                    }
                }

                // For example, with a backup replacement app set, the flag is false at this point
                // and IsIntelAppsChanged becomes true.
                IsIntelAppsChanged = !isExpandAppsAvailable;
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and logged, and Cancel keeps the wizard on
                // this page.
                MessageBoxView.WizardError(ex.Message);
                SbaLogger.Instance.Error(ex);
                e.Cancel = true;
            }
        }
	
        /// <summary>
        /// Add an application to the Intel application collection in the UI file
        /// and all applications collection in the package file
        /// </summary>
        /// <param name="task"></param>
        private void AddSimpleIntelApplication(TaskItemViewModel task)
        {
            // Only the name and Guid of the task are carried into the application model.
            var application = new Common.Contracts.ApplicationModelBase()
                                  {
                                      ApplicationName = task.Name,
                                      Guid = task.Guid
                                  };
            // The Intel list skips an application whose name is already present, while the
            // all-applications update below runs for every call.
            AddToIntelApplicationIfNotExist(application);
            UiAllApplicationsData.UpdateAllApplications(application);
        }

        /// <summary>
        /// If this application not exist yet in the UI application flie - add it
        /// </summary>
        /// <param name="application"></param>
        private void AddToIntelApplicationIfNotExist(Common.Contracts.ApplicationModelBase application)
        {
            // Entries are matched by ApplicationName, not by Guid, so a second app with the same
            // name but a different Guid is not added.
            if (!ConfigurationWizardViewModelBase.UiIntelApplicationsData.Applications
                                                .Exists(app => app != null && application != null && app.ApplicationName == application.ApplicationName))
            {
                ConfigurationWizardViewModelBase.UiIntelApplicationsData.Applications.Add(application);
            }
        }
        #endregion Private Methods

        /// <summary>
        /// Its signature matches ShowHelpWindow, which is what Load assigns to each entry's
        /// ShowHelpCallback.
        /// </summary>
        public delegate void ShowHelpCallback(TaskItemViewModel task);

        public ICommand CloseHelpCommand
        {
            get
            {
                // A new RelayCommand is created on every read; running it only hides the help
                // window and leaves the last app's name, text and image in place.
                return new RelayCommand(param =>
                {
                    ShowHelp = false;
                });
            }
        }
    }
}
