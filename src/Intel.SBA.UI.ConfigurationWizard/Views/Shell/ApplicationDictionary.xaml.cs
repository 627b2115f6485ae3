/*
 * Defines a WPF resource dictionary in the Shell views namespace, whose entries come from its
 * paired XAML markup and which carries the ApplicationResources attribute.
 */
using System.Windows;
using Intel.SBA.Common.UI.Contracts;

namespace Intel.SBA.UI.ConfigurationWizard.Views.Shell
{
    /// <summary>
    ///     The application dictionary.
    /// </summary>
    [ApplicationResources]
    internal partial class ApplicationDictionary : ResourceDictionary
    {
        #region Constructors

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public ApplicationDictionary()
        {
            // Reads the paired XAML into this dictionary so its declared resources exist once
            // construction ends.
            InitializeComponent();
        }

        #endregion
    }
}
