/*
 * User control whose content is declared entirely in its paired XAML; DesignTimeVisible(false)
 * keeps it out of the designer toolbox.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.LicenseAgreement
{
  /// <summary>
  /// Interaction logic for LicenseAgreementView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class LicenseAgreementView : UserControl
  {
    #region constructor
    #region public LicenseAgreementView()
    /// <summary>
    /// LicenseAgreementView constructor.
    /// </summary>
    public LicenseAgreementView()
    {
      // Reads the XAML into this instance and builds its element tree; named elements are null
      // until this finishes.
      InitializeComponent();
    }
    #endregion // public LicenseAgreementView()
    #endregion // constructor
  }
}
