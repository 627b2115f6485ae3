/*
 * Code-behind for a resource dictionary tagged with ApplicationResources. Its constructor only
 * loads the dictionary's markup.
 */
using System.Windows;

namespace Intel.SBA.UI.ConfigurationWizard.Views.AppUp
{
    
    [Common.UI.Contracts.ApplicationResources]
    internal partial class ApplicationDictionary
    {
        public ApplicationDictionary()
        {
            InitializeComponent();
        }
    }
}
