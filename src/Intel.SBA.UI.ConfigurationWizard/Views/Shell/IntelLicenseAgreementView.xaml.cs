/*
 * Widens the license agreement window once it has loaded, so that its title text fits beside the
 * caption buttons and icon. The title is measured in the system caption font. That width is
 * compared with the window width in device pixels, less the caption buttons and three icon widths.
 * Any shortfall is added back to Width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Intel.SBA.Common.UI;
using TextRenderer = System.Windows.Forms.TextRenderer;
using SystemFonts = System.Drawing.SystemFonts;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Shell
{
    [DesignTimeVisible(false)]
    internal partial class IntelLicenseAgreementView
    {
        #region Constructors

        public IntelLicenseAgreementView()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handling

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // MeasureText returns the title's size in pixels for the caption font.
            var titleWidth = TextRenderer.MeasureText(Title, SystemFonts.CaptionFont);
            // Scaling Width by DpiX turns it into device pixels, so it compares with the measured
            // text.
            double widthLimit = DpiHelper.DpiX * Width - SystemInformation.CaptionButtonSize.Width - 3 * SystemInformation.IconSize.Width;

            // The window only grows here and is never narrowed.
            if (titleWidth.Width > widthLimit)
            {
                // Adds exactly the shortfall, e.g. title 420 against limit 380 widens the window
                // by 40 device pixels, which is 40 / DpiHelper.DpiX in the window's own units.
                double oversize = Math.Abs(titleWidth.Width - widthLimit);
                Width += oversize / DpiHelper.DpiX;
            }
        }

        #endregion
    }
}
