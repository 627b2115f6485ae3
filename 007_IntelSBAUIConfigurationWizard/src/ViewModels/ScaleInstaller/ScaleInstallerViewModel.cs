namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.ScaleInstaller
{
    /// <summary>
    /// The "Scale installer" page. Here: the names of the files it makes in its destination
    /// folder (an unpacked installer's cabinet is sought under the same name, setup.cab).
    /// </summary>
    internal class ScaleInstallerViewModel : FeatureViewModel
    {
        /// <summary>The customization cabinet.</summary>
        public const string Installcab = "setup.cab";

        /// <summary>The installer that carries the cabinet.</summary>
        public const string Installexe = "setup.exe";
    }
}
