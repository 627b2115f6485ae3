/*
 * Sets up the password dialog with its title and a fresh details view model, whose Password the
 * certificate browse command reads once the dialog returns true.
 */
using Intel.SBA.Common.UI.ViewModels;
using Intel.SBA.UI.ConfigurationWizard.Properties;


namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Certificate
{
    /// <summary>
    /// pass word pop up viewmodel
    /// </summary>
    class PasswordPopUpViewModel : DialogViewViewModel<PasswordPopUpDetailsViewModel>
    {
        /// <summary>
        /// initializer
        /// </summary>
        public PasswordPopUpViewModel() : base(false)
        {
            Title = Resources_Wizard.PasswordPopUpViewModel_Password;
           DetailsViewModel = new PasswordPopUpDetailsViewModel();
        }
    }
}
