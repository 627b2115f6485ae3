/*
 * User control whose content lives in its paired XAML, with DesignTimeVisible(false) keeping it
 * off the designer toolbox.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.ProductIcon
{
  /// <summary>
  /// Interaction logic for ProductIconView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class ProductIconView : UserControl
  {
    #region constructor
    #region public ProductIconView()
    /// <summary>
    /// ProductIconView constructor.
    /// </summary>
    public ProductIconView()
    {
      // Loads the markup into the control; without this call the control renders nothing.
      InitializeComponent();
    }
    #endregion // public ProductIconView()
    #endregion // constructor
  }
}
