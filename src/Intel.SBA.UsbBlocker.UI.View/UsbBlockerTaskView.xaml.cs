/*
 * Code-behind for the internal USB blocker task view; it only loads its XAML content.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    internal partial class UsbBlockerTaskView 
    {
        public UsbBlockerTaskView()
        {
            InitializeComponent();
        }
    }
}
