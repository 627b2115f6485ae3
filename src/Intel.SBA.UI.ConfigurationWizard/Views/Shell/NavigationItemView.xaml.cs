/*
 * A WPF navigation item control whose constructor only loads its XAML content, hidden from
 * designer toolboxes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Shell
{
    [DesignTimeVisible(false)]
    internal partial class NavigationItemView : UserControl
    {
        #region Constructors

        public NavigationItemView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
