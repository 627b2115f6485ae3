using System.Windows.Controls;
using Intel.SBA.Utils;

namespace Intel.SBA.UsbBlocker.UI.View
{
    /// <summary>
    /// This no id version for unblock dialog without id as
    /// we dont want to show id field
    /// </summary>
    public partial class UsbUnblockRequesterMainNoIdView : UserControl
    {
        /// <summary>
        /// Variant of the request screen without the id field.
        /// </summary>
        public UsbUnblockRequesterMainNoIdView()
        {
            InitializeComponent();
        }
    }
}
