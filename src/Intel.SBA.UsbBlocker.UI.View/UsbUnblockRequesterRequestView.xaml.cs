/*
 * Code-behind for the request page of the unblock requester; its constructor only loads the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// Interaction logic for UsbUnblockRequesterRequestView.xaml
    /// </summary>
    public partial class UsbUnblockRequesterRequestView : UserControl
    {
        public UsbUnblockRequesterRequestView()
        {
            InitializeComponent();
        }
    }
}
