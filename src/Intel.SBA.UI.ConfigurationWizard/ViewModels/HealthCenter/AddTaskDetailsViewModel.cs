/*
 * Backs the add-task dialog's form: it holds the task name, program path, arguments, help text and
 * a daily/weekly choice, lets the user browse for the program, and checks the input on accept.
 * AcceptCommand receives the dialog window as its parameter. It closes that window with a true
 * DialogResult only when the name and path are non-blank and the trimmed name matches no task in
 * Tasks. The caller must assign Tasks before accepting, and reads the entered values back from
 * this object once the dialog returns.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;
using UserControl = System.Windows.Controls.UserControl;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.HealthCenter
{
    internal class AddTaskDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so the chosen interval is shared by every instance and carries over into the
        /// next Add Task dialog.
        /// </summary>
        private static bool _runIntervalIsWeekly;
        private string _taskName;
        private string _executionCommandPath;
        private string _executionCommandArguments;
        private string _help;

        /// <summary>
        /// Maximum task-name length, looked up once in the constructor from ValidationUtils for the
        /// task-name field type.
        /// </summary>
        public int FieldHealthCenterNameMaxLength { get; set; }

        private String MissingTaskName =
            Resources_Wizard.AddTaskDetailsViewModel_MissingTaskName_Please_define_the_name_in_PC_Health_Cente;

        private String MissingExecutionCommandPath =
            Resources_Wizard.AddTaskDetailsViewModel_MissingExecutionCommandPath_Please_define_the_program_or_script_for_this_task;

        /// <summary>
        /// Shown by AcceptCommand when a task of Tasks already has the name.
        /// </summary>
        private String DuplicateTaskName =
            Resources_Wizard.AddTaskDetailsViewModel_DuplicateTaskName_A_task_with_this_name_is_already_defined_in_PC_Health_Center__Please_define_a_different_name_;

        public AddTaskDetailsViewModel()
            : base(false)
        {
            FieldHealthCenterNameMaxLength = ValidationUtils.GetMaxLengthOfField(FieldType.HealthCenterTaskName);
        }

        public String TaskName
        {
            get
            {
                return _taskName;
            }
            set
            {
                _taskName = value;
                NotifyPropertyChanged(() => TaskName);
            }
        }


        /// <summary>
        /// IsDaily and IsWeekly are two views of one static flag, so setting either to false
        /// selects the other; each setter raises notifications for both so paired controls stay in
        /// step.
        /// </summary>
        public Boolean IsDaily
        {
            get
            {
                return !_runIntervalIsWeekly;
            }
            set
            {
                _runIntervalIsWeekly = !value;
                NotifyPropertyChanged(() => IsWeekly);
                NotifyPropertyChanged(() => IsDaily);
            }
        }

        public Boolean IsWeekly
        {
            get
            {
                return _runIntervalIsWeekly;
            }
            set
            {
                _runIntervalIsWeekly = value;
                NotifyPropertyChanged(() => IsDaily);
                NotifyPropertyChanged(() => IsWeekly);
            }
        }

        public String ExecutionCommandPath
        {
            get
            {
                return _executionCommandPath;
            }
            set
            {
                _executionCommandPath = value;
                NotifyPropertyChanged(() => ExecutionCommandPath);
            }
        }

        public String ExecutionCommandArguments
        {
            get
            {
                return _executionCommandArguments;
            }
            set
            {
                _executionCommandArguments = value;
                NotifyPropertyChanged(() => ExecutionCommandArguments);
            }
        }

        public String Help
        {
            get
            {
                return _help;
            }
            set
            {
                _help = value;
                NotifyPropertyChanged(() => Help);
            }
        }

        /// <summary>
        /// Each get builds a new command that opens a browse dialog for an executable and copies
        /// the chosen path into ExecutionCommandPath only if the dialog reports success; errors are
        /// shown to the user and logged rather than thrown.
        /// </summary>
        public ICommand BrowseProgramOrScript
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        String programOrScriptPath;
                        Boolean dialogResult = WindowsUtils.ShowBrowseForExecutableDialog(out programOrScriptPath, "");
                        if (dialogResult)
                        {
                            ExecutionCommandPath = programOrScriptPath;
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
        /// Tasks already on the page, used only for the duplicate-name check; it must be set before
        /// AcceptCommand runs, because Any on a null list throws and the command does not catch it.
        /// </summary>
        public ObservableCollection<TaskItemViewModel> Tasks { get; set; }

        public ICommand AcceptCommand
        {
            get
            {
                // The parameter is the dialog window; a null window makes the command do nothing.
                return new RelayCommand<Window>(param =>
                {
                    if (null != param)
                    {
                        // Checks run in order and each is skipped once one fails, so a click shows
                        // at most one warning: a blank name with a blank path reports only the
                        // missing name.
                        Boolean isValid = true;
                        // Names made only of whitespace count as missing.
                        if (StringUtils.IsTrimmedStringNullOrEmpty(TaskName))
                        {
                            MessageBoxView.WizardWarn(MissingTaskName);
                            isValid = false;
                        }
                        if (isValid && StringUtils.IsTrimmedStringNullOrEmpty(ExecutionCommandPath))
                        {
                            MessageBoxView.WizardWarn(MissingExecutionCommandPath);
                            isValid = false;
                        }
                        // The caller stores the name trimmed, so it is compared trimmed.
                        if (isValid && Tasks.Any(task => task.Name == TaskName.Trim()))
                        {
                            // The match above is ordinal and case-sensitive: with a task named
                            // Backup present, " Backup " is rejected but "backup" is accepted.
                            MessageBoxView.WizardWarn(DuplicateTaskName);
                            isValid = false;
                        }
                        // Only a fully valid form sets DialogResult, which is what the caller
                        // checks before adding the task.
                        if (isValid)
                        {
                            param.DialogResult = true; //Closing the dialog                        
                            param.Close();
                        }
                    }
                });
            }
        }
    }
}
