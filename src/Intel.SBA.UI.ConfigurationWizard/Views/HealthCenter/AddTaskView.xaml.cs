using System.ComponentModel;
using System.Windows;


namespace Intel.SBA.UI.ConfigurationWizard.Views.HealthCenter
{
	/// <summary>
	///     Add Task View.
	/// </summary>
	[DesignTimeVisible(false)]
	internal partial class AddTaskView : Window
	{
		#region Constructors

		/// <summary>
		///     Creates an instance.
		/// </summary>
		public AddTaskView()
		{
			// Loads the window's XAML, including its content and bindings, before the window is
			// shown.
			InitializeComponent();
		}

		#endregion
	}
}
