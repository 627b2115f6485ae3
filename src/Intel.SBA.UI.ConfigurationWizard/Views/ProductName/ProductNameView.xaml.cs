/*
 * Code-behind with no logic beyond construction; the paired XAML defines the content, and the
 * designer toolbox does not list the control.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.ProductName
{
  /// <summary>
  /// Interaction logic for ProductNameView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class ProductNameView : UserControl
  {
    #region constructor
    #region public ProductNameView()
    /// <summary>
    /// ProductNameView constructor.
    /// </summary>
    public ProductNameView()
    {
      // Parses the XAML and wires up named elements; it must run before any of them is touched.
      InitializeComponent();
    }
    #endregion // public ProductNameView()
    #endregion // constructor
  }
}
