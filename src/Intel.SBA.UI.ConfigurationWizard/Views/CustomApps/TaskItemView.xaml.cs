using System.Windows;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.CustomApps
{
    /// <summary>
    ///     Represents a vew for a task.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class TaskItemView : UserControl
    {
        #region Constructors

        /// <summary>
        ///     Creates an instance.
        /// </summary>
        public TaskItemView()
        {
            // Builds the visual tree from the paired XAML; the class is hidden from the designer
            // toolbox, so it is only created from code or markup.
            InitializeComponent();
        }

        #endregion
    }
}
