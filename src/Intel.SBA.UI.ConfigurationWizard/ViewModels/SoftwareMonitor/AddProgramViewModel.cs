/*
 * Builds the add-program dialog's view model: its title comes from the wizard resources and its
 * details content is a new AddProgramDetailsViewModel.
 */
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.ViewModels;
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SoftwareMonitor
{
    #region AddProgram

    internal class AddProgramViewModel : DialogViewViewModel<AddProgramDetailsViewModel>
    {
        public AddProgramViewModel() : base(false)
        {
            Title = Resources_Wizard.AddProgramViewModel_Add_Program;

            DetailsViewModel = new AddProgramDetailsViewModel();
        }
    }

    #endregion
}
