/*
 * Holds the name and executable entered for a program to add to the software monitor, and whether
 * it is a process or a service. ExecutableName strips a trailing .exe or .EXE when read.
 * AcceptCommand validates both fields, derives RealExecutableName without any .exe ending, and
 * closes the passed window with a true DialogResult only when every check passes.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.Common.UI.Properties;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SoftwareMonitor
{
    #region AddProgramDetails

    internal class AddProgramDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Case-sensitive: matches only a final ".exe" or ".EXE", so mixed case such as ".Exe" is
        /// left for the case-insensitive check in AcceptCommand.
        /// </summary>
        private static readonly Regex _exeMatchRegularExpression = new Regex(@"\.(exe|EXE)$");

        private string _applicationName;
        private string _executableName;
        /// <summary>
        /// Static, so the last choice carries over to every new instance; false means process,
        /// which is the starting value.
        /// </summary>
        private static bool _typeService = false;

        public AddProgramDetailsViewModel() : base(false)
        {
        }

        public string ApplicationName
        {
            get { return _applicationName; }
            set
            {
                _applicationName = value;
                NotifyPropertyChanged("ApplicationName");
            }
        }

        /// <summary>
        /// Example: "notepad.exe" reads back as "notepad", and "a.exe.exe" reads as "a.exe" because
        /// only one ending is removed. Null, empty or whitespace values read as an empty string.
        /// </summary>
        public string ExecutableName
        {
            get
            {
                if (!StringUtils.IsTrimmedStringNullOrEmpty(_executableName))
                {
                    return _exeMatchRegularExpression.Replace(_executableName, string.Empty);
                }

                return string.Empty;
            }
            set
            {
                _executableName = value;
                NotifyPropertyChanged("ExecutableName");
            }
        }

        /// <summary>
        /// IsProcess and IsService are opposite views of _typeService; each setter raises change
        /// notifications for both, so bound controls stay in step.
        /// </summary>
        public bool IsProcess
        {
            get { return !_typeService; }
            set 
            { 
                _typeService = !value;
                NotifyPropertyChanged("IsService");
                NotifyPropertyChanged("IsProcess");
            }
        }


        public bool IsService
        {
            get { return _typeService; }
            set 
            { 
                _typeService = value;
                NotifyPropertyChanged("IsProcess");
                NotifyPropertyChanged("IsService");
            }
        }

        public ObservableCollection<TaskItemViewModel> Tasks { get; set; }

        public ICommand OpenHelpCommand
        {
            get
            {
                // Each get builds a new command object.
                return new RelayCommand(delegate
                    {
                        MessageBoxView.WizardInform(Resources_Wizard.AddProgramDetailsViewModel_OpenHelpCommand_);
                    });
            }
        }

        public ICommand AcceptCommand
        {
            get
            {
                return new RelayCommand<Window>(delegate(Window param)
                    {
                        // A null window does nothing. The checks stop at the first problem, so
                        // each attempt shows at most one warning.
                        if (param != null)
                        {
                            bool isValidProgram = true;
                            if (StringUtils.IsTrimmedStringNullOrEmpty(ApplicationName))
                            {
                                MessageBoxView.WizardWarn(Resources_Wizard.MissingSoftwareMonitorApplicationName);
                                isValidProgram = false;
                            }
                            if (isValidProgram && StringUtils.IsTrimmedStringNullOrEmpty(ExecutableName))
                            {
                                MessageBoxView.WizardWarn(Resources_Wizard.MissingSoftwareMonitorExecutableName);
                                isValidProgram = false;
                            }
                            
                            //If we didnt notice any missing value, continue closing save the new executable name
                            if (isValidProgram)
                            {
                                // Example: "Tool.Exe" passes the getter unchanged and loses ".Exe"
                                // here, giving "Tool"; "a.exe.exe" reads as "a.exe" and becomes
                                // "a".
                                RealExecutableName = ExecutableName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                                                         ? ExecutableName.Substring(0,
                                                                                    ExecutableName.Length -
                                                                                    ".exe".Length)
                                                         : ExecutableName;

                                //maybe the file name is ".exe", thus ExecutableName = "" and then RealExecutableName = "". In this case don't close the Dialog
                                if (StringUtils.IsTrimmedStringNullOrEmpty(RealExecutableName))
                                {
                                    MessageBoxView.WizardWarn(Resources_Wizard.MissingSoftwareMonitorExecutableName);
                                    isValidProgram = false;
                                }
                            }
                            
                            if (isValidProgram)
                            {
                                param.DialogResult = true;
                                param.Close();
                            }                           
                        }
                    });
            }
        }

        /// <summary>
        /// Set only by AcceptCommand after validation; it holds the executable name with any .exe
        /// ending removed.
        /// </summary>
        public string RealExecutableName { get; set; }
    }

    #endregion
}
