/*
 * A list item bound in the wizard's apps view that holds one task's selection state, name,
 * optional description, image and Guid. The help command passes the item itself to a callback the
 * owner supplies. Because setting Name also overwrites HelpWindowName, a different help name must
 * be assigned after Name.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Intel.SBA.Common.UI;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Apps
{
    internal class TaskItemViewModel : ViewModelBase
    {
        public TaskItemViewModel() : base(false)
        {
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        private string _name;

        // Takes the value of _name whenever Name is set
        private string _helpWindowName;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                _helpWindowName = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string HelpWindowName
        {
            get
            {
                return _helpWindowName;
            }
            set
            {
                _helpWindowName = value;
                NotifyPropertyChanged("HelpWindowName");
            }
        }

        private string _nameDescription;

        public bool IsNameDescriptionVisible
        {
            // Has no backing field and is derived on each read, so it is true for any non-empty
            // description, including one made only of spaces.
            get { return !string.IsNullOrEmpty(NameDescription); }
        }

        public string NameDescription
        {
            get
            {
                return _nameDescription;
            }
            set
            {
                _nameDescription = value;
                NotifyPropertyChanged("NameDescription");
                // The visibility flag depends on NameDescription, so it has to be raised here too
                // or a bound visibility would keep its old state.
                NotifyPropertyChanged("IsNameDescriptionVisible");
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification, so bindings see them only if they
        /// are set before the view reads them.
        /// </summary>
        public string Description { get; set; }
        public BitmapImage ImageSource { get; set; }

        public System.Guid Guid { get; set; }

        public AppsViewModel.ShowHelpCallback ShowHelpCallback { get; set; }
        public ICommand HelpCommand
        {
            get
            {
                // A new command is built on every get; ShowHelpCallback is read only when the
                // command runs, so a callback assigned later is still used, and a null one makes
                // the command do nothing.
                return new RelayCommand(param =>
                {
                    if (ShowHelpCallback != null)
                    {
                        ShowHelpCallback(this);
                    }
                });
            }
        }
    }
}
