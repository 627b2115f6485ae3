/*
 * Code-behind for a task list item control that DesignTimeVisible(false) keeps out of the designer
 * toolbox; the constructor only loads its XAML.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Certificate
{
	/// <summary>
	/// Interaction logic for TaskItemView.xaml
	/// </summary>
	[DesignTimeVisible(false)]
	internal partial class TaskItemView : UserControl
	{
		public TaskItemView()
		{
			InitializeComponent();
		}
	}
}
