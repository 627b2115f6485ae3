namespace Intel.SBA.Common.UI.ViewModels
{
    /// <summary>The view model of ProgressBarDialogView, which shows only that work goes on.</summary>
    public class ProgressBarDialogViewModel : ViewModelBase
    {
        public ProgressBarDialogViewModel()
            : base(false)
        {
        }
    }
}
