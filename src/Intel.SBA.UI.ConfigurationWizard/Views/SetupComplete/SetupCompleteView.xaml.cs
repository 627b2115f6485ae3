/*
 * A WPF user control whose constructor only loads its XAML-defined content, hidden from designer
 * toolboxes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.SetupComplete
{
    [DesignTimeVisible(false)]
    internal partial class SetupCompleteView : UserControl
    {
        public SetupCompleteView()
        {
            InitializeComponent();
        }
    }
}
