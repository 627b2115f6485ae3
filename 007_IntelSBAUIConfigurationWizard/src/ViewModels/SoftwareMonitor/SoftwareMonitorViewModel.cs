namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SoftwareMonitor
{
    /// <summary>
    /// The "Software monitor" page. Here: the callbacks its list rows (TaskItemViewModel) call.
    /// </summary>
    internal class SoftwareMonitorViewModel : FeatureViewModel
    {
        public delegate void ReArrangeOrderUpCallback(TaskItemViewModel task);
        public delegate void ReArrangeOrderDownCallback(TaskItemViewModel task);
        public delegate void RemoveTaskFromListCallback(TaskItemViewModel task);
    }
}
