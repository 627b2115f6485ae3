using Intel.SBA.Common.UI.Controls;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Intel.SBA.UI.ConfigurationWizard.Views.CompanyLogo
{
    using Properties;
    using Internal;
    using Utils;

    /// <summary>
    /// Interaction logic for CompanyLogoView.xaml
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class CompanyLogoView : UserControl
    {
        #region Ctor
        public CompanyLogoView()
        {
            InitializeComponent();
        }
        #endregion

        #region TextBox_PreviewTextInput - PreviewTextInput event handler for the text-box
        /// <summary>
        /// PreviewTextInput runs before the text reaches the TextBox, so setting Handled keeps the
        /// typed text out.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                if (!ValidateStringAsNumber(e.Text)) // if the string is not number then 
                {
                    MessageBoxView.WizardWarn(Resources_Wizard.InvalidResellerIDMessage);// display the window and show warning message. 
                    e.Handled = true; // mark that the event was handled, it will prevent the string entering the text-box.
                }
            }
            catch (Exception exc)
            {
                SbaLogger.Instance.Error(exc);
                // After logging, any failure rejects the input, as a failed check does.
                e.Handled = true; //prevent the control from catching all events.
            }
        }
        #endregion

        #region ValidateStringAsNumber - validates if the given string is number
        /// <summary>
        /// Validates if the given string is number
        /// </summary>
        /// <param name="text">The string should be validated</param>
        /// <returns>True if validation was success. False if the string is not a number</returns>
        private bool ValidateStringAsNumber(string text)
        {
            // Empty composition text inserts nothing, so it is let through.
            if (string.IsNullOrEmpty(text) )  return true;

            int number;
            // Each input chunk is parsed on its own, not the whole box contents. Digits typed one
            // at a time therefore pass, while a chunk beyond Int32.MaxValue fails.
            return int.TryParse(text, out number);
        }
        #endregion
    }
}
