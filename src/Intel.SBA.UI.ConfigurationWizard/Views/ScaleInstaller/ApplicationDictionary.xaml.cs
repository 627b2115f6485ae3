using System.Windows;
using Intel.SBA.Common.UI.Contracts;

namespace Intel.SBA.UI.ConfigurationWizard.Views.ScaleInstaller
{
    /// <summary>
    /// The scale installer page's DataTemplate, merged into the application's resources.
    /// </summary>
    [ApplicationResources]
    internal partial class ApplicationDictionary : ResourceDictionary
    {
        public ApplicationDictionary()
        {
            InitializeComponent();
        }
    }
}
