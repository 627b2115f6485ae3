/*
 * Code-behind for an unblock window anchored to the bottom-right of the work area. Each window is
 * shifted up and left by 30 per window number, so several windows cascade. The window re-anchors
 * on every size change, is dragged by its body, and closes only when InternalClose is on the call
 * stack.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Intel.SBA.UsbBlocker.UI;
using System.Windows;
using System.Windows.Input;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// Interaction logic for UsbUnblockView.xaml
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class UsbUnblockView
    {
        /// <summary>
        /// The cascade index; each step adds 30 to both offsets.
        /// </summary>
        int WindowNum;
        public UsbUnblockView(int windowNum = 0)
        {
            InitializeComponent();
            WindowNum = windowNum;
            Loaded += (o, e) =>
            {
                // For example, with windowNum 2 the window sits 60 units above and to the left of
                // the corner position it would have at index 0.
                Top = SystemParameters.WorkArea.Bottom - (Height + WindowNum * 30);
                Left = SystemParameters.WorkArea.Right - (Width + WindowNum * 30);
                WindowState = WindowState.Normal;
                Focus();
            };
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // After a resize, position comes from DetailsView's size rather than the window's,
            // with 47 added to the height, plus the same cascade offset.
            Top = SystemParameters.WorkArea.Bottom - (DetailsView.Height + 47 + WindowNum * 30);
            Left = SystemParameters.WorkArea.Right - (DetailsView.Width + WindowNum * 30);
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (e != null)
                e.Cancel = true;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            var frames = new StackTrace().GetFrames();
            // With InternalClose on the stack, null arguments bypass Window_Closing's cancel;
            // otherwise the close is cancelled.
            if (frames != null && !frames.Any(x => x.GetMethod().Name == "InternalClose"))
                base.OnClosing(e);
            else
                base.OnClosing(null);
        }

        void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }

}
