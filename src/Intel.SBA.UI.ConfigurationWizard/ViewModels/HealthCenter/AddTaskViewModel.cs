/*
 * Wraps AddTaskDetailsViewModel in the generic dialog view model, giving the dialog its add-task
 * title and a fresh details model each time one is constructed.
 */
using Intel.SBA.Common.UI.ViewModels;
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.HealthCenter
{
    internal class AddTaskViewModel : DialogViewViewModel<AddTaskDetailsViewModel>
    {
        public AddTaskViewModel()
            : base(false)
        {
            Title = Resources_Wizard.AddTaskViewModel_Add_Task;
            DetailsViewModel = new AddTaskDetailsViewModel();
        }
    }
}
