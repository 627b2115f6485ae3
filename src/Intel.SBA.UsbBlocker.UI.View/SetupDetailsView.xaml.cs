/*
 * Code-behind for the setup details view; it only loads its XAML-defined content.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    partial class SetupDetailsView
    {
        public SetupDetailsView()
        {
            InitializeComponent();
        }
    }
}
