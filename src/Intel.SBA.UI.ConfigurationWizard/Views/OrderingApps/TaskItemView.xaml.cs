using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.OrderingApps
{
    /// <summary>
    ///     Represents a vew for a task.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class TaskItemView : UserControl
    {
        #region Constructors

        /// <summary>
        ///     Creates an instance.
        /// </summary>
        public TaskItemView()
        {
            // Builds the visual tree from the paired XAML; three classes named TaskItemView exist,
            // so markup must use the right namespace.
            InitializeComponent();
        }

        #endregion
    }
}
