/*
 * User control with no behavior in code; its content comes from the paired XAML, and the designer
 * toolbox does not list it.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.CustomApps
{
  /// <summary>
  /// Interaction logic for CustomAppsView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class CustomAppsView : UserControl
  {
    #region constructor
    #region public CustomAppsView()
    /// <summary>
    /// CustomAppsView constructor.
    /// </summary>
    public CustomAppsView()
    {
      // Builds the visual tree from the XAML; any code touching named elements must run after it.
      InitializeComponent();
    }
    #endregion // public CustomAppsView()
    #endregion // constructor
  }
}
