/*
 * Represents one feature's expandable section in the localization details screen, holding one row
 * view model per localizable field. The constructor copies the identity values and takes the
 * section's sort position from LocalizationDetailsViewModel.SupplementTypeToOrderDictionary. It
 * then builds the rows, and the row view-model class depends on the feature type. The expanded,
 * enabled and error flags raise change notifications so bound views update. GetTypeDisplayName is
 * static and returns a display string per feature type from a fixed resource map.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Intel.SBA.Common.UI;

    /// <summary>
    /// Localization supplement feature view model
    /// </summary>
    internal class LocalizationSupplementViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps feature types to their resource display strings. Only these seven types are
        /// present, so GetTypeDisplayName throws KeyNotFoundException for any other value.
        /// </summary>
        private static readonly Dictionary<FeautreType, string> TypesDictionary = new Dictionary<FeautreType, string> 
        {
            { FeautreType.ProductName, Properties.Resources_Wizard.LocalizationDetailsViewModel_UpdateProductNameStringToLocalize_PRODUCT_NAME },
            { FeautreType.Eula, Properties.Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT },
            { FeautreType.ContactDetails, Properties.Resources_Wizard.ContactDetailsViewModel_CONTACT_DETAILS },
            { FeautreType.CustomApp, Properties.Resources_Wizard.LocalizationSupplementViewModel__typesDictionary_Custom_App},
            { FeautreType.SoftwareMonitor, Properties.Resources_Wizard.SoftwareMonitorViewModel_SOFTWARE_MONITOR },
            { FeautreType.HealthCenter, Properties.Resources_Wizard.HealthCenterView_HEALTH_CENTER_TASKS },
            { FeautreType.BackupRestore, Properties.Resources_Wizard.BackupRestoreViewModel_DATA_BACKUP_AND_RESTORE }
            
        };

        private ObservableCollection<LocalizationExpanderItemViewModel> _supplementFieldsList;
        private bool _isSupplementExpanded;
        private bool _supplementHasErrors;
        private bool _isSupplementEnabled;

        /// <summary>
        ///  Fields list
        /// </summary>
        public ObservableCollection<LocalizationExpanderItemViewModel> SupplementFieldsList
        {
            get
            {
                return _supplementFieldsList;
            }

            set
            {
                _supplementFieldsList = value;
            }
        }

        /// <summary>
        /// Order of appearance
        /// </summary>
        public int NumberInOrderOfAppearance { get; set; }

        /// <summary>
        /// Feature type
        /// </summary>
        public FeautreType Type { get; set; }

        /// <summary>
        /// Type display name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Actual name
        /// </summary>
        public string ActualName { get; set; }

        /// <summary>
        /// Feature GUID
        /// </summary>
        public Guid Guid { get; set; }
       
        /// <summary>
        /// Has errors
        /// </summary>
        public bool SupplementHasErrors
        {
            get
            {
                return _supplementHasErrors;
            }

            set
            {
                _supplementHasErrors = value;
                NotifyPropertyChanged("SupplementHasErrors");
            }
        }

        /// <summary>
        ///  Enabled
        /// </summary>
        public bool IsSupplementEnabled
        {
            get
            {
                return _isSupplementEnabled;
            }

            set
            {
                _isSupplementEnabled = value;
                NotifyPropertyChanged("IsSupplementEnabled");
            }
        }

        /// <summary>
        /// Is the view expanded
        /// </summary>
        public bool IsSupplementExpanded
        {
            get
            {
                return _isSupplementExpanded;
            }

            set
            {
                _isSupplementExpanded = value;
                NotifyPropertyChanged("IsSupplementExpanded");
            }
        }

        /// <summary>
        /// Returns a type display name from the dictionary
        /// </summary>
        public static string GetTypeDisplayName(FeautreType type)
        {
            return TypesDictionary[type];
        }

        /// <summary>
        /// CTOR
        /// </summary>
        public LocalizationSupplementViewModel(string name, FeautreType type, IEnumerable<string> fields, string actualName, Guid guid, bool isEnabled = true)
        {
            _supplementFieldsList = new ObservableCollection<LocalizationExpanderItemViewModel>();
            Name = name;
            Guid = guid;        
            ActualName = actualName;
            Type = type;
            // A type missing from the shared order map gets 50, so where its section lands depends
            // on how 50 compares with the values the map holds.
            NumberInOrderOfAppearance = LocalizationDetailsViewModel.SupplementTypeToOrderDictionary.ContainsKey(type) ? LocalizationDetailsViewModel.SupplementTypeToOrderDictionary[type] : 50;
            IsSupplementEnabled = isEnabled;

            // A null field list still yields a usable section: every property above is set, and
            // SupplementFieldsList stays an empty collection rather than null.
            if (fields == null)
            {
                return;
            }

            switch (type)
            {
                // License agreement fields get the browse row type, and each row carries the
                // feature's actual name and Guid.
                case FeautreType.Eula:
                    foreach (var field in fields)
                    {
                        _supplementFieldsList.Add(new LocalizationExpanderItemBrowseViewModel(field, actualName, guid));
                    }

                    break;

                case FeautreType.ContactDetails:
                    foreach (var field in fields)
                    {
                        // Only the support-phone and mailing-address fields get the contacts row
                        // type; they are matched against their resource strings with case ignored.
                        // Every other contact field gets a plain row.
                        if (field.Equals(Properties.Resources_Wizard.ContactDetailsView_SUPPORT_PHONE_NUMBERS, StringComparison.InvariantCultureIgnoreCase) ||
                            field.Equals(Properties.Resources_Wizard.LocalizationDetailsViewModel_UpdateContactDetailsStringsToLocalize_COMPNY_MAILING_ADDRESS, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _supplementFieldsList.Add(new LocalizationExpanderItemContactsViewModel(field, actualName, guid));
                        }
                        else
                        {
                            _supplementFieldsList.Add(new LocalizationExpanderItemViewModel(field, actualName, guid));
                        }
                    }

                    break;

                // All remaining types get one plain row per field, in the order the fields were
                // enumerated. This includes types that have no TypesDictionary entry.
                default:
                    foreach (var field in fields)
                    {
                        _supplementFieldsList.Add(new LocalizationExpanderItemViewModel(field, actualName, guid));
                    }

                    break;
            }
        }

        /// <summary>
        /// In case we want to test every control
        /// Used in Automation Tests
        /// </summary>
        public object AutomationId
        {
            get
            {
                // A non-empty Guid identifies the section when there is one. Otherwise the feature
                // type is returned, so two sections of the same type that both lack a Guid share
                // an id.
                if (Guid != Guid.Empty)
                {
                    return Guid;
                }

                return Type;
            }
        }
    }
}
