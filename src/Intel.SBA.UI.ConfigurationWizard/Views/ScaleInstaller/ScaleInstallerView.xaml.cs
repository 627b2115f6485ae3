/*
 * Code-behind that only loads the page's XAML; DesignTimeVisible(false) keeps the control out of
 * the designer's toolbox.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.ScaleInstaller
{
    /// <summary>
    /// The scale installer page (ScaleInstallerViewModel).
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class ScaleInstallerView : UserControl
    {
        public ScaleInstallerView()
        {
            InitializeComponent();
        }
    }
}
