/*
 * Declares an empty view model type with no members of its own.
 */
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
    internal class WizardImagesManager : ConfigurationWizardViewModelBase
    {
    }
}
