/*
 * Code-behind for a device list view whose column headers cannot be resized. Once a header loads,
 * its gripper shows an arrow cursor and mouse presses on it are swallowed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    partial class DevicesView
    {
        public DevicesView()
        {
            InitializeComponent();
        }

        private void GridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            var columnHeader = (GridViewColumnHeader) sender;
            // If the header template has no gripper part, the cast yields null and the header
            // keeps its default behaviour.
            var thumb = columnHeader.Template.FindName("PART_HeaderGripper", columnHeader) as Thumb;
            if (thumb != null)
            {
                thumb.Cursor = Cursors.Arrow;
                thumb.PreviewMouseDown += (thumbSender, mouseEventArgs) =>
                                              {
                                                  if (mouseEventArgs != null)
                                                      mouseEventArgs.Handled = true;
                                              };
            }
        }
    }
}
