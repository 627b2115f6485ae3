/*
 * Sorts a Language collection in place by Name: the items are copied to a list, ordered, and the
 * collection is then cleared and refilled. Bound views keep the same instance but see a reset
 * followed by one add per item.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Extend observable collection
    /// </summary>
    public static class ExtendObservableCollection
    {
        /// <summary>
        /// Sort Language list
        /// </summary>
        public static void Sort(this ObservableCollection<Language> listToSort)
        {
            var temporaryList = new List<Language>(listToSort);
            temporaryList = temporaryList.OrderBy(lang => lang.Name).ToList();

            listToSort.Clear();
            temporaryList.ForEach(listToSort.Add);
        }
    }
}
