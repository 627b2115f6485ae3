using System.ComponentModel;
using System.Windows;

namespace Intel.SBA.UI.ConfigurationWizard.Views.SoftwareMonitor
{
    /// <summary>
    /// The Add Program dialog (AddProgramViewModel): the software monitor page shows it as AddTaskView is shown.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class AddProgramView : Window
    {
        public AddProgramView()
        {
            InitializeComponent();
        }
    }
}
