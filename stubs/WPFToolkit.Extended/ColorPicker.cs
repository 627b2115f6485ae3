// Stand-in for WPFToolkit.Extended's ColorPicker (Microsoft.Windows.Controls), which no package
// source here serves. It offers only what the wizard's AccentColorView uses: a control whose
// drop-down can be closed (IsOpen).
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(ColorPicker), new PropertyMetadata(false));

        /// <summary>Whether the colour drop-down is open.</summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
    }
}
