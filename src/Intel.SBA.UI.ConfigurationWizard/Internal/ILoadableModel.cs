namespace Intel.SBA.UI.ConfigurationWizard.Internal
{
    /// <summary>
    /// A page that reads its data once the shell has chosen the pages (ShellViewModel.Load).
    /// </summary>
    internal interface ILoadableModel
    {
        void Load();
    }
}
