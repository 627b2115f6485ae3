using System.Windows;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.CompanyLogo
{
	/// <summary>
	///     The SBA logo browser.
	/// </summary>
	public partial class SbaLogoBrowser : UserControl
	{
		#region Constructors

		/// <summary>
		///     Creates an instance.
		/// </summary>
		public SbaLogoBrowser()
		{
			// InitializeComponent loads the paired XAML and wires its named elements; members that
			// touch those elements must run only after this call.
			InitializeComponent();
		}

		#endregion
	}
}
