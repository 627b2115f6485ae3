/*
 * Code-behind for the task list view; it only loads its XAML-defined content.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    partial class TaskListView
    {
        public TaskListView()
        {
            InitializeComponent();
        }
    }
}
