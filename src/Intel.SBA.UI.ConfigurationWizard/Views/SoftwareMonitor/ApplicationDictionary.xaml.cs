/*
 * A resource dictionary marked with the ApplicationResources attribute, whose constructor loads
 * its XAML-defined resources.
 */
using Intel.SBA.Common.UI.Contracts;
using System.Windows;

namespace Intel.SBA.UI.ConfigurationWizard.Views.SoftwareMonitor
{
    [ApplicationResources]
    internal partial class ApplicationDictionary : ResourceDictionary
    {
        public ApplicationDictionary()
        {
            InitializeComponent();
        }
    }
}
