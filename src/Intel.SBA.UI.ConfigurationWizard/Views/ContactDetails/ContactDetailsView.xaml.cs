/*
 * Code-behind holding only a constructor; the paired XAML supplies the content, and the attribute
 * hides the control from the designer toolbox.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace Intel.SBA.UI.ConfigurationWizard.Views.ContactDetails
{
  /// <summary>
  /// Interaction logic for ContactDetailsView.xaml
  /// </summary>
  [DesignTimeVisible(false)]
  internal partial class ContactDetailsView : UserControl
  {
    #region constructor
    #region public ContactDetailsView()
    /// <summary>
    /// ContactDetailsView constructor.
    /// </summary>
    public ContactDetailsView()
    {
      // Loads the XAML markup into this instance; no named element exists before this call
      // returns.
      InitializeComponent();
    }
    #endregion // public ContactDetailsView()
    #endregion // constructor
  }
}
