/*
 * Runs the wizard page that lists health-center tasks in priority order and lets the user reorder
 * them, mark them recommended, add new ones and remove deletable ones. On first navigation it
 * merges the already-existing and the new task data, placing tasks named in the priority data
 * first in that order and appending the rest. Each row gets callbacks into this class for moving
 * and deleting. Every row's Position equals its index in the list, and the reorder and remove
 * methods depend on that. On validation the rows are written back into the shared priority and
 * new-task data, with Priority being Position plus one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.PCHealthCenter.Common;
using Intel.SBA.Security.Authenticode;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.UI.ConfigurationWizard.Views.HealthCenter;
using Intel.SBA.Utils;
using UserControl = System.Windows.Controls.UserControl;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.HealthCenter
{
    [Feature]
    internal class HealthCenterViewModel : FeatureViewModel
    {
        private ObservableCollection<TaskItemViewModel> _taskList;

        public HealthCenterViewModel()
        {
            Name = Resources_Wizard.PcHealthApplicationNameUpperCase;
            AvailableEdition = Product.All;

            Validation += HealthCenterViewModelValidation;
        }

        /// <summary>
        /// Setting it replaces the whole collection and raises a notification; the reorder methods
        /// use this to refresh bound views with a newly sorted collection.
        /// </summary>
        public ObservableCollection<TaskItemViewModel> TaskList
        {
            get
            {
                return _taskList;
            }
            set
            {
                _taskList = value;
                NotifyPropertyChanged(() => TaskList);
            }
        }

        /// <summary>
        /// The three delegate types share one signature; TaskItemViewModel stores instances of them
        /// that point at ReArrangeOrderUp, ReArrangeOrderDown and RemoveTaskFromList.
        /// </summary>
        public delegate void ReArrangeOrderUpCallback(TaskItemViewModel task);
        public delegate void ReArrangeOrderDownCallback(TaskItemViewModel task);
        public delegate void RemoveTaskFromListCallback(TaskItemViewModel task);

        /// <summary>
        /// Swaps a row with the one above it: the neighbour at index Position-1 gains one, the row
        /// (still at index Position) loses one, and the list is rebuilt sorted by Position. With
        /// A0, B1, C2, moving B up gives B0, A1, C2.
        /// </summary>
        public void ReArrangeOrderUp(TaskItemViewModel task)
        {
            if (task == null)
            {
                return;
            }
            if (task.Position == 0)
            {
                return; // First in the list;               
            }

            _taskList[task.Position - 1].Position++;
            _taskList[task.Position].Position--;
            TaskList = new ObservableCollection<TaskItemViewModel>(_taskList.OrderBy(x => x.Position));
        }

        /// <summary>
        /// Mirror of ReArrangeOrderUp: the row at index Position+1 loses one and the row gains one,
        /// so with A0, B1, C2 moving B down gives A, C, B; the last row stays put.
        /// </summary>
        public void ReArrangeOrderDown(TaskItemViewModel task)
        {
            if (task == null)
            {
                return;
            }
            if (task.Position == _taskList.Count - 1)
            {
                return; // Last in the list;
            }

            _taskList[task.Position + 1].Position--;
            _taskList[task.Position].Position++;
            TaskList = new ObservableCollection<TaskItemViewModel>(_taskList.OrderBy(x => x.Position));
        }

        /// <summary>
        /// Removes a row, records whether an existing task was removed, and closes the gap in
        /// positions; a task not in the list is ignored, and errors are shown and logged rather
        /// than thrown.
        /// </summary>
        public void RemoveTaskFromList(TaskItemViewModel task)
        {
            try
            {
                if (_taskList.Contains(task))
                {                    
                    _taskList.Remove(task);

                    // If the task is not new and is removed it might be reverered
                    if (!task.IsNew)
                    {
                        OldAppDeleted = true;
                    }

                    // Stays true while any new row remains or an older task has been removed, so
                    // deleting the only new row when no older task was removed clears it.
                    HealthCenterChanged = _taskList.Any(item => item.IsNew) || OldAppDeleted; // New tasks or tasks removed

                    // Set on any removal, new or old; validation then also saves every deletable
                    // row.
                    HealthCenterTaskDeleted = true;

                    // Reorder list
                    for (var i = task.Position; i < _taskList.Count; i++)
                    {
                        // After Remove, the rows that followed the removed one have moved down an
                        // index, so subtracting one from each, starting at its old Position, keeps
                        // Position equal to index: removing B from A0, B1, C2 leaves A0, C1.
                        _taskList[i].Position--;
                    }
                    // Also drops entries with the removed task's Guid from the static task data of
                    // ConfigurationWizardViewModelBase, so that list no longer holds it.
                    ConfigurationWizardViewModelBase.NonIntelHealthCenterTasksUiData.HealthCenterTasks.RemoveAll(t => t.Guid == task.HealthCenterItem.Guid);
                }
            }
            catch (Exception ex)
            {                
                MessageBoxView.WizardError(ex.Message);
                SbaLogger.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Opens the add-task dialog modally over the main window, passing the current list for its
        /// duplicate-name check, and adds a row only when the dialog reports true.
        /// </summary>
        public ICommand AddTaskCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        var addTaskView = new AddTaskView
                        {
                            DataContext = new AddTaskViewModel(),
                            Owner = Application.Current.MainWindow
                        };
                        ((AddTaskViewModel)addTaskView.DataContext).DetailsViewModel.Tasks = _taskList;
                        addTaskView.ShowDialog();
                        if (addTaskView.DialogResult.HasValue)
                        {
                            if (addTaskView.DialogResult.Value)
                            {
                                var newTask = ((AddTaskViewModel)addTaskView.DataContext).DetailsViewModel;
                                // The new row is appended last (Position equals the current count,
                                // so Position still equals index) and starts recommended,
                                // deletable and new, with the trimmed name. Its interval follows
                                // the daily/weekly choice, its reseller flag follows IsSbaWizard,
                                // and its signature info comes from the chosen file; if that read
                                // throws, no row is added and the error is shown.
                                var task = new TaskItemViewModel
                                {
                                    IsSelected = true,
                                    CanDelete = true,
                                    Name = newTask.TaskName.Trim(),
                                    HealthCenterItem = new HealthCenterConfigurationItem
                                    {
                                        Name = newTask.TaskName.Trim(),
                                        Guid = NewGuid(),
                                        RecommendedRunInterval = newTask.IsDaily ? ServiceManager.Common.TaskFrequency.DailyTask : ServiceManager.Common.TaskFrequency.WeeklyTask,
                                        TaskType = ServiceManager.Common.TaskType.CustomHealthCenterTask,
                                        Status = ServiceManager.Common.TaskStatus.Installed,
                                        ExecutionCommandPath = newTask.ExecutionCommandPath,
                                        ExecutionCommandArguments = newTask.ExecutionCommandArguments,
                                        Help = newTask.Help,
                                        IsResellerTask = IsSbaWizard,
                                        FileCertInfoObject = Authenticode.GetFileSignature(newTask.ExecutionCommandPath),
                                    },
                                    Position = _taskList.Count,
                                    ReArrangeOrderUpCallback = ReArrangeOrderUp,
                                    ReArrangeOrderDownCallback = ReArrangeOrderDown,
                                    RemoveTaskFromListCallback = RemoveTaskFromList,
                                    IsNew = true
                                };
                                _taskList.Add(task);
                                HealthCenterChanged = true;
                            }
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
        /// <summary>
        /// Draws random Guids until one is neither Guid.Empty nor used by any row's item, so a new
        /// task never shares an identifier with a listed one.
        /// </summary>
        private Guid NewGuid()
        {
            var found = false;
            var newGuid = new Guid();
            while (!found)
            {
                newGuid = Guid.NewGuid();
                if (newGuid != Guid.Empty)
                {
                    found = !_taskList.Any(entry => (entry != null)
                            && (entry.HealthCenterItem != null)
                            && (entry.HealthCenterItem.Guid == newGuid));
                }
                else
                {
                    found = false;
                }
            }
            return newGuid;
        }

        /// <summary>
        /// Load method
        /// </summary>
        /// <param name="svw"></param>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            // Builds the list only on the first navigation; later visits keep the user's edits,
            // order and selections.
            if (_taskList != null)
            {
                return; // First load the list only                
            }

            _taskList = new ObservableCollection<TaskItemViewModel>();
            int position = 0; // Also serves as Task Priority

            // For the merged data support
            var allTasksList = new List<HealthCenterConfigurationItem>();

            // Existing tasks go in before new ones, so when a Guid appears in both, the existing
            // item is the one listed and the later copy is skipped.
            if (AlreadyExistHealthCenterUiData.HealthCenterTasks != null)
            {
                allTasksList.AddRange(AlreadyExistHealthCenterUiData.HealthCenterTasks);
            }

            if (NewHealthCenterUiData.HealthCenterTasks != null)
            {
                allTasksList.AddRange(NewHealthCenterUiData.HealthCenterTasks);
            }

            // Prioritized
            if (HealthCenterOrderAndDefaultData.TaskPrioritiesAndIsRecommended != null)
            {
                if (HealthCenterOrderAndDefaultData.TaskPrioritiesAndIsRecommended.Count > 0)
                {
                    // Each priority entry in turn pulls its matching task into the list, so rows
                    // follow the priority order and entries with no match add nothing. Priorities
                    // B then A over tasks A, B, C give B at 0 and A at 1, then C is appended at 2.
                    foreach (var taskPriorityAndIsRecommended in HealthCenterOrderAndDefaultData.TaskPrioritiesAndIsRecommended)
                    {
                        // New script tasks or New core tasks
                        InsertTasksToListIfNeeded(allTasksList, true, taskPriorityAndIsRecommended.TaskGuid,
                            taskPriorityAndIsRecommended.IsRecommended, ref position);

                    }
                }
            }

            // Not Prioritized - append down
            InsertTasksToListIfNeeded(allTasksList, false, Guid.Empty, false, ref position);
        }

        /// <summary>
        /// Adds tasks from allTasks that are not yet listed by Guid, numbering each from position,
        /// which the ref parameter advances so both passes share one counter. In the prioritized
        /// pass only the task with the given Guid is taken, recommended as its priority entry says;
        /// in the other pass every remaining task is taken, unrecommended, and the Guid argument is
        /// not used.
        /// </summary>
        private void InsertTasksToListIfNeeded(IEnumerable<HealthCenterConfigurationItem> allTasks, Boolean isPriotirized, Guid guid, Boolean isSpecificRecomended, ref int position)
        {
            foreach (var task in allTasks)
            {
                // Tasks with no name are skipped in both passes, so they never appear.
                if ((task == null) || (task.Name == null))
                {
                    continue;
                }
                if (isPriotirized && task.Guid == guid)
                {
                    // A row is deletable only if its Guid is in the new task data or in the static
                    // task data of ConfigurationWizardViewModelBase; other tasks stay fixed.
                    var canDelete = false;
                    // Check for core task or oem task
                    if ((NewHealthCenterUiData.HealthCenterTasks != null) && (NewHealthCenterUiData.HealthCenterTasks.Any(taskData => taskData.Guid == task.Guid)))
                    {
                        canDelete = true;// Check if Task to be deleted
                    }
                    if ((ConfigurationWizardViewModelBase.NonIntelHealthCenterTasksUiData.HealthCenterTasks != null) && (ConfigurationWizardViewModelBase.NonIntelHealthCenterTasksUiData.HealthCenterTasks.Any(taskData => taskData.Guid == task.Guid)))
                    {
                        canDelete = true;// Check if Task to be deleted
                    }

                    // The Guid check keeps a task listed once even when it is in both source lists
                    // or has several priority entries.
                    if (!_taskList.Any(tmpTask => tmpTask != null && tmpTask.HealthCenterItem.Guid == task.Guid))
                    {
                        var taskViewModel = new TaskItemViewModel
                        {
                            IsSelected = isSpecificRecomended,
                            CanDelete = canDelete,
                            Name = task.Name,
                            HealthCenterItem = task,
                            Position = position++,
                            ReArrangeOrderUpCallback = ReArrangeOrderUp,
                            ReArrangeOrderDownCallback = ReArrangeOrderDown,
                            RemoveTaskFromListCallback = RemoveTaskFromList
                        };
                        _taskList.Add(taskViewModel);
                    }
                    continue;
                }
                if (!isPriotirized)
                {
                    // Add non-prioritized items - by default not recommended, check for core task or oem task and if can be deleted
                    var canDelete = false;
                    if ((NewHealthCenterUiData.HealthCenterTasks != null) && (NewHealthCenterUiData.HealthCenterTasks.Any(taskData => taskData.Guid == task.Guid)))
                    {
                        canDelete = true;// Check if Task to be deleted
                    }
                    if ((ConfigurationWizardViewModelBase.NonIntelHealthCenterTasksUiData.HealthCenterTasks != null) && (ConfigurationWizardViewModelBase.NonIntelHealthCenterTasksUiData.HealthCenterTasks.Any(taskData => taskData.Guid == task.Guid)))
                    {
                        canDelete = true;// Check if Task to be deleted
                    }

                    if (!_taskList.Any(tmpTask => tmpTask != null && tmpTask.HealthCenterItem.Guid == task.Guid))
                    {
                        var taskViewModel = new TaskItemViewModel
                        {
                            IsSelected = false,
                            CanDelete = canDelete,
                            Name = task.Name,
                            HealthCenterItem = task,
                            Position = position++,
                            ReArrangeOrderUpCallback = ReArrangeOrderUp,
                            ReArrangeOrderDownCallback = ReArrangeOrderDown,
                            RemoveTaskFromListCallback = RemoveTaskFromList
                        };
                        _taskList.Add(taskViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the shared data from the rows in list order. Both target lists are cleared
        /// first; then each row adds a priority entry with its recommended flag and Priority =
        /// Position + 1, so the top row is 1. A row also goes into the new task data when it is
        /// new, or when it is deletable and some task has been removed. Any exception, such as one
        /// from a null list, is shown and logged and cancels the step, possibly leaving the lists
        /// part-filled.
        /// </summary>
        private void HealthCenterViewModelValidation(Object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            try
            {
                HealthCenterOrderAndDefaultData.TaskPrioritiesAndIsRecommended.Clear();
                NewHealthCenterUiData.HealthCenterTasks.Clear();
                foreach (var task in TaskList)
                {
                    if ((HealthCenterTaskDeleted && (task.CanDelete)) || (task.IsNew))
                    {
                        NewHealthCenterUiData.HealthCenterTasks.Add(task.HealthCenterItem);
                    }
                    HealthCenterOrderAndDefaultData.TaskPrioritiesAndIsRecommended.Add(new HealthCenterTaskPriorityAndIsRecommended
                    {
                        TaskGuid = task.HealthCenterItem.Guid,
                        Priority = task.Position + 1,
                        IsRecommended = task.IsSelected
                    });
                }
            }
            catch (Exception ex)
            {                
                MessageBoxView.WizardError(ex.Message);
                SbaLogger.Instance.Error(ex);
                e.Cancel = true;
            }
        }
    }
}
