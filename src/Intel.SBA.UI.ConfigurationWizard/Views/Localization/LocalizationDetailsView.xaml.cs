/*
 * Code-behind for the localization details control; it only loads its XAML and is hidden from the
 * designer toolbox.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Localization
{
    [DesignTimeVisible(false)]
    internal partial class LocalizationDetailsView : UserControl
    {
        public LocalizationDetailsView()
        {
            InitializeComponent();
        }
    }
}
