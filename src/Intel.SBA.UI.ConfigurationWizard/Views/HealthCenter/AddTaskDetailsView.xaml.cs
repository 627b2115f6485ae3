using System.ComponentModel;
using System.Windows.Controls;


namespace Intel.SBA.UI.ConfigurationWizard.Views.HealthCenter
{
	/// <summary>
	///     Add Task Details View.
	/// </summary>
	[DesignTimeVisible(false)]
	internal partial class AddTaskDetailsView : UserControl
	{
		#region Constructors

		/// <summary>
		///     Creates an instance.
		/// </summary>
		public AddTaskDetailsView()
		{
			// Loads the paired XAML; named elements are null until this call returns, so nothing
			// may read them before it.
			InitializeComponent();
		}

		#endregion
	}
}
