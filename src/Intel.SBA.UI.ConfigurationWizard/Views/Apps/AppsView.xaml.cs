/*
 * Code-behind for a user control whose handler clears the selection in both lists, List and List2,
 * on each selection change.
 */
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Apps
{
    /// <summary>
    /// Interaction logic for AppsView.xaml
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class AppsView : UserControl
    {
        public AppsView()
        {
            InitializeComponent();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting -1 leaves both lists with no selected item after the change.
            List.SelectedIndex = -1;
            List2.SelectedIndex = -1;
        }
    }
}
