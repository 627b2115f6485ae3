using System.Windows.Input;
using Intel.SBA.Common.UI;
using System.Security;
using System.Windows;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Certificate
{

    /// <summary>
    /// passord pop up details viewmodel
    /// </summary>
    class PasswordPopUpDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// password
        /// </summary>
        private SecureString _password;

        /// <summary>
        /// initializer
        /// </summary>
        public PasswordPopUpDetailsViewModel() : base(false)
        { }

        /// <summary>
        /// gets or sets password
        /// </summary>
        public SecureString Password
        {
            // Never returns null: a missing password is created empty on first read. The
            // certificate loader relies on this to check its length.
            get { return _password ?? (_password = new SecureString()); }
            set { _password = value; }
        }

        /// <summary>
        /// acceptance command
        /// </summary>
        public ICommand AcceptanceCommand
        {
            get
            {
                return new RelayCommand<Window>(param =>
                {
                    if (param != null)
                    {
                        // Setting DialogResult to true makes ShowDialog return true, which the
                        // caller treats as accepted. Closing in any other way returns false.
                        param.DialogResult = true;
                        param.Close();
                    }
                });
            }
        }
    }
}
