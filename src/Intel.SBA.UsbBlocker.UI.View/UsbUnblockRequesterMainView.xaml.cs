/*
 * Code-behind for the main page of the unblock requester; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// Interaction logic for UsbUnblockRequesterMainView.xaml
    /// </summary>
    public partial class UsbUnblockRequesterMainView : UserControl
    {
        public UsbUnblockRequesterMainView()
        {
            InitializeComponent();
        }
    }
}
