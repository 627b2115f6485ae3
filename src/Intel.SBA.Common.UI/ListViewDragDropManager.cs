using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.SBA.Common.UI
{
    /// <summary>
    /// Makes a ListView a drag source: pressing the left button on an item and moving the mouse past the
    /// system drag distance starts a move of that item, stored in the data object under typeof(T).
    /// </summary>
    public class ListViewDragDropManager<T> where T : class
    {
        private readonly ListView _listView;
        private Point _start;
        private T _item;

        public ListViewDragDropManager(ListView listView)
        {
            _listView = listView;
            _listView.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            _listView.PreviewMouseMove += OnPreviewMouseMove;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The item under the mouse when the button goes down is the one a later move drags.
            _start = e.GetPosition(_listView);
            var container = ItemsControl.ContainerFromElement(_listView, (DependencyObject)e.OriginalSource);
            _item = container == null ? null : _listView.ItemContainerGenerator.ItemFromContainer(container) as T;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_item == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var offset = e.GetPosition(_listView) - _start;
            if (Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            var item = _item;
            _item = null;
            DragDrop.DoDragDrop(_listView, new DataObject(typeof(T), item), DragDropEffects.Move);
        }
    }
}
