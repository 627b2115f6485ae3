namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    using System.ComponentModel;

    /// <summary>
    /// Language for the locallization view
    /// </summary>
    public class Language : INotifyPropertyChanged
    {
        /// <summary>
        /// Culture code such as "en-US", matching a key of
        /// LocalizationViewModel.CodesToFullNameLanguages.
        /// </summary>
        public string ShortCodeName { get; set; }

        public string Name { get; set; }

        private bool _isDefault;

        private bool _isChecked;

        /// <summary>
        /// Indicate if the language is checked
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Indicate if the language is default
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                // Raises no PropertyChanged, and neither does IsNotDefault, so bindings see a
                // change only when they read the value again.
                _isDefault = value;
            }
        }

        /// <summary>
        /// Indicate if the language is not default
        /// </summary>
        public bool IsNotDefault
        {
            get
            {
                return !_isDefault;
            }
        }

        /// <summary>
        /// This event fires when a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify the screen that something has been changed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            // Copied to a local so that an unsubscribe after the null check can't leave a null
            // delegate to invoke.
            var handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }

            var e = new PropertyChangedEventArgs(propertyName);
            handler(this, e);
        }
    }
}
