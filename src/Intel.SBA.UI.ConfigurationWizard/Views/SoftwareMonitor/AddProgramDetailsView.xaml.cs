/*
 * A WPF user control for adding program details that only loads its XAML content, hidden from
 * designer toolboxes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.SoftwareMonitor
{
    [DesignTimeVisible(false)]
    internal partial class AddProgramDetailsView : UserControl
    {
        #region Contructors

        public AddProgramDetailsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
