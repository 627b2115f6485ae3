/*
 * Represents one task row in a custom-apps list, holding a display name, a position and an
 * optional application model, and raising change notifications for name and position. Deletion is
 * delegated: the row passes itself to a callback set by its owner.
 */
using Intel.SBA.Common.Contracts;
using Intel.SBA.Common.UI;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.CustomApps
{
    internal class TaskItemViewModel : ViewModelBase
    {
        private string _name;
        private int _position;
        private ApplicationModelBase _application;

        public TaskItemViewModel()
            : base (false)
        {
        }

        public CustomAppsViewModel.RemoveTaskFromListCallback RemoveTaskFromListCallback { get; set; }

        public ApplicationModelBase Application
        {
            get
            {
                return _application;
            }
            set
            {
                _application = value;
                // Assigning null keeps the previous Name; a non-null application overwrites Name
                // with its ApplicationName, which also raises the Name notification.
                if (_application != null)
                {
                    Name = _application.ApplicationName;
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                NotifyPropertyChanged("Position");
            }
        }

        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                // A new command is built on every read; executing it does nothing when no removal
                // callback has been assigned.
                return new RelayCommand(param =>
                {
                    if (RemoveTaskFromListCallback != null)
                    {
                        RemoveTaskFromListCallback(this);
                    }
                });
            }
        }

        public bool IsNew { get; set; }
    }
}
