/*
 * Code-behind for the USB device help view; it only loads its XAML-defined content.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    public partial class UsbDeviceHelpView
    {
        public UsbDeviceHelpView()
        {
            InitializeComponent();
        }
    }
}
