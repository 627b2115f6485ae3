using System.Windows;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Certificate
{
    /// <summary>
    /// Interaction logic for PasswordPopUpView.xaml
    /// </summary>
    internal partial class PasswordPopUpView : Window
    {
        public PasswordPopUpView()
        {
            // A separate Window for password entry; any logic lives in the XAML.
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // SecurePassword cannot be bound: the typed password goes to the details view model,
            // which the certificate page reads once the dialog is accepted.
            var passwordBox = (PasswordBox)sender;
            ((ViewModels.Certificate.PasswordPopUpDetailsViewModel)passwordBox.DataContext).Password = passwordBox.SecurePassword;
        }
    }
}
