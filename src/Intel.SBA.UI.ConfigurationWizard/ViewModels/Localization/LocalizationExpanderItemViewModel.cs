/*
 * Holds one row of the localization expander: the label shown for a field, the FieldType derived
 * from that label, the item's Guid and the per-language entries. The constructor translates the
 * label into a FieldType. LanguageToTranslate.CheckForNoDuplicationOfFieldsContent later compares
 * Ftype to group entries of the same field, and it skips rows whose Languages is null. The two
 * subclasses add no members and pass their arguments straight to the base constructor.
 */
using Intel.SBA.Common.UI;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.Utils;
using System;
using System.Collections.ObjectModel;


namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    internal class LocalizationExpanderItemViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor leaves this null, so callers must assign it.
        /// </summary>
        public ObservableCollection<LanguageToTranslate> Languages { get; set; }
        public FieldType Ftype { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string ActualName { get; set; }
        private bool _expanderItemHasErrors;

        public bool ExpanderItemHasErrors
        {
            get { return _expanderItemHasErrors; }
            set
            {
                _expanderItemHasErrors = value;
                NotifyPropertyChanged("ExpanderItemHasErrors");
            }
        }

        private bool _isExpanderItemExpanded;

        public bool IsExpanderItemExpanded
        {
            get { return _isExpanderItemExpanded; }
            set
            {
                _isExpanderItemExpanded = value;
                NotifyPropertyChanged("IsExpanderItemExpanded");
            }
        }

        /// <summary>
        /// The checks are independent ifs. If two labels had the same text, the later check would
        /// win, and a label that matches none leaves Ftype at its default value. Example: the
        /// PROCESS__SERVICE_NAME label gives SoftwareMonitorProcess, the field type that
        /// LanguageToTranslate's software monitor loader reads by Guid. These label matches must
        /// stay in step with LanguageToTranslate.ValidationStringToFieldTypesDictionary, which maps
        /// many of the same labels to validation kinds.
        /// </summary>
        public LocalizationExpanderItemViewModel(string fieldType, string actualName, Guid guid)
        {
            if (fieldType == Resources_Wizard.LocalizationDetailsViewModel_UpdateSoftwareMonitorStringsToLocalize_PROCESS__SERVICE_NAME)
                Ftype = FieldType.SoftwareMonitorProcess;
            if (fieldType == Resources_Wizard.HealthCenterView_HEALTH_CENTER_TASKS)
                Ftype = FieldType.HealthCenterTasks;

            if (fieldType == Resources_Wizard.ContactDetailsView_SUPPORT_PHONE_NUMBERS)
                Ftype = FieldType.SupportPhoneNumber;
            if (fieldType == Resources_Wizard.ContactDetailsView_COMPANY_WEBSITE)
                Ftype = FieldType.CompanyWebsite;
            if (fieldType == Resources_Wizard.ContactDetailsView_COMPANY_NAME)
                Ftype = FieldType.CompanyName;
            if (fieldType == Resources_Wizard.ContactDetailsView_SUPPORT_EMAIL)
                Ftype = FieldType.SupportEmail;
            if (fieldType == Resources_Wizard.LocalizationDetailsViewModel_UpdateContactDetailsStringsToLocalize_COMPNY_MAILING_ADDRESS)
                Ftype = FieldType.CompanyMailingAddress;

            if (fieldType == Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT)
                Ftype = FieldType.EulaBrowse;

            if (fieldType == Resources_Wizard.BackupRestoreView_APPLICATION_NAME)
                Ftype = FieldType.CustomAppName;
            if (fieldType == Resources_Wizard.ProductNameViewModel_PRODUCT_NAME)
                Ftype = FieldType.ProductName;
            if (fieldType == Resources_Wizard.BackupRestoreView_APPLICATION_DESCRIPTION)
                Ftype = FieldType.CustomAppDescription;
            if (fieldType == Resources_Wizard.BackupRestoreView_TEXT_FOR_LINK)
                Ftype = FieldType.CustomAppLinkDescription;
            if (fieldType == Resources_Wizard.LocalizationDetailsViewModel_UpdateCustomAppsStringsToLocalize_Link_to_web_page)
                Ftype = FieldType.CustomAppLinkUri;


            Guid = guid;
            ActualName = actualName;
            Name = fieldType;
        }

    }

    internal class LocalizationExpanderItemContactsViewModel : LocalizationExpanderItemViewModel
    {
        public LocalizationExpanderItemContactsViewModel(string name, string actualName, Guid guid) : base(name, actualName, guid)
        {


        }

    }

    internal class LocalizationExpanderItemBrowseViewModel : LocalizationExpanderItemViewModel
    {
        public LocalizationExpanderItemBrowseViewModel(string name, string actualName, Guid guid) : base(name, actualName, guid)
        {
        }
    }
}
