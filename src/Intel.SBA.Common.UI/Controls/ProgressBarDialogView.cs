using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Intel.SBA.Common.UI.Controls
{
    /// <summary>
    /// A small modal window with a running progress bar: once shown it runs the work on the UI
    /// thread and closes itself when the work ends.
    /// </summary>
    public class ProgressBarDialogView : Window
    {
        private readonly Action<Window> _work;

        public ProgressBarDialogView(Action<Window> work)
        {
            _work = work;
            Width = 300;
            SizeToContent = SizeToContent.Height;
            WindowStyle = WindowStyle.ToolWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            Content = new ProgressBar { IsIndeterminate = true, Height = 20, Margin = new Thickness(20) };
            ContentRendered += (sender, e) => Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(Run));
        }

        private void Run()
        {
            try
            {
                _work(this);
            }
            finally
            {
                Close();
            }
        }
    }
}
