/*
 * Code-behind for the unblock page of the requester. When its content control loads, keyboard
 * focus moves to PasswordControl so the user can type without clicking first.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// Interaction logic for UsbUnblockRequesterUnblockView.xaml
    /// </summary>
    public partial class UsbUnblockRequesterUnblockView : UserControl
    {
        public UsbUnblockRequesterUnblockView()
        {
            InitializeComponent();
        }

        void ContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.PasswordControl.Focus();
        }
    }
}
