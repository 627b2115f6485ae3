/*
 * Code-behind holding only construction; the paired XAML defines everything shown, and
 * DesignTimeVisible(false) hides the control in the designer.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.HealthCenter
{
  /// <summary>
  /// Interaction logic for HealthCenterView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class HealthCenterView : UserControl
  {
    #region constructor
    #region public HealthCenterView()
    /// <summary>
    /// HealthCenterView constructor.
    /// </summary>
    public HealthCenterView()
    {
      // Loads the markup and connects named elements; without it the control shows nothing.
      InitializeComponent();
    }
    #endregion // public HealthCenterView()
    #endregion // constructor
  }
}
