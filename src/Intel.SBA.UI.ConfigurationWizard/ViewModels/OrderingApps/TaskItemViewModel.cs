/*
 * One row in the app-ordering list: an application's name, Guid and zero-based Position. Its
 * move-up and move-down commands call back into the owning OrderingAppsViewModel through delegates
 * that the owner assigns.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.OrderingApps
{
    using System;
    using System.Windows.Input;
    using Intel.SBA.Common.UI;

    internal class TaskItemViewModel : ViewModelBase
    {
        private string _name;
        private int _position;

        public TaskItemViewModel()
            : base(false)
        {
        }

        public string Name 
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public Guid Guid { get; set; }

        /// <summary>
        /// Position doubles as the item's index in the owner's list. The owner's move methods index
        /// by it, so it must match the list order.
        /// </summary>
        public int Position 
        {
            get
            {
                return _position;
            }

            set
            {
                _position = value;
                NotifyPropertyChanged("Position");
            }
        }

        public OrderingAppsViewModel.ReArrangeOrderUpCallback ReArrangeOrderUpCallback { get; set; }

        public OrderingAppsViewModel.ReArrangeOrderDownCallback ReArrangeOrderDownCallback { get; set; }

        public ICommand MoveUpCommand
        {
            get 
            {
                // Each read builds a new command, and executing it does nothing when no callback
                // has been set.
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
                // Same pattern as MoveUpCommand, passing this item to the down callback.
                return new RelayCommand(param =>
                {
                    if (ReArrangeOrderDownCallback != null)
                    {
                        ReArrangeOrderDownCallback(this);
                    }
                });
            }
        }
    }
}
