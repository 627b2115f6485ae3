using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

namespace Intel.SBA.UI.ConfigurationWizard.Views.AccentColor
{
  /// <summary>
  /// Interaction logic for AccentColorView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class AccentColorView : UserControl
  {
    #region constructor
    #region public AccentColorView()
    /// <summary>
    /// AccentColorView constructor.
    /// </summary>
    public AccentColorView()
    {
      // InitializeComponent loads the XAML and creates colorPicker; the double-click handler is
      // wired there, so it must run before the field is used.
      InitializeComponent();
    }
    #endregion // public AccentColorView()
    #endregion // constructor

    #region private methods
    #region private void colorPicker_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    /// <summary>
    /// double click picks "set color" behavior. Don't want it! 
    /// color wheel is showing by default, no need for this.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void colorPicker_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Closing the popup on a double click keeps the picker from switching into its "set color"
      // behaviour; the colour wheel already shows by default.
      colorPicker.IsOpen = false;
    }
    #endregion // private void colorPicker_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    #endregion // private methods
  }
}
