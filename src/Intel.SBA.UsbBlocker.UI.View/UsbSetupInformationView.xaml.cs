using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// Interaction logic for UsbSetupInformationView.xaml
    /// </summary>
    public partial class UsbSetupInformationView
    {
        /// <summary>
        /// Markup-only setup information page.
        /// </summary>
        public UsbSetupInformationView()
        {
            InitializeComponent();
        }
    }
}
