// Stand-in for WPFToolkit.Extended's ColorPicker (Microsoft.Windows.Controls), which no package
// source here serves. It offers only what the wizard's AccentColorView uses: the chosen colour
// (SelectedColor, bound two-way) and a drop-down that can be closed (IsOpen). The drop-down holds
// one slider per channel (red, green, blue); the button shows the chosen colour.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Microsoft.Windows.Controls
{
    public class ColorPicker : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(ColorPicker), new PropertyMetadata(false));

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((ColorPicker)d).ShowColor()));

        private readonly Slider[] _channels = new Slider[3];
        private readonly Border _swatch = new Border { Width = 48, Height = 20 };
        private bool _showing;

        public ColorPicker()
        {
            var sliders = new StackPanel { Background = SystemColors.WindowBrush };
            for (int i = 0; i < _channels.Length; i++)
            {
                _channels[i] = new Slider { Minimum = 0, Maximum = 255, Width = 256, IsSnapToTickEnabled = true, TickFrequency = 1 };
                // There are only three sliders, and FromRgb sets alpha to 255, so moving one drops
                // any alpha in SelectedColor. The toolkit's picker instead also offers colour
                // palettes.
                _channels[i].ValueChanged += (sender, e) =>
                {
                    if (!_showing)
                        SelectedColor = Color.FromRgb((byte)_channels[0].Value, (byte)_channels[1].Value, (byte)_channels[2].Value);
                };
                sliders.Children.Add(_channels[i]);
            }
            var toggle = new ToggleButton { Content = _swatch, HorizontalAlignment = HorizontalAlignment.Left };
            var popup = new Popup { Child = sliders, PlacementTarget = toggle, StaysOpen = false };
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsOpen") { Source = this, Mode = BindingMode.TwoWay });
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsOpen") { Source = this, Mode = BindingMode.TwoWay });
            Content = new StackPanel { Children = { toggle, popup } };
            ShowColor();
        }

        /// <summary>Whether the colour drop-down is open.</summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>The chosen colour.</summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private void ShowColor()
        {
            Color color = SelectedColor;
            _showing = true;
            _channels[0].Value = color.R;
            _channels[1].Value = color.G;
            _channels[2].Value = color.B;
            _showing = false;
            _swatch.Background = new SolidColorBrush(color);
        }
    }
}
