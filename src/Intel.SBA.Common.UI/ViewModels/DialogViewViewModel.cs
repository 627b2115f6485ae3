/*
 * View model pairing a dialog's title with its content's view model. Each setter stores the value
 * and raises PropertyChanged with the property's name, even when the value is unchanged.
 */
namespace Intel.SBA.Common.UI.ViewModels
{
    /// <summary>A dialog's view model: its title and the view model of its content.</summary>
    public class DialogViewViewModel<TDetails> : ViewModelBase
    {
        private string _title;
        private TDetails _detailsViewModel;

        public DialogViewViewModel(bool throwOnInvalidPropertyName)
            : base(throwOnInvalidPropertyName)
        {
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // The string must match the property name exactly. With throwOnInvalidPropertyName
                // set, a mismatch throws.
                NotifyPropertyChanged("Title");
            }
        }

        public TDetails DetailsViewModel
        {
            get { return _detailsViewModel; }
            set
            {
                _detailsViewModel = value;
                NotifyPropertyChanged("DetailsViewModel");
            }
        }
    }
}
