/*
 * Code-behind with no logic beyond construction; the layout lives in the paired XAML, and the
 * control is hidden from the designer toolbox.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.BackupRestore
{
  /// <summary>
  /// Interaction logic for BackupRestoreView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class BackupRestoreView : UserControl
  {
    #region constructor
    #region public BackupRestoreView()
    /// <summary>
    /// BackupRestoreView constructor.
    /// </summary>
    public BackupRestoreView()
    {
      // Builds the element tree from the XAML; it must run before any named element is used.
      InitializeComponent();
    }
    #endregion // public BackupRestoreView()
    #endregion // constructor
  }
}
