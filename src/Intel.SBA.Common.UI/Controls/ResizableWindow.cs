using System;
using System.Windows;
using System.Windows.Media;

namespace Intel.SBA.Common.UI.Controls
{
    /// <summary>
    /// A window whose client area keeps the width-to-height ratio ClientAspect when it is resized, and whose
    /// content is laid out at NativeWidth and scaled to the client area.
    /// </summary>
    public abstract class ResizableWindow : Window
    {
        private readonly ScaleTransform _scale = new ScaleTransform();

        protected abstract double ClientAspect { get; }

        protected abstract double NativeWidth { get; }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // While the window sizes itself to its content there is nothing to keep; a resize by the user
            // turns SizeToContent off.
            if (SizeToContent != SizeToContent.Manual)
                return;
            // The window's one visual child fills the client area; the rest of the window size is the frame.
            var client = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as FrameworkElement : null;
            if (client == null || client.ActualWidth <= 0 || client.ActualHeight <= 0)
                return;
            var width = client.ActualWidth;
            var height = client.ActualHeight;
            if (WindowState == WindowState.Normal && Math.Abs(width - height * ClientAspect) > 1)
            {
                // The side the user dragged leads; the other follows.
                if (sizeInfo.WidthChanged)
                    Height = ActualHeight - height + width / ClientAspect;
                else
                    Width = ActualWidth - width + height * ClientAspect;
            }
            var content = Content as FrameworkElement;
            if (content != null)
            {
                _scale.ScaleX = _scale.ScaleY = Math.Min(width, height * ClientAspect) / NativeWidth;
                content.LayoutTransform = _scale;
            }
        }
    }
}
