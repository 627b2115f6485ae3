using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UI.ConfigurationWizard.Views.HealthCenter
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
            // Same name as the views in CustomApps and OrderingApps; the namespace alone keeps
            // these classes apart in code and markup.
            InitializeComponent();
        }

        #endregion
    }
}
