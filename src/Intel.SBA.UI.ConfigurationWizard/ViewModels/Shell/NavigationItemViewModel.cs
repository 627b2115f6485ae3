using Intel.SBA.Common.UI;
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell
{
    /// <summary>
    /// Represents a page in the shell navigation-system that consists of a name and an indication whether the page is currently selected or not.
    /// </summary>
    internal class NavigationItemViewModel : ConfigurationWizardViewModelBase
    {
        /// <summary>
        /// Shell Name
        /// </summary>
        private string _name;

        /// <summary>
        /// Item is Selected
        /// </summary>
        private bool _itemSelected;

        /// <summary>
        /// Item is Completed
        /// </summary>
        private bool _itemCompleted;

        private bool _needCertificate;

        private FeatureViewModel _viewModel;

        /// <summary>
        /// Gets or sets the name of the current page.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Each setter stores the value and then notifies, so bound views read the new
                // value.
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets a boolean that specifies whether or not the current page is selected.
        /// </summary>
        public bool ItemSelected
        {
            get { return _itemSelected; }
            set
            {
                _itemSelected = value;
                NotifyPropertyChanged("ItemSelected");
            }
        }

        /// <summary>
        /// Gets or sets a boolean that specifies whether or not the current page is completed.
        /// the purpose: to update UI and show the user page's completed.
        /// </summary>
        public bool ItemCompleted
        {
            get { return _itemCompleted; }
            set
            {
                _itemCompleted = value;
                NotifyPropertyChanged("ItemCompleted");
            }
        }

        /// <summary>
        /// Copied from the feature's NeedCertificate when the shell builds the item. It raises its
        /// own change notification like the other item properties.
        /// </summary>
        public bool NeedCertificate
        {
            get { return _needCertificate; }
            set
            {
                _needCertificate = value;
                NotifyPropertyChanged("NeedCertificate");
            }
        }

        public FeatureViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                if (value != null)
                {
                    // Each FeatureComplete raised by the assigned feature copies its Value into
                    // ItemCompleted, which raises the change notification for the navigation list.
                    // A null feature attaches no handler and only raises the ViewModel
                    // notification.
                    value.FeatureComplete += (o, args) => ItemCompleted = args.Value;
                }
                NotifyPropertyChanged("ViewModel");
            }
        }
    }
}
