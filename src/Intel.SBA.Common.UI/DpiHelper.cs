using System;
using System.Drawing;

namespace Intel.SBA.Common.UI
{
    public static class DpiHelper
    {
        /// <summary>The screen's horizontal scale: device pixels per WPF unit (1.0 at 96 DPI).</summary>
        public static double DpiX
        {
            get
            {
                using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return screen.DpiX / 96.0;
                }
            }
        }
    }
}
