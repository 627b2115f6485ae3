/*
 * User control whose content comes wholly from its paired XAML; DesignTimeVisible(false) keeps it
 * off the designer toolbox.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.BackgroundColor
{
  /// <summary>
  /// Interaction logic for BackgroundColorView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class BackgroundColorView : UserControl
  {
    #region constructor
    #region public BackgroundColorView()
    /// <summary>
    /// BackgroundColorView constructor.
    /// </summary>
    public BackgroundColorView()
    {
      // Loads that XAML into the control; named elements stay unset until this call runs.
      InitializeComponent();
    }
    #endregion // public BackgroundColorView()
    #endregion // constructor
  }
}
