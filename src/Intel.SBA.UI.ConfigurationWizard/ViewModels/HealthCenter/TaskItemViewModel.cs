/*
 * One row of the health-center task list, holding a bindable name, position, recommended and
 * deletable flags, and the underlying configuration item. Its move and delete commands do no work
 * themselves: they call delegates set by the owning list, and do nothing while a delegate is
 * unset.
 */
using System;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.PCHealthCenter.Common;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.HealthCenter
{
    internal class TaskItemViewModel : ViewModelBase
    {
        private Boolean _canDelete;
        private Boolean _isSelected;
        private String _name;
        private Int32 _position;
        public TaskItemViewModel()
            : base(false)
        {

        }

        public Boolean IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged(() => IsSelected);
            }
        }

        public Boolean CanDelete
        {
            get
            {
                return _canDelete;
            }
            set
            {
                _canDelete = value;
                NotifyPropertyChanged(() => CanDelete);
            }
        }       

        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// The configuration item behind this row; its Guid identifies the row for duplicate checks
        /// and removal.
        /// </summary>
        public HealthCenterConfigurationItem HealthCenterItem { get; set; }

        /// <summary>
        /// Zero-based place in the owning list; the list keeps it equal to the row's index and
        /// saves it as priority plus one.
        /// </summary>
        public Int32 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                NotifyPropertyChanged(() => Position);
            }
        }

        /// <summary>
        /// Set to the owning HealthCenterViewModel's methods when the row is created.
        /// </summary>
        public HealthCenterViewModel.ReArrangeOrderUpCallback ReArrangeOrderUpCallback { get; set; }
        public HealthCenterViewModel.ReArrangeOrderDownCallback ReArrangeOrderDownCallback { get; set; }
        public HealthCenterViewModel.RemoveTaskFromListCallback RemoveTaskFromListCallback { get; set; }

        public ICommand MoveUpCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    if (ReArrangeOrderUpCallback != null)
                    {
                        ReArrangeOrderUpCallback(this);
                    }
                });
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    if (ReArrangeOrderDownCallback != null)
                    {
                        ReArrangeOrderDownCallback(this);
                    }
                });
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    if (RemoveTaskFromListCallback != null)
                    {
                        RemoveTaskFromListCallback(this);
                    }
                });
            }
        }

        /// <summary>
        /// True only for rows added through the add-task dialog; such rows are always saved as new
        /// task data, and removing one does not count as removing an older task.
        /// </summary>
        public Boolean IsNew { get; set; }
    }
}
