/*
 * Code-behind for a window that opens in the bottom-right corner of the work area and can be
 * dragged by its body. The Closing handler cancels every close, and OnClosing lets a close through
 * only when a method named InternalClose is on the call stack.
 */
using System.Diagnostics;
using Microsoft.Win32;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// Interaction logic for UsbLocalUnblockWindow.xaml
    /// </summary>
    public partial class UsbLocalUnblockWindow : Window
    {
        public UsbLocalUnblockWindow()
        {
            InitializeComponent();
            Loaded += (o, e) =>
                          {
                              // The window is placed once it has loaded, so its Height and Width
                              // are known. Its bottom-right corner then meets the work area's
                              // bottom-right corner.
                              Top = SystemParameters.WorkArea.Bottom - Height;
                              Left = SystemParameters.WorkArea.Right - Width;
                              WindowState = WindowState.Normal;
                              Focus();
                          };
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels any close whose event arguments are not null.
            if (e != null)
                e.Cancel = true;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            var frames = new StackTrace().GetFrames();
            // When InternalClose is on the stack, the Closing event is raised with null arguments,
            // so Window_Closing cannot cancel it and the window closes. Otherwise the real
            // arguments pass through and the close is cancelled.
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
