namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Extend ObservableCollection class
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Check if a list contains a item
        /// </summary>
        public static bool Contains<T>(this ObservableCollection<T> list, Func<T, bool> predicate)
        {
            // Counts every match instead of stopping at the first one; an empty list or no match
            // gives false.
            return list.Count(predicate) != 0;
        }
    }
}
