/*
 * Code-behind for the setup window, a ResizableWindow. It supplies that base class with two fixed
 * sizing values: a client aspect of 1.3258003766478343 and a native width of 720.
 */
using System.ComponentModel;

using Intel.SBA.Common.UI.Controls;

namespace Intel.SBA.UsbBlocker.UI.View
{
    [DesignTimeVisible(false)]
    partial class SetupView : ResizableWindow
    {
        public SetupView()
        {
            InitializeComponent();
        }
        protected override double ClientAspect
        {
            get
            {
                return 1.3258003766478343d;
            }
        }
        protected override double NativeWidth
        {
            get
            {
                return 720.0d;
            }
        }
    }
}
