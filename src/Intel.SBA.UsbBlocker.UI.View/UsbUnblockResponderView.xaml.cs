/*
 * Code-behind for the unblock responder view; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;
using Intel.SBA.Utils;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// Interaction logic for UsbUnblockResponderView.xaml
    /// </summary>
    public partial class UsbUnblockResponderView : UserControl
    {
        public UsbUnblockResponderView()
        {
            InitializeComponent();
        }
    }
}
