/*
 * A WPF task item control whose constructor only loads its XAML content, hidden from designer
 * toolboxes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.SoftwareMonitor
{
    [DesignTimeVisible(false)]
    internal partial class TaskItemView : UserControl
    {
        #region Constructors

        public TaskItemView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
