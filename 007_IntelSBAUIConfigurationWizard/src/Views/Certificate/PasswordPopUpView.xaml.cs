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
    }
}
