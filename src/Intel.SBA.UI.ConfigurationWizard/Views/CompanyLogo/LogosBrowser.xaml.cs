using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.CompanyLogo
{
  /// <summary>
  /// Interaction logic for LogosBrowser.xaml
  /// </summary>
  public partial class LogosBrowser : UserControl
  {
    /// <summary>
    /// Public, unlike the other views here; it only loads its XAML.
    /// </summary>
    public LogosBrowser()
    {
      InitializeComponent();
    }
  }
}
