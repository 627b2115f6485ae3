using Intel.SBA.Common.Contracts;
using System.ComponentModel.Composition;
using System.Windows;

using Intel.SBA.UI.ConfigurationWizard.Views.Shell;

namespace Intel.SBA.UI.ConfigurationWizard.Internal
{
    #region IRunable

    /// <summary>
    /// Runs the configuration wizard by showing its main window.
    /// </summary>
    [Export("RunableApp", typeof(RunableApp))]
    internal sealed class RunableApp : IRunable 
    {
        private const string Name = "RunableApp";

        /// <summary>
        /// Gets or sets the main application window.
        /// </summary>
        /// <value>The main application window.</value>
        [Import()]
        private ShellView MainApplicationWindow { get; set; }

        /// <summary>
        /// Run this instance.
        /// </summary>
        public void Run() 
        {
            // Stays null if this instance was created outside composition; Run then shows nothing.
            if (MainApplicationWindow != null)
            {
                // Show is non-modal, so Run returns at once while the window stays open.
                MainApplicationWindow.Show(); 
            }
        }
    }

    #endregion
}
