/*
 * Code-behind for a view with two device lists, detected and allowed, whose items are
 * UsbDetectedDevicesViewModel objects. A drag entering the detected list records that list as the
 * source, and a drop on the allowed list moves the dragged item from the source list's ItemsSource
 * to the allowed list's. Releasing the mouse over the detected list flips the checked state of its
 * selected item. Column headers get a gripper that the user cannot drag.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Intel.SBA.Common.UI;
using Intel.SBA.UsbBlocker.UI.ViewModel;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    partial class DeviceExceptionsView
    {
        /// <summary>
        /// Set only by OnListViewDragEnter. While it is null, OnListViewDrop moves nothing.
        /// </summary>
        private ListView _sourceView;
        private readonly ListViewDragDropManager<UsbDetectedDevicesViewModel> _dragMgr;

        public DeviceExceptionsView()
        {
            InitializeComponent();
            _dragMgr = new ListViewDragDropManager<UsbDetectedDevicesViewModel>(this.ListViewDetectedDevices);
            this.ListViewDetectedDevices.DragEnter += OnListViewDragEnter;
            this.ListViewAllowedDevices.Drop += OnListViewDrop;
            this.ListViewDetectedDevices.MouseUp += OnListView_MouseUp;
        }

        private void GridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            var columnHeader = (GridViewColumnHeader)sender;
            // PART_HeaderGripper is the header template's resize thumb. Giving it an arrow cursor
            // and swallowing its mouse-down stops the column from being resized. If the template
            // has no such part, the header is left unchanged.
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

        void OnListViewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
            this._sourceView = (ListView) sender;
        }
        void OnListViewDrop(object sender, DragEventArgs e)
        {
            // A drop whose effect is None is ignored.
            if (e.Effects == DragDropEffects.None)
            {
                return;
            }

            var destinationView = (ListView) sender;
            var draggedItem = e.Data.GetData(typeof (UsbDetectedDevicesViewModel)) as UsbDetectedDevicesViewModel;
            // The item is removed from the source list and then added to the destination, so it
            // sits in one list at a time. Both ItemsSource values must implement IList.
            if (_sourceView != null)
            {
                ((System.Collections.IList)_sourceView.ItemsSource).Remove(draggedItem);
                ((System.Collections.IList)destinationView.ItemsSource).Add(draggedItem);
            }
        }
        void OnListView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var control = (ListView) sender;
            // A SelectedIndex of -1 means nothing is selected, so a click on empty space toggles
            // nothing.
            if (control.SelectedIndex > -1)
            {
                var selectedItem = (UsbDetectedDevicesViewModel) control.Items[control.SelectedIndex];
                selectedItem.IsChecked = !selectedItem.IsChecked;
            } 
        }
    }
}
