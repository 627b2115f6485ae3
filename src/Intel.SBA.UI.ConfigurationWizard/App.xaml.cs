using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using Intel.SBA.Common.UI.Contracts;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.UI.ConfigurationWizard.Views.Shell;

namespace Intel.SBA.UI.ConfigurationWizard
{
    /// <summary>
    /// Starts the configuration wizard: an optional /import, the pages' resources, the MEF parts of
    /// this assembly and the shell with its pages. The edition stays the shell's (Product.All).
    /// </summary>
    internal partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // First, before any settings are read: an imported setup moves ApplicationDataPath.
            if (!ConfigurationWizardViewModelBase.ExtractSetupToTempFolder(e) && e.Args.Contains("/import"))
            {
                MessageBoxView.WizardWarn(Resources_Wizard.ImportCustomizations_InvalidFilePath);
            }

            var container = new CompositionContainer(new AssemblyCatalog(typeof(App).Assembly));

            // The DataTemplates that show each page's view model with its view.
            foreach (ResourceDictionary dictionary in container.GetExportedValues<ResourceDictionary>(ApplicationResourcesAttribute.ContractNameAttribute))
            {
                Resources.MergedDictionaries.Add(dictionary);
            }

            // Composing the shell imports every [Feature] page; Load orders and filters them.
            var shellViewModel = container.GetExportedValue<ShellViewModel>();
            shellViewModel.Load();

            // The same (shared) ShellView that RunableApp imports and shows.
            container.GetExportedValue<ShellView>().DataContext = shellViewModel;
            container.GetExportedValue<RunableApp>("RunableApp").Run();
        }
    }
}
