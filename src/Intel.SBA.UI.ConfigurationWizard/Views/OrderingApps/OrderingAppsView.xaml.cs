/*
 * Code-behind with only a constructor; the paired XAML holds the layout, and the attribute hides
 * the control from the designer toolbox.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.OrderingApps
{
  /// <summary>
  /// Interaction logic for OrderingAppsView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class OrderingAppsView : UserControl
  {
    #region constructor
    #region public OrderingAppsView()
    /// <summary>
    /// OrderingAppsView constructor.
    /// </summary>
    public OrderingAppsView()
    {
      // Builds the element tree from the XAML; named elements can be used only after this call.
      InitializeComponent();
    }
    #endregion // public OrderingAppsView()
    #endregion // constructor
  }
}
