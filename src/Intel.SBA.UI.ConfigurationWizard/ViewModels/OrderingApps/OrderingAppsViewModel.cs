/*
 * Backs the step where the user sets the order in which applications appear. NevigationLoad
 * rebuilds TaskList from the saved priority list and the known applications, and each item gets
 * callbacks to ReArrangeOrderUp and ReArrangeOrderDown. Those methods swap neighbouring Position
 * values and rebuild TaskList sorted by Position, so Position stays equal to the item's index.
 * Validation, and each reload of a filled list, writes the current order back to
 * UiAllApplicationsData.ApplicationsPriority as one-based priorities.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.OrderingApps
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Collections.ObjectModel;
    using Common;
    using Intel.SBA.Common.Configuration;
    using Intel.SBA.Common.Contracts;
    using Intel.SBA.Common.UI;
    using Intel.SBA.Common.UI.Controls;
    using Intel.SBA.UI.ConfigurationWizard.Internal;
    using Intel.SBA.Utils;
    using Properties;

    /// <summary>
    /// View Model for ordering apps
    /// </summary>
    [Feature]
    internal class OrderingAppsViewModel : FeatureViewModel
    {
        /// <summary>
        /// Signatures of the move callbacks that each TaskItemViewModel receives from
        /// NevigationLoad.
        /// </summary>
        public delegate void ReArrangeOrderUpCallback(TaskItemViewModel task);
        public delegate void ReArrangeOrderDownCallback(TaskItemViewModel task);

        private ObservableCollection<TaskItemViewModel> _taskList;

        /// <summary>
        /// CTOR
        /// </summary>
        public OrderingAppsViewModel()
        {
            Name = Resources_Wizard.OrderingAppsViewModel_ORDERING_OF_APPS;
            AvailableEdition = Product.All;
            // The handler persists the current order and cancels when that fails.
            Validation += OrderingAppsViewModelValidation;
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

        public void ReArrangeOrderUp(TaskItemViewModel task)
        {
            if (task == null)
            {
                return;
            }
            
            // The first item cannot move up.
            if (task.Position == 0)
            {
                return;
            }

            // This relies on Position equalling the index in _taskList. For example, moving the
            // task at 2 sets the item at index 1 to 2 and the task itself to 1.
            _taskList[task.Position - 1].Position++;
            _taskList[task.Position].Position--;
            // A new collection is assigned through the setter so the TaskList change notification
            // fires and the view rebinds to the sorted order.
            TaskList = new ObservableCollection<TaskItemViewModel>(_taskList.OrderBy(x => x.Position)); 
        }

        public void ReArrangeOrderDown(TaskItemViewModel task)
        {
            if (task == null)
            {
                return;
            }
            
            // The last item cannot move down.
            if (task.Position == _taskList.Count - 1)
            {
                return;
            }

            // Mirror of the move up: the item below takes the task's old position and the task
            // moves one place later.
            _taskList[task.Position + 1].Position--;
            _taskList[task.Position].Position++;
            TaskList = new ObservableCollection<TaskItemViewModel>(_taskList.OrderBy(x => x.Position));
        }

        internal override void NevigationLoad(Shell.ShellViewModel svw)
        {
            // If we are loading this field for the second time, we might have data in TaskList that should be kept.
            // For example, if an app was removed while user is looking at this screen, we should remove
            // that app from this field as well.
            if (TaskList != null && TaskList.Count > 0)
            {
                // Saving first means the rebuild below starts from the user's latest order rather
                // than an older saved one.
                UpdateApplicationsPriority();
            }

            // The list is rebuilt from scratch, with positions numbered from 0. It is assigned to
            // the field directly, so no TaskList notification is raised here.
            _taskList = new ObservableCollection<TaskItemViewModel>();
            var position = 0;

            if (UiAllApplicationsData.AllApplications != null)
            {
                // Custom applications are merged into the full application list before that list
                // is read below.
                foreach (var application in UiCustomApplicationsData.Applications)
                {
                    UiAllApplicationsData.UpdateAllApplications(application);
                }
            }

            if (UiAllApplicationsData.AllApplications != null && UiAllApplicationsData.AllApplications.Count > 0)
            {
                if (UiAllApplicationsData.ApplicationsPriority != null && UiAllApplicationsData.ApplicationsPriority.Count > 0)
                {
                    // First pass: applications in saved priority order, so they receive the lowest
                    // positions.
                    for (var index = 0; index < UiAllApplicationsData.ApplicationsPriority.Count; index++)
                    {
                        var currentApp = UiAllApplicationsData.AllApplications.Find(app => app != null && app.Guid == UiAllApplicationsData.ApplicationsPriority[index].ApplicationGUID);
                        if (currentApp == null) 
                        { 
                            continue; 
                        }

                        // Apps that are in none of the three current application lists are left
                        // out, so an app that has been removed drops out of the order.
                        if (!ConfigurationWizardViewModelBase.UiIntelApplicationsData.Applications.Any(app => currentApp.Guid == app.Guid) &&
                            !UiAllApplicationsData.NonIntelApps.Any(app => currentApp.Guid == app.Guid) &&
                            !UiCustomApplicationsData.Applications.Any(app => currentApp.Guid == app.Guid))
                        {
                            continue;
                        }

                        // The wireless display and energy saver applications are left out on the
                        // platform that IsClovertrail tests for.
                        if (PlatformFeatureManager.Instance.MyPlatform == Platform.CloverTrail &&
                            (currentApp.Guid == GlobalApplicationInfo.WirelessDisplayGuid || currentApp.Guid == GlobalApplicationInfo.EnergySaverGuid))
                        {
                            continue;
                        }

                        // A Guid that appears more than once in the priority list is added only
                        // once, at its first position.
                        if (!_taskList.Any(tmpTask => tmpTask != null && tmpTask.Guid == currentApp.Guid))
                        {
                            var newTask = new TaskItemViewModel
                            {
                                Name = currentApp.ApplicationName,
                                Guid = currentApp.Guid,
                                Position = position,
                                ReArrangeOrderUpCallback = ReArrangeOrderUp,
                                ReArrangeOrderDownCallback = ReArrangeOrderDown
                            };

                            _taskList.Add(newTask);
                            position++;
                        }
                    }
                }

                // Second pass: applications not yet placed are appended in full-list order. For
                // example, priority [B, A] with applications [A, B, C] gives B at 0, A at 1 and C
                // at 2.
                foreach (var app in UiAllApplicationsData.AllApplications.Where(app => app != null))
                {
                    if (PlatformFeatureManager.Instance.MyPlatform == Platform.CloverTrail &&
                        (app.Guid == GlobalApplicationInfo.WirelessDisplayGuid || app.Guid == GlobalApplicationInfo.EnergySaverGuid))
                    {
                        continue;
                    }

                    if (_taskList.Any(tmpTask => tmpTask != null && tmpTask.Guid == app.Guid))
                    {
                        continue;
                    }

                    // Same membership filter as the first pass, so only apps still present in one
                    // of the three lists are appended.
                    if (ConfigurationWizardViewModelBase.UiIntelApplicationsData.Applications.Any(application => app.Guid == application.Guid) ||
                        UiAllApplicationsData.NonIntelApps.Any(application => app.Guid == application.Guid) ||
                        UiCustomApplicationsData.Applications.Any(application => app.Guid == application.Guid))
                    {
                        var newTask = new TaskItemViewModel
                        {
                            Name = app.ApplicationName,
                            Guid = app.Guid,
                            Position = position,
                            ReArrangeOrderUpCallback = ReArrangeOrderUp,
                            ReArrangeOrderDownCallback = ReArrangeOrderDown
                        };

                        _taskList.Add(newTask);
                        position++;
                    }
                }
            }
        }

        private void OrderingAppsViewModelValidation(object sender, CancelEventArgs e)
        {
            // Cancel starts cleared and is set only when saving the order returns an error. In
            // that case the error is shown in a wizard error box and logged.
            e.Cancel = false;
            var error = UpdateApplicationsPriority();
            if (error != string.Empty)
            {
                MessageBoxView.WizardError(error);
                SbaLogger.Instance.Error(error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Update proper field in UiIntelApplicationsData and UiCustomApplicationsData with user's choice
        /// </summary>
        private string UpdateApplicationsPriority()
        {
            try
            {
                // The priority list is replaced as a whole from TaskList, and a null TaskList
                // leaves it empty.
                UiAllApplicationsData.ApplicationsPriority.Clear();
                if (TaskList != null)
                {
                    foreach (var task in TaskList)
                    {
                        // Priority is one-based, so Position 0 becomes priority 1.
                        UiAllApplicationsData.ApplicationsPriority.Add(new ApplicationPriority { ApplicationGUID = task.Guid, Priority = task.Position + 1 });
                    }
                }
            }
            catch (Exception ex)
            {
                SbaLogger.Instance.Verbose(ex);
                // Any exception is logged and its message returned. An empty string signals
                // success, which is what the validation handler tests for.
                return ex.Message;
            }

            return string.Empty;
        }

        public bool IsClovertrail
        {
            get
            {
                // The platform is read again on every access, and IsNotClovertrail simply negates
                // this value.
                return PlatformFeatureManager.Instance.MyPlatform == Platform.CloverTrail;
            }
        }

        public bool IsNotClovertrail
        {
            get
            {
                return !IsClovertrail;
            }
        }
    }
}
