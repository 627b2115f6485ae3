/*
 * Defines a WPF resource dictionary in the CustomApps views namespace, whose entries come from its
 * paired XAML markup and which carries the ApplicationResources attribute.
 */
using System.Windows;
using Intel.SBA.Common.UI.Contracts;

namespace Intel.SBA.UI.ConfigurationWizard.Views.CustomApps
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
            // Loads the entries declared in the paired XAML into this dictionary; without this
            // call the dictionary would hold none of them.
            InitializeComponent();
        }

        #endregion
    }
}
