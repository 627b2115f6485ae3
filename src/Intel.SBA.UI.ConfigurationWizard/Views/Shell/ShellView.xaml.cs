/*
 * The shell view, exported through MEF so a composition container can supply it, loading its XAML
 * on construction.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Shell
{
    [DesignTimeVisible(false)]
    [Export]
    internal partial class ShellView
    {
        #region Constructors

        public ShellView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
