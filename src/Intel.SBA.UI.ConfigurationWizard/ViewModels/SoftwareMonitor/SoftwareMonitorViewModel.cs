using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.UI.ConfigurationWizard.Views.SoftwareMonitor;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SoftwareMonitor
{
    /// <summary>
    /// Wizard page that lists the monitored programs in priority order, lets the user reorder,
    /// choose, add or remove them, and writes the result back during validation (as the PC Health
    /// Center page does for its tasks).
    /// </summary>
    [Feature]
    internal class SoftwareMonitorViewModel : FeatureViewModel
    {
        private ObservableCollection<TaskItemViewModel> _taskList;

        public SoftwareMonitorViewModel()
        {
            Name = Resources_Wizard.SoftwareMonitorViewModel_SOFTWARE_MONITOR;
            AvailableEdition = Product.All;

            Validation += SoftwareMonitorViewModelValidation;
        }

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
        /// Each TaskItemViewModel holds these callbacks so its row buttons can act on this page's
        /// list.
        /// </summary>
        public delegate void ReArrangeOrderUpCallback(TaskItemViewModel task);
        public delegate void ReArrangeOrderDownCallback(TaskItemViewModel task);
        public delegate void RemoveTaskFromListCallback(TaskItemViewModel task);

        /// <summary>
        /// Position matches the index in _taskList: the program swaps places with the one above it.
        /// </summary>
        public void ReArrangeOrderUp(TaskItemViewModel task)
        {
            if (task == null || task.Position == 0)
            {
                return; // First in the list
            }

            _taskList[task.Position - 1].Position++;
            _taskList[task.Position].Position--;
            TaskList = new ObservableCollection<TaskItemViewModel>(_taskList.OrderBy(x => x.Position));
        }

        public void ReArrangeOrderDown(TaskItemViewModel task)
        {
            if (task == null || task.Position == _taskList.Count - 1)
            {
                return; // Last in the list
            }

            _taskList[task.Position + 1].Position--;
            _taskList[task.Position].Position++;
            TaskList = new ObservableCollection<TaskItemViewModel>(_taskList.OrderBy(x => x.Position));
        }

        public void RemoveTaskFromList(TaskItemViewModel task)
        {
            try
            {
                if (_taskList.Contains(task))
                {
                    _taskList.Remove(task);

                    // A program that was already there is gone: the package must carry the change
                    if (!task.NewSwMonitorApp)
                    {
                        OldAppDeleted = true;
                    }
                    SwMonitorCertificateRequired = _taskList.Any(item => item.NewSwMonitorApp) || OldAppDeleted;
                    SwMonitorAppWasDeleted = true;

                    // Reorder list
                    for (var i = task.Position; i < _taskList.Count; i++)
                    {
                        _taskList[i].Position--;
                    }
                    // Also out of the shared data, so the translation page no longer offers it
                    NonIntelSoftwareMonitor.SoftwareData.RemoveAll(s => s.Guid == task.Software.Guid);
                }
            }
            catch (Exception ex)
            {
                MessageBoxView.WizardError(ex.Message);
                SbaLogger.Instance.Error(ex);
            }
        }

        public ICommand AddProgramCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        var addProgramView = new AddProgramView
                        {
                            DataContext = new AddProgramViewModel(),
                            Owner = Application.Current.MainWindow
                        };
                        ((AddProgramViewModel)addProgramView.DataContext).DetailsViewModel.Tasks = _taskList;
                        addProgramView.ShowDialog();
                        if (addProgramView.DialogResult.HasValue && addProgramView.DialogResult.Value)
                        {
                            var newProgram = ((AddProgramViewModel)addProgramView.DataContext).DetailsViewModel;
                            // New programs go at the end, are monitored, can be deleted, and are
                            // flagged new so validation saves them.
                            var task = new TaskItemViewModel
                            {
                                IsSelected = true,
                                CanDelete = true,
                                Name = newProgram.ApplicationName.Trim(),
                                Software = new SoftwareData
                                {
                                    ApplicationName = newProgram.ApplicationName.Trim(),
                                    Guid = NewGuid(),
                                    ExecutableName = newProgram.RealExecutableName.Trim(),
                                    IsService = newProgram.IsService,
                                    IsResellerTask = IsSbaWizard
                                },
                                Position = _taskList.Count,
                                ReArrangeOrderUpCallback = ReArrangeOrderUp,
                                ReArrangeOrderDownCallback = ReArrangeOrderDown,
                                RemoveTaskFromListCallback = RemoveTaskFromList,
                                NewSwMonitorApp = true
                            };
                            _taskList.Add(task);
                            SwMonitorCertificateRequired = true;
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
        /// A new Guid that no listed program uses.
        /// </summary>
        private Guid NewGuid()
        {
            Guid newGuid;
            do
            {
                newGuid = Guid.NewGuid();
            }
            while (newGuid == Guid.Empty || _taskList.Any(entry => entry != null && entry.Software != null && entry.Software.Guid == newGuid));
            return newGuid;
        }

        /// <summary>
        /// The list is built on the first visit only, so edits survive navigating back and forth:
        /// the prioritized programs in their order, then the others.
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            if (_taskList != null)
            {
                return;
            }

            _taskList = new ObservableCollection<TaskItemViewModel>();
            var allSoftware = new List<SoftwareData>(AlreadyExistSoftwareMonitorData.SoftwareData);
            allSoftware.AddRange(NewSoftwareMonitorData.SoftwareData);

            foreach (var priority in SoftwareMonitorOrderAndDefaultData.SoftwarePrioritiesAndIsRecommended.OrderBy(p => p.Priority))
            {
                foreach (var software in allSoftware.Where(s => s != null && s.ApplicationName != null && s.Guid == priority.SoftwareGuid))
                {
                    AddToListIfNeeded(software, priority.IsRecommended);
                }
            }
            // Not prioritized - appended, not monitored by default
            foreach (var software in allSoftware.Where(s => s != null && s.ApplicationName != null))
            {
                AddToListIfNeeded(software, false);
            }
            TaskList = _taskList;
        }

        /// <summary>
        /// Adds a row unless the program is listed already; only the programs of the new file or of
        /// the OEM's and resellers' files can be deleted.
        /// </summary>
        private void AddToListIfNeeded(SoftwareData software, bool isSelected)
        {
            if (_taskList.Any(task => task.Software.Guid == software.Guid))
            {
                return;
            }
            _taskList.Add(new TaskItemViewModel
            {
                IsSelected = isSelected,
                CanDelete = NewSoftwareMonitorData.SoftwareData.Any(s => s.Guid == software.Guid)
                            || NonIntelSoftwareMonitor.SoftwareData.Any(s => s.Guid == software.Guid),
                Name = software.ApplicationName,
                Software = software,
                Position = _taskList.Count,
                ReArrangeOrderUpCallback = ReArrangeOrderUp,
                ReArrangeOrderDownCallback = ReArrangeOrderDown,
                RemoveTaskFromListCallback = RemoveTaskFromList
            });
        }

        private void SoftwareMonitorViewModelValidation(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            try
            {
                // The stored priorities and new programs are rebuilt from the current list, in
                // display order.
                SoftwareMonitorOrderAndDefaultData.SoftwarePrioritiesAndIsRecommended.Clear();
                NewSoftwareMonitorData.SoftwareData.Clear();
                foreach (var task in TaskList)
                {
                    // A new program is always saved; after a deletion every deletable one is, as
                    // the older files go (Setup complete)
                    if ((SwMonitorAppWasDeleted && task.CanDelete) || task.NewSwMonitorApp)
                    {
                        NewSoftwareMonitorData.SoftwareData.Add(task.Software);
                    }
                    SoftwareMonitorOrderAndDefaultData.SoftwarePrioritiesAndIsRecommended.Add(new SoftwarePriorityAndIsRecommended
                    {
                        SoftwareGuid = task.Software.Guid,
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
