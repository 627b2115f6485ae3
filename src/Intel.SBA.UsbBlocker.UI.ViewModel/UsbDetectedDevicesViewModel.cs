using System.ComponentModel;

namespace Intel.SBA.UsbBlocker.UI.ViewModel
{
    /// <summary>
    /// A row of the detected-devices list; the device exceptions view moves it to the allowed list and
    /// toggles its check state.
    /// </summary>
    public class UsbDetectedDevicesViewModel : INotifyPropertyChanged
    {
        private bool _isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
    }
}
