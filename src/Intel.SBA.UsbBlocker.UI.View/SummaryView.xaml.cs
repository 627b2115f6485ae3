/*
 * Code-behind for the summary view; its constructor only loads the XAML-defined content.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Intel.SBA.Utils;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    partial class SummaryView
    {
        public SummaryView()
        {
            InitializeComponent();
        }
    }
}
