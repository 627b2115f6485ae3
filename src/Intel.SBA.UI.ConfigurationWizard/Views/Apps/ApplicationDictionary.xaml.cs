/*
 * Code-behind for an ApplicationResources-tagged dictionary; the constructor just loads the XAML.
 */
using System.Windows;
using Intel.SBA.Common.UI.Contracts;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Apps
{
  [ApplicationResources]
  internal partial class ApplicationDictionary
  {
    public ApplicationDictionary()
    {
      InitializeComponent();
    }
  }
}
