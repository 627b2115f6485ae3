/*
 * A WPF software monitor control whose constructor only loads its XAML-defined content, hidden
 * from designer toolboxes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.SoftwareMonitor
{
    [DesignTimeVisible(false)]
    internal partial class SoftwareMonitorView : UserControl
    {
        #region Constructors

        public SoftwareMonitorView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
