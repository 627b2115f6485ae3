/*
 * Code-behind for the AppUp view. Its constructor only loads the paired markup through
 * InitializeComponent.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.AppUp
{
    [DesignTimeVisible(false)]
    internal partial class AppUpView
    {
        public AppUpView()
        {
            InitializeComponent();
        }
    }
}
