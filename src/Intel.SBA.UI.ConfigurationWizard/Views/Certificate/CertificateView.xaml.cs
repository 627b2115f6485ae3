/*
 * User control whose whole content is declared in its XAML, with DesignTimeVisible(false) keeping
 * it out of the designer toolbox.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Certificate
{
  /// <summary>
  /// Interaction logic for CertificateView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class CertificateView : UserControl
  {
    #region constructor
    #region public CertificateView()
    /// <summary>
    /// CertificateView constructor.
    /// </summary>
    public CertificateView()
    {
      // Parses the paired markup and wires up named elements; skipping it leaves the control
      // empty.
      InitializeComponent();
    }
    #endregion // public CertificateView()
    #endregion // constructor
  }
}
