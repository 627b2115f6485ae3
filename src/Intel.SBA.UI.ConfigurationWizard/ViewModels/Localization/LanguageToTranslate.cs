/*
 * Holds one language's text for one localizable wizard field and validates the text whenever it is
 * set. For the language that matches the current UI culture, every read refills the text from the
 * wizard's shared settings. Two static tables map field labels to validation kinds and validation
 * kinds to error texts, and ValidationFieldType selects which check ValidateAndCheckContent runs.
 * The FieldData setter stores the value, validates it, then notifies, so ValidationFieldInvalid is
 * already current when bindings refresh. CheckForNoDuplicationOfFieldsContent scans every expander
 * of every supplement to reject the same text entered twice for one field type and language.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Input;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.ProductName;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete;
using Intel.SBA.Utils;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.PCHealthCenter.Common;
using Intel.SBA.Common.Contracts;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    public class LanguageToTranslate : ConfigurationWizardViewModelBase
    {
        public enum ValidationFieldTypeEnum { ProductName, EmailAddress, SupportPhoneNumbers, Url, ApplicationName, SotwareMonitor, HealthCenter, Null}

        /// <summary>
        /// Maps a field's resource label text to its validation kind. The keys are resource strings
        /// resolved when the type is first used. The initializer calls Add, so two labels with the
        /// same text would throw during type initialization. LocalizationExpanderItemViewModel's
        /// constructor matches many of the same labels to FieldType values.
        /// </summary>
        public static Dictionary<string, ValidationFieldTypeEnum> ValidationStringToFieldTypesDictionary = new Dictionary<string, ValidationFieldTypeEnum>()
        {
            {Resources_Wizard.ContactDetailsView_SUPPORT_EMAIL,ValidationFieldTypeEnum.EmailAddress},
            {Resources_Wizard.ContactDetailsView_SUPPORT_PHONE_NUMBERS,ValidationFieldTypeEnum.SupportPhoneNumbers},
            {Resources_Wizard.ContactDetailsView_COMPANY_WEBSITE,ValidationFieldTypeEnum.Url},
            {Resources_Wizard.LocalizationDetailsViewModel_UpdateCustomAppsStringsToLocalize_Link_to_web_page,ValidationFieldTypeEnum.Url},
            {Resources_Wizard.ProductNameViewModel_PRODUCT_NAME,ValidationFieldTypeEnum.ProductName},
            {Resources_Wizard.BackupRestoreView_APPLICATION_NAME,ValidationFieldTypeEnum.ApplicationName},
            {Resources_Wizard.LocalizationDetailsViewModel_UpdateSoftwareMonitorStringsToLocalize_PROCESS__SERVICE_NAME,ValidationFieldTypeEnum.SotwareMonitor},
            {Resources_Wizard.HealthCenterView_HEALTH_CENTER_TASKS,ValidationFieldTypeEnum.HealthCenter}
        };

        /// <summary>
        /// Only EmailAddress, Url and ProductName have error text here, so an indexer lookup for
        /// any other kind throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ValidationFieldTypeEnum,string> ValidationFieldTypesToErrorDictionary = new Dictionary<ValidationFieldTypeEnum, string>()
        {
            {ValidationFieldTypeEnum.EmailAddress,Resources_Wizard.LanguageToTranslate_ValidationFieldTypesToErrorDictionary_E_mail_address_in_invalid},
            {ValidationFieldTypeEnum.Url,Resources_Wizard.LanguageToTranslate_ValidationFieldTypesToErrorDictionary_URL_is_invalid},
            {ValidationFieldTypeEnum.ProductName,Resources_Wizard.LanguageToTranslate_ValidationFieldTypesToErrorDictionary_Product_Name_With_Intel}
        };



        public string ShortCodeName { get; set; }
        public string LanguageName { get; set; }
        public string Name { get; set; }

        private bool _languageInExpanderHasErrors;
        public bool LanguageInExpanderHasErrors
        {
            get { return _languageInExpanderHasErrors; }
            set { _languageInExpanderHasErrors = value;
            NotifyPropertyChanged("LanguageInExpanderHasErrors");}
        }

        private bool _allowEnter;
        public bool AllowEnter
        {
            get { return _allowEnter; }
            set
            {
                _allowEnter = value;
                NotifyPropertyChanged("AllowEnter");
            }
        }
        public FieldType Fieldtype { get; set; }

        /// <summary>
        /// Recomputed from Fieldtype on each read, and no change notification is raised for it.
        /// </summary>
        public int FieldMaxLength { get { return ValidationUtils.GetMaxLengthOfField(Fieldtype); }}

        public Guid Guid { get; set; }
        public FeautreType SupplementType { get; set; }
        private string _fieldData;

        public string FieldData
        {
            // For the default-language entry, each read overwrites _fieldData from the shared
            // settings. A value passed to the setter is therefore replaced on the next read
            // whenever the loader finds a value. Other languages return whatever was last set.
            get {
                // Load the needed local culture data
                if (ShortCodeName == CultureInfo.CurrentUICulture.Name)
                    LoadLocalCultureInput();
                return _fieldData;
            }
            set
            {
                _fieldData = value;
                // Validation runs before the FieldData notification, so ValidationFieldInvalid has
                // already changed, and raised its own notification, when bindings re-read the
                // value.
                ValidateAndCheckContent(value);
                NotifyPropertyChanged("FieldData");
            }
        }


        private void LoadLocalCultureInput()
        {
            // Supplement types without a case leave _fieldData as it was. BackupRestore and
            // CustomApp both read from the same custom application list.
            switch (SupplementType)
            {
                case FeautreType.ContactDetails:
                    LoadContactDetails(Fieldtype);
                    break;
                case FeautreType.ProductName:
                    _fieldData = UiSettingsData.ProductName;
                    break;
                case FeautreType.Eula:
                    _fieldData = UiSettingsData.LicenseAgreement;
                    break;
                case FeautreType.BackupRestore:
                    LoadCustomApp(Fieldtype);
                    break;
                case FeautreType.CustomApp:
                    LoadCustomApp(Fieldtype);
                    break;
                case FeautreType.SoftwareMonitor:
                    LoadSoftwareToMonitor(Fieldtype);
                    break;
                case FeautreType.HealthCenter:
                    LoadPcHealthCenter(Fieldtype);
                    break;
            }
        }

        private void LoadSoftwareToMonitor(FieldType fieldtype)
        {
            // Looks up the entry by this item's Guid. If no entry is found, or the field is not
            // SoftwareMonitorProcess, _fieldData keeps its previous value.
            SoftwareData currentSetting = SetupCompleteViewModel.FindInSoftwareToMonitorList(NewSoftwareMonitorData.SoftwareData, Guid);

            if (currentSetting != null)
                switch (fieldtype)
                {
                    case FieldType.SoftwareMonitorProcess:
                        _fieldData = currentSetting.ApplicationName;
                        break;
                }
        }

        private void LoadPcHealthCenter(FieldType fieldtype)
        {
            // Follows the same pattern as the software monitor loader: only HealthCenterTasks is
            // read, taken from the task whose Guid matches.
            HealthCenterConfigurationItem currentSetting =
                SetupCompleteViewModel.FindInPcHealthTaskList(NewHealthCenterUiData.HealthCenterTasks, Guid);

            if (currentSetting != null)
                switch(fieldtype){
                    case FieldType.HealthCenterTasks:
                        _fieldData = currentSetting.Name;
                        break;
                }
        }

        private void LoadCustomApp(FieldType fieldtype)
        {
            ApplicationModelBase currentSetting = SetupCompleteViewModel.FindInCustomAppList(UiCustomApplicationsData.Applications, Guid);

            if (currentSetting != null)
                switch (fieldtype)
                {
                    case FieldType.CustomAppName:
                        _fieldData = currentSetting.ApplicationName;
                        break;
                    case FieldType.CustomAppDescription:
                        _fieldData = currentSetting.Description;
                        break;
                    case FieldType.CustomAppLinkDescription:
                        _fieldData = currentSetting.DescriptionLinkText;
                        break;
                    case FieldType.CustomAppLinkUri:
                        // A missing link URI yields null rather than an empty string.
                        _fieldData = currentSetting.DescriptionLinkUri == null ? null : currentSetting.DescriptionLinkUri.ToString();
                        break;

                }
        }


        private void LoadContactDetails(FieldType fieldtype)
        {
            // Each field reads the OEM settings when IsOemWizard is true and the reseller settings
            // otherwise. Field types without a case leave _fieldData unchanged.
            switch (fieldtype)
            {
                case FieldType.SupportEmail:
                    _fieldData = IsOemWizard
                                     ? UiSettingsData.ContactDetails.SupportEmail
                                     : ResellerUiSettingsData.ContactDetails.SupportEmail;
                    break;
                case FieldType.CompanyName:
                    _fieldData = IsOemWizard
                                     ? UiSettingsData.ContactDetails.CompanyName
                                     : ResellerUiSettingsData.ContactDetails.CompanyName;
                    break;
                case FieldType.CompanyMailingAddress:
                    _fieldData = IsOemWizard
                                     ? UiSettingsData.ContactDetails.CompanyMailingAddress
                                     : ResellerUiSettingsData.ContactDetails.CompanyMailingAddress;
                    break;
                case FieldType.SupportPhoneNumber:
                    _fieldData = IsOemWizard
                                     ? UiSettingsData.ContactDetails.SupportPhoneNumber
                                     : ResellerUiSettingsData.ContactDetails.SupportPhoneNumber;
                    break;
                case FieldType.CompanyWebsite:
                    _fieldData = IsOemWizard
                                     ? UiSettingsData.ContactDetails.CompanyWebsite
                                     : ResellerUiSettingsData.ContactDetails.CompanyWebsite;
                    break;                   
            }
        }

        private bool IsOemWizard
        {
            get
            {
                // A bit-flag test that is true whenever the Oem flag is set in CurrentProduct,
                // even when other flags are set as well.
                return (CurrentProduct & Product.Oem) == Product.Oem;
            }
        }

        public bool IsDefaultLanguage
        {
            get
            {
                // The comparison with the culture name is exact and case-sensitive, so a
                // ShortCodeName of "en-us" does not match "en-US".
                if (ShortCodeName == CultureInfo.CurrentUICulture.Name)
                    return true;
                return false;
            }
        }

        public bool IsNotDefaultLanguage
        {
            get { return !IsDefaultLanguage; }
        }

        public ValidationFieldTypeEnum ValidationFieldType { get; set; }

        private string _validationErrorText;

        public string ValidationErrorText
        {
            get { return _validationErrorText; }
            set
            {
                _validationErrorText = value;
                NotifyPropertyChanged("ValidationErrorText");

            }
        }
        private bool _validationFieldInvalid;

        public bool ValidationFieldInvalid
        {
            get { return _validationFieldInvalid; }
            set { 
                _validationFieldInvalid = value;
            NotifyPropertyChanged("ValidationFieldInvalid");
            }
        }

        /// <summary>
        /// Validate text according to the validation type of the field
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public bool ValidateAndCheckContent(string data)
        {
            // Null is accepted without touching ValidationFieldInvalid. Kinds with no case below
            // (ApplicationName, SotwareMonitor, HealthCenter, Null) also leave the flag as it was,
            // so the returned result reflects the last check that ran.
            if (data == null)
                return true;
           
           switch (ValidationFieldType)
            {
                case ValidationFieldTypeEnum.EmailAddress:
                    // Example: an empty address passes CheckForValidEmail, so the flag is cleared
                    // and true is returned.
                    ValidationFieldInvalid = !CheckForValidEmail(data);
                    break;
                case ValidationFieldTypeEnum.SupportPhoneNumbers:
                    ValidationFieldInvalid = !CheckForValidSupportPhoneNumbers(data);
                    break;
                case ValidationFieldTypeEnum.ProductName:
                    ValidationFieldInvalid = !CheckForValidProductName(data);
                    break;
                case ValidationFieldTypeEnum.Url:
                    ValidationFieldInvalid = !CheckForValidUrl(data);
                    break;
            }
            return !ValidationFieldInvalid;
        }

        public static bool CheckForNoDuplicationOfFieldsContent(string langCode, FieldType type, string data)
        {
            int matchCount = 0;
            // Counts entries with the same field type and language whose text equals data,
            // ignoring case, across all supplements except BackupRestore.
            foreach (LocalizationSupplementViewModel supp in LocalizationDetailsViewModel.GetSupplementList())
                foreach (LocalizationExpanderItemViewModel expanderVm in supp.SupplementFieldsList)
                    if (expanderVm != null && expanderVm.Languages != null)
                        foreach (LanguageToTranslate language in expanderVm.Languages)
                        {
                            // Empty input never counts, and entries whose text is empty are
                            // skipped, so blank fields are never reported as duplicates.
                            if (!data.IsTrimmedStringNullOrEmpty() && !language.FieldData.IsNullOrEmpty() &&
                                language.ShortCodeName == langCode && data.Equals(language.FieldData, StringComparison.InvariantCultureIgnoreCase)
                                && supp.Type != FeautreType.BackupRestore && expanderVm.Ftype == type)
                                matchCount++;
                        }

            // A single match passes. It takes two or more matches, for example the same text in
            // two entries of one field type and language, for the check to fail.
            if (matchCount > 1)
                return false;
            return true;
        }


        private static bool CheckForValidEmail(string mailAddress)
        {
            // its ok to be empty.
            if (!mailAddress.IsTrimmedStringNullOrEmpty())
                if (!MailValidation.IsValidEmail(mailAddress))
                    return false;

            return true;
        }

        /// <summary>
        /// Unlike the other checks, empty input fails here, so blank phone numbers mark the field
        /// invalid.
        /// </summary>
        private static bool CheckForValidSupportPhoneNumbers(string supportPhoneNumbers)
        {
            if (supportPhoneNumbers.IsTrimmedStringNullOrEmpty())
                return false;
            return true;
        }

        /// <summary>
        /// Empty input passes. Any other text goes to
        /// ProductNameViewModel.CheckIfProductNameDontIncludesIntel, and a false result from it
        /// marks the field invalid.
        /// </summary>
        private static bool CheckForValidProductName(string productName)
        {
            // its ok to be empty.
            if (!productName.IsTrimmedStringNullOrEmpty())
                if (!ProductNameViewModel.CheckIfProductNameDontIncludesIntel(productName))
                    return false;
            return true;
        }

        /// <summary>
        /// Empty input passes. Any other text must be accepted by WindowsUtils.IsValidwebsite.
        /// </summary>
        private static bool CheckForValidUrl(string url)
        {

            // its ok to be empty.
            if (!url.IsTrimmedStringNullOrEmpty())
                if (!WindowsUtils.IsValidwebsite(url))
                    return false;
            return true;
        }

        public ICommand BrowseEulaCommand
        {
            get
            {
                // A new command is built on each read. Choosing a file sends the path through the
                // FieldData setter, so it is validated and notified like typed input. Cancelling
                // the dialog changes nothing.
                return new RelayCommand(delegate(object param)
                    {
                        try
                        {
                            string filePath;
                            if (WindowsUtils.ShowBrowseForTextDialog(out filePath))
                            {
                                FieldData = filePath;
                                // Eula only forwards FieldData, so bindings to Eula need their own
                                // notification.
                                NotifyPropertyChanged("Eula");
                            }

                            
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the dialog or the setter is shown to the user and
                            // logged, and it does not propagate.
                            MessageBoxView.WizardError(ex.Message);
                            SbaLogger.Instance.Error(ex);
                        }
                    });
            }
        }

        /// <summary>
        /// A read-only alias of FieldData, so reading it triggers the same default-language load.
        /// </summary>
        public string Eula
        {
            get { return FieldData; }
        }
    }
}
