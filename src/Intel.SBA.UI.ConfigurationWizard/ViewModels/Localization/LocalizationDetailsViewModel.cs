/*
 * Drives the wizard page where the user enters translations, in each extra language checked on the
 * language page, for every configured string that needs one. Each time the page is shown, it syncs
 * a static, shared list of supplements with the current configuration, adding new entries and
 * dropping those whose source item is gone. The supplements cover product name, license text,
 * contact details, health-center tasks, software-monitor entries and custom or backup
 * applications. Under a modal progress dialog it then rebuilds every field's per-language entries,
 * preferring text already typed and otherwise loading the stored localized settings, and marks
 * invalid input. When the wizard validates the page, it blocks on invalid values, asks before
 * going on with untranslated ones, decides whether the translations need a certificate and saves
 * the checked languages to the OEM or reseller settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Common.UI;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.Common.UI.ViewModels;
using Intel.SBA.PCHealthCenter.Common;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.SoftwareMonitor.UI.ViewModel;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.LicenseAgreement;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;
using Intel.SBA.Utils;
using ContactDetails = Intel.SBA.Common.Configuration.ContactDetails;
using ResellerUiSettingsData = Intel.SBA.Common.Configuration.ResellerUiSettingsData;
using UiSettingsData = Intel.SBA.Common.Configuration.UiSettingsData;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    /// <summary>
    /// Supplements live in a static collection, so every instance and the static command helpers
    /// see the same list. Constructing an instance replaces that collection with an empty one, and
    /// each page load refills it.
    /// </summary>
    [Feature]
    internal class LocalizationDetailsViewModel: FeatureViewModel
    {
        #region Members
        /// <summary>
        /// Backing field for OnlyDefaultLanguageIsChosen, assigned on every page load from the
        /// checked languages.
        /// </summary>
        private bool _onlyDefaultLanguageIsChosen;
        /// <summary>
        /// Shared by all instances and replaced by the constructor and by
        /// WhatLangUserChoseToLocalize when it re-sorts, so a reference kept to an older collection
        /// no longer sees later additions or removals.
        /// </summary>
        private static ObservableCollection<LocalizationSupplementViewModel> _supplementsList;
        /// <summary>
        /// Set by CleanAllErrorsAndWarningsAndCheckForThemAgain when any translated entry fails its
        /// content check; the validation handler then refuses to leave the page.
        /// </summary>
        private bool _foundInvalidValueError;
        /// <summary>
        /// Set when any translated entry is blank or whitespace; this leads to a confirmation
        /// prompt rather than a hard block.
        /// </summary>
        private bool _foundEmptyFieldsWarning;
        /// <summary>
        /// Scratch flag reset for every translated entry, so only the entry that just failed gets
        /// its supplement, field and language marked and expanded.
        /// </summary>
        private bool _foundLocalInvalidValueError;
        #endregion

        #region ViewModel Properties

        /// <summary>
        /// The setter writes the static field, so an assignment here replaces the list for every
        /// instance. Bindings learn of it only through the explicit SupplementsList notification
        /// raised after the rebuild.
        /// </summary>
        public ObservableCollection<LocalizationSupplementViewModel> SupplementsList
        {
            get { return _supplementsList; }
            set { _supplementsList = value; }
        }
        #endregion

        public LocalizationDetailsViewModel()
        {
            Name = Resources_Wizard.LocalizationDetailsViewModel_LOCALIZATION_DETAILS;
            AvailableEdition = Product.All;
            // Replaces the static list, discarding supplements built by any earlier instance; the
            // next page load fills it again.
            _supplementsList = new ObservableCollection<LocalizationSupplementViewModel>();
            // The wizard raises this cancellable event before leaving the page; setting Cancel
            // keeps the user here.
            Validation += LocalizationDetailsViewModelValidation;
        }

        /// <summary>
        /// Setting this always recomputes NotOnlyDefaultLanguageIsChosen from the checked
        /// languages, not from the assigned value, and notifies for both. NevigationLoad assigns
        /// the negation of that same check, so the two agree after a load.
        /// </summary>
        public bool OnlyDefaultLanguageIsChosen
        {
            get
            {
                return _onlyDefaultLanguageIsChosen;
            }
            set
            {
                _onlyDefaultLanguageIsChosen = value;
                NotifyPropertyChanged("OnlyDefaultLanguageIsChosen");
                NotOnlyDefaultLanguageIsChosen = AreNonDefaultLanguagesChecked();
                NotifyPropertyChanged("NotOnlyDefaultLanguageIsChosen");
            }
        }

        /// <summary>
        /// Plain auto-property with no notification of its own. Only the
        /// OnlyDefaultLanguageIsChosen setter refreshes it, and it gates the whole validation
        /// handler.
        /// </summary>
        public bool NotOnlyDefaultLanguageIsChosen
        {
            get;
            set;
        }
        /// <summary>
        /// Runs each time the page is shown, and the order matters. Supplements are first added or
        /// removed to match the configuration. WhatLangUserChoseToLocalize then sorts them and
        /// rebuilds their per-language entries. Only after that are errors recomputed over the new
        /// entries.
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            OnlyDefaultLanguageIsChosen = !AreNonDefaultLanguagesChecked();
            // The order table is static and Dictionary.Add throws on a duplicate key, so it is
            // filled only on the first load in the process.
            if (SupplementTypeToOrderDictionary.Count == 0)
            {
                DefineOrderOfSupplements();
            }
            // Product name and license text are offered only in the OEM wizard. Contact details
            // come from the OEM settings there and from the reseller settings otherwise.
            if (IsOemWizard)
            {
                UpdateProductNameStringToLocalize();
                UpdateEulaStringToLocalize();
                UpdateContactDetailsStringsToLocalize(UiSettingsData.ContactDetails);
            }
            else
            {
                UpdateContactDetailsStringsToLocalize(ResellerUiSettingsData.ContactDetails);
            }
            UpdatePcHealthStringsToLocalize();
            UpdateSoftwareMonitorStringsToLocalize();
            UpdateCustomAppsStringsToLocalize();

            // The rebuild runs as the progress dialog's work action. ShowDialog is modal, so the
            // error pass below runs only after the dialog closes.
            Action<Window> workAction = window =>
            {
                WhatLangUserChoseToLocalize();
            };

            var view = new ProgressBarDialogView(workAction)
            {
                DataContext = new ProgressBarDialogViewModel(),
                Owner = Application.Current.MainWindow
            };
            view.ShowDialog();

            // Recomputed immediately, so error markers and auto-expanded sections show as soon as
            // the page appears, not only when the user tries to continue.
            CleanAllErrorsAndWarningsAndCheckForThemAgain();
        }

        /// <summary>
        /// True when at least one checked language has a short code different from the current
        /// language; with nothing checked it returns false. Both sides are lowercased, so "en-US"
        /// and "en-us" count as the same language.
        /// </summary>
        private static bool AreNonDefaultLanguagesChecked()
        {
            return LocalizationViewModel.Languages.Where(lang => lang.IsChecked).Any
                (
                    lang => lang.ShortCodeName.ToLower() != LocalizationViewModel.CurrentLanguage.ShortCodeName.ToLower()
                );
        }

        /// <summary>
        /// localization supplement order is 1,2,3,4...
        /// </summary>
        public static Dictionary<FeautreType, int> SupplementTypeToOrderDictionary = new Dictionary<FeautreType, int>();
        /// <summary>
        /// this method is defining specific localization supplement order with the help of a dictionary
        /// </summary>
        private void DefineOrderOfSupplements()
        {
            // Resulting ranks: ProductName 1, Eula 2, ContactDetails 3, HealthCenter 4,
            // SoftwareMonitor 5, CustomApp 6, BackupRestore 7. Inserting a type in the middle
            // shifts every later rank by one.
            int count = 0;
            SupplementTypeToOrderDictionary.Add(FeautreType.ProductName, ++count);
           
            SupplementTypeToOrderDictionary.Add(FeautreType.Eula, ++count);
            
            SupplementTypeToOrderDictionary.Add(FeautreType.ContactDetails, ++count);
            
            SupplementTypeToOrderDictionary.Add(FeautreType.HealthCenter,++count);
            
            SupplementTypeToOrderDictionary.Add(FeautreType.SoftwareMonitor,++ count);
            
            SupplementTypeToOrderDictionary.Add(FeautreType.CustomApp,++ count);

            SupplementTypeToOrderDictionary.Add(FeautreType.BackupRestore, ++count);
        }

        /// <summary>
        /// Gives the static ExpandAll and CollapseAll access to whatever collection the shared
        /// field holds at the moment of the call.
        /// </summary>
        public static ObservableCollection<LocalizationSupplementViewModel> GetSupplementList()
        {
            return _supplementsList;
        }
        /// <summary>
        /// Rebuilds the Languages collection of every field in every supplement. The current
        /// language always comes first, then one entry for each other checked language, in the
        /// order of LocalizationViewModel.Languages. Unchecking a language therefore drops its
        /// entry together with any text typed for it.
        /// </summary>
        private void WhatLangUserChoseToLocalize()
        {
            // The sort copies into a new collection, and LINQ orderby is stable, so supplements
            // with equal NumberInOrderOfAppearance keep their insertion order. For example,
            // several custom apps stay in the order they were added.
            SupplementsList = new ObservableCollection<LocalizationSupplementViewModel>(
                from x in SupplementsList orderby x.NumberInOrderOfAppearance select x);
            foreach (var supplement in SupplementsList)
            {
                foreach (var field in supplement.SupplementFieldsList)
                {
                    // Make a deep copy to avoid changing data in the UI
                    // Only the data is relevant, so a new collection is created and then
                    // the new data items are filled up
                    var prelocalizedLanguagesData = new ObservableCollection<LanguageToTranslate>();
                    if (field.Languages != null)
                    {
                        // Only entries that have text are snapshot, and only their short code and
                        // text, because the field's Languages collection is replaced below; blank
                        // entries fall back to the stored localized data.
                        var previousInputLanguages = field.Languages.Where(f => !StringUtils.IsNullOrEmpty(f.FieldData));
                        foreach (var lang in previousInputLanguages)
                        {
                            prelocalizedLanguagesData.Add(new LanguageToTranslate() { ShortCodeName = lang.ShortCodeName, FieldData = lang.FieldData });
                        }
                    }

                    // Enter is disallowed for these single-line field types: names, links, link
                    // text, company name, webpage, product description and support email. Every
                    // other type, such as descriptions, license text or phone numbers, accepts
                    // line breaks.
                    bool allowEnter = (field.Ftype != Utils.FieldType.CustomAppName && field.Ftype != Utils.FieldType.HealthCenterName &&
                                    field.Ftype != Utils.FieldType.SoftwareMonitorServiceName &&
                                    field.Ftype != Utils.FieldType.CustomAppDescriptionLink &&
                                    field.Ftype != Utils.FieldType.CompanyName &&
                                    field.Ftype != Utils.FieldType.CompanyWebpage &&
                                    field.Ftype != Utils.FieldType.ProductDescription && field.Ftype != Utils.FieldType.SupportEmail &&
                                   field.Ftype != Utils.FieldType.CustomAppDescriptionLinkText);
 
                    field.Languages = new ObservableCollection<LanguageToTranslate>();
                    // The current-language entry carries the supplement type and the field guid;
                    // the translated entries below carry a validation type and error text instead.
                    LanguageToTranslate currentLanguageToTranslate = new LanguageToTranslate()
                                                                        {
                                                                            LanguageName = LocalizationViewModel.CurrentLanguage.Name,
                                                                            ShortCodeName = LocalizationViewModel.CurrentLanguage.ShortCodeName,
                                                                            SupplementType = supplement.Type,
                                                                            Fieldtype = field.Ftype,
                                                                            Guid = field.Guid,
                                                                            AllowEnter = allowEnter
                                                                        };
                    currentLanguageToTranslate.FieldData = getDataFromPrevOrXml(LocalizationViewModel.CurrentLanguage, field, supplement, prelocalizedLanguagesData);
                    field.Languages.Add(currentLanguageToTranslate);

                    //if there is more than one language chosen, we add languages that aren't the default language to each feature
                    foreach (var language in LocalizationViewModel.Languages)
                    {
                        // Short codes are compared exactly here, so the current language is
                        // skipped only when its code matches character for character.
                        if (language.IsChecked && language.ShortCodeName != LocalizationViewModel.CurrentLanguage.ShortCodeName)
                        {
                            LanguageToTranslate.ValidationFieldTypeEnum validationType = LanguageToTranslate.ValidationFieldTypeEnum.Null;
                            string validationErrorText = null;
                            // Validation rules are found by the field's display name, then the
                            // validation type, then the error text. A name with no rule gets type
                            // Null and no text, and a type with no message gets null text.
                            if (LanguageToTranslate.ValidationStringToFieldTypesDictionary.ContainsKey(field.Name))
                            {
                                validationType = LanguageToTranslate.ValidationStringToFieldTypesDictionary[field.Name];
                                if (LanguageToTranslate.ValidationFieldTypesToErrorDictionary.ContainsKey(validationType))
                                {
                                    validationErrorText = LanguageToTranslate.ValidationFieldTypesToErrorDictionary[validationType];
                                }
                              
                            }

                            var langToTranslate = new LanguageToTranslate()
                            {
                                LanguageName = language.Name,
                                ShortCodeName = language.ShortCodeName,
                                ValidationFieldType = validationType,
                                ValidationErrorText = validationErrorText,
                                Fieldtype = field.Ftype,
                                AllowEnter = allowEnter
                            };
                            // Each translated entry is filled the same way as the current-language
                            // one: text typed earlier first, stored localized data second.
                            langToTranslate.FieldData = getDataFromPrevOrXml(language, field, supplement, prelocalizedLanguagesData);
                            field.Languages.Add(langToTranslate);
                        }
                    }
                }
            }
            // Raised explicitly because the SupplementsList setter used above does not notify.
            NotifyPropertyChanged("SupplementsList");
        }

        /// <summary>
        /// Picks the text for one field in one language. Example: if "fr-FR" already had typed
        /// text, that text is kept; if its entry was blank or missing, the "fr-FR" localized data
        /// is read according to the supplement type. An unlisted type, a missing item or an
        /// unhandled field gives an empty string, except a custom-app link, which can come back
        /// null.
        /// </summary>
        private string getDataFromPrevOrXml(Language lang, LocalizationExpanderItemViewModel field, LocalizationSupplementViewModel supplement, 
                                            ObservableCollection<LanguageToTranslate> previousInputLangToTranslateList)
        {
            string fieldData = String.Empty;

            // Matching is by exact short code; the snapshot already excludes empty entries, and
            // the emptiness test repeats that guard.
            var prelocalizedLanguageField = previousInputLangToTranslateList.FirstOrDefault(l => l.ShortCodeName == lang.ShortCodeName);
            if (prelocalizedLanguageField != null && !StringUtils.IsNullOrEmpty(prelocalizedLanguageField.FieldData))
            {
                fieldData = prelocalizedLanguageField.FieldData;
            }
            else
            {
                switch (supplement.Type)
                {
                    // ProductName and Eula both read the OEM settings for the language; the field
                    // type decides which value comes back.
                    case FeautreType.ProductName:
                    case FeautreType.Eula:
                        {
                            fieldData = LoadLocalizedUiSettingsDataField(field.Ftype, lang);
                            break;
                        }
                    case FeautreType.ContactDetails:
                        {
                            fieldData = LoadLocalizedContactDetails(field.Ftype, lang);
                            break;
                        }
                    case FeautreType.CustomApp:
                    // Backup applications are looked up in the same localized application list as
                    // custom apps, by the supplement's guid.
                    case FeautreType.BackupRestore:
                        {
                            fieldData = LoadLocalizedApplicationField(supplement.Guid, field.Ftype, lang);
                            break;
                        }
                    case FeautreType.SoftwareMonitor:
                        {
                            fieldData = LoadLocalizedSWMonitorField(supplement.Guid, field.Ftype, lang);
                            break;
                        }
                    case FeautreType.HealthCenter:
                        {
                            fieldData = LoadLocalizedPCHealthField(supplement.Guid, field.Ftype, lang);
                            break;
                        }
                }
            }
            return fieldData; 
        } 

        /// <summary>
        /// A new RelayCommand is created on every get. It has no can-execute logic and acts on the
        /// shared supplement list.
        /// </summary>
        public ICommand ExpandAllCommand
        {
            get
            {
                return new RelayCommand((param) => ExpandAll());
            }
        }
        /// <summary>
        /// This method expand all expanders even if they haven't typed content
        /// </summary>
        private static void ExpandAll()
        {
            // Every supplement and every field inside it is opened, so blank translations become
            // visible too.
            foreach (var supplement in GetSupplementList())
            {
                supplement.IsSupplementExpanded = true;
                foreach (LocalizationExpanderItemViewModel field in supplement.SupplementFieldsList)
                {
                    field.IsExpanderItemExpanded = true;
                }
            }
        }

        public ICommand CollapseAllCommand
        {
            get
            {
                return new RelayCommand((param) => CollapseAll());
            }
        }
        /// <summary>
        /// Closes only the supplement expanders. Field expanders keep their state, so reopening a
        /// supplement shows its fields as they were.
        /// </summary>
        private static void CollapseAll()
        {
            foreach (var supplement in GetSupplementList())
            {
                supplement.IsSupplementExpanded = false;
            }
        }
        /// <summary>
        /// Syncs custom and backup application supplements with the two application sources. It
        /// first removes supplements whose application disappeared, then adds one for each
        /// application not yet listed.
        /// </summary>
        private void UpdateCustomAppsStringsToLocalize()
        {
            List<ApplicationModelBase> allApplications = new List<ApplicationModelBase>();
            allApplications.AddRange(UiAllApplicationsData.CustomApps);
            allApplications.AddRange(UiCustomApplicationsData.Applications);
            // Both application lists are passed together, so a custom supplement survives while its
            // guid is in either list.
            RemoveDeadCustomAppSupplements(allApplications);
            foreach (var app in allApplications)
            {
                // Outside the SBA wizard every application is editable; inside it only reseller
                // applications are. The flag becomes the supplement's enabled state, which the
                // certificate check uses to skip disabled supplements.
                bool isResellerApp = !IsSbaWizard || app.IsResellerApp;
                // Name and description are always offered; link text and link only when the
                // application has them, non-blank after trimming. AddIfNotExist does nothing for
                // an application already listed, so its field set is fixed when it is first added.
                List<string> fields = new List<string>
                                                  { 
                                                        Resources_Wizard.BackupRestoreView_APPLICATION_NAME,
                                                        Resources_Wizard.BackupRestoreView_APPLICATION_DESCRIPTION, 
                                                  };
                if (!StringUtils.IsTrimmedStringNullOrEmpty(app.DescriptionLinkText))
                {
                    fields.Add(Resources_Wizard.BackupRestoreView_TEXT_FOR_LINK);
                }
                // A null Uri is turned into null, so the emptiness test covers both a missing link
                // and an empty one.
                if (!StringUtils.IsTrimmedStringNullOrEmpty(app.DescriptionLinkUri == null ? null : app.DescriptionLinkUri.ToString()))
                {
                    fields.Add(Resources_Wizard.LocalizationDetailsViewModel_UpdateCustomAppsStringsToLocalize_Link_to_web_page);
                }
                AddIfNotExist(app.ApplicationName,
                              app.IsBackUp ? FeautreType.BackupRestore : FeautreType.CustomApp,
                              fields,
                              app.Guid,
                              isResellerApp);
            }
        }

        /// <summary>
        /// Reads the software-monitor list stored for the language and picks the entry by guid.
        /// Only the service-name field gets a value, the entry's application name; the process-name
        /// field and every other type stay empty.
        /// </summary>
        private static string LoadLocalizedSWMonitorField(Guid SwGuid, Utils.FieldType fieldType, Language lang)
        {
            string fieldData = string.Empty;

            // The localized list is loaded on every call, that is, once per field and language
            // during a rebuild.
            var sw = NonIntelSoftwareMonitorData.LoadLocalizedSwMonitor(lang.ShortCodeName).FirstOrDefault(app => app.Guid == SwGuid);
            if (sw != null)
            {
                switch (fieldType)
                {
                    case Utils.FieldType.SoftwareMonitorProcessName:
                        {

                            break;
                        }
                    case Utils.FieldType.SoftwareMonitorServiceName:
                        {
                            fieldData = sw.ApplicationName;
                            break;
                        }
                }
            }
            return fieldData;
        }

        /// <summary>
        /// Same lookup for health-center tasks. Only the task name is localized; every other field
        /// type returns an empty string, as does a task missing from that language's list.
        /// </summary>
        private static string LoadLocalizedPCHealthField(Guid taskGuid, Utils.FieldType fieldType, Language lang)
        {
            string fieldData = string.Empty;

            var hc = NonIntelHealthCenterUiData.LoadLocalizedHealthCenterTasks(lang.ShortCodeName).FirstOrDefault(app => app.Guid == taskGuid);
            if (hc != null)
            {
                switch (fieldType)
                {
                    case Utils.FieldType.HealthCenterName:
                        {
                            fieldData = hc.Name;
                            break;
                        }
                }
            }
            return fieldData;
        }

        /// <summary>
        /// Finds the application by guid in the localized application list and returns the property
        /// that matches the field type. The link comes back in its string form, or null when the
        /// application has no link.
        /// </summary>
        private static string LoadLocalizedApplicationField(Guid applicationGuid, Utils.FieldType fieldType, Language lang)
        {
            string fieldData = string.Empty;

            var app = UiAllApplicationsData.LoadLocalizedNonIntelApp(lang.ShortCodeName).FirstOrDefault(application => application.Guid == applicationGuid);
            if (app != null)
            {
                switch (fieldType)
                {
                    case Utils.FieldType.CustomAppName:
                        {
                            fieldData = app.ApplicationName;
                            break;
                        }
                    case Utils.FieldType.CustomAppDescriptionLink:
                        {
                            fieldData = app.DescriptionLinkUri == null ? null : app.DescriptionLinkUri.ToString();
                            break;
                        }
                    case Utils.FieldType.CustomAppDescription:
                        {
                            fieldData = app.Description;
                            break;
                        }
                    case Utils.FieldType.CustomAppLaunchCommandArguments:
                        {
                            fieldData = app.LaunchCommandArguments;
                            break;
                        }
                    case Utils.FieldType.CustomAppDescriptionLinkText:
                        {
                            fieldData = app.DescriptionLinkText;
                            break;
                        }
                }
            }
            return fieldData;
        }

        /// <summary>
        /// Chooses the settings source by who owns the contact details. Reseller details win when
        /// they have a non-blank company name; otherwise OEM details are used under the same test.
        /// If neither has a company name, every field comes back empty.
        /// </summary>
        private string LoadLocalizedContactDetails(Utils.FieldType fieldType, Language lang)
        {
            string fieldData = string.Empty;
            Common.Configuration.ContactDetails details = null;
            // Try to get the localized details, if this is a reseller
            if (ResellerUiSettingsData.ContactDetails != null && !StringUtils.IsTrimmedStringNullOrEmpty(ResellerUiSettingsData.ContactDetails.CompanyName))
            {
                // The path is the application data folder plus a file name from the message table,
                // loaded in its variant for the requested short code.
                details = XmlFile<ResellerUiSettingsData>.LoadSpecificLocal(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.ResellerUiSettingsDataXmlFileName), lang: lang.ShortCodeName).ContactDetails;
            }
            // Try to get the localized details, if this is an OEM
            else if (ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails != null && !StringUtils.IsTrimmedStringNullOrEmpty(ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.CompanyName))
            {
                details = XmlFile<UiSettingsData>.LoadSpecificLocal(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataXmlFileName), lang: lang.ShortCodeName).ContactDetails;
            }

            if (details != null)
            {
                switch (fieldType)
                {
                    case Utils.FieldType.CompanyName:
                        {
                            fieldData = details.CompanyName;
                            break;
                        }
                    case Utils.FieldType.SupportNumber:
                        {
                            fieldData = details.SupportPhoneNumber;
                            break;
                        }
                    case Utils.FieldType.CompanyMailingAddress:
                        {
                            fieldData = details.CompanyMailingAddress;
                            break;
                        }
                    case Utils.FieldType.SupportEmail:
                        {
                            fieldData = details.SupportEmail;
                            break;
                        }
                    case Utils.FieldType.CompanyWebpage:
                        {
                            fieldData = details.CompanyWebsite;
                            break;
                        }
                }
            }
            return fieldData;
        }

        /// <summary>
        /// Reads the OEM settings for the language and returns the license text or the product
        /// name. Values are taken only when the loaded model has contact details; otherwise both
        /// come back empty.
        /// </summary>
        private static string LoadLocalizedUiSettingsDataField(Utils.FieldType fieldType, Language lang)
        {
            string fieldData = string.Empty;
            var model = XmlFile<UiSettingsData>.LoadSpecificLocal(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataXmlFileName), lang: lang.ShortCodeName);
            if (model.ContactDetails != null)
            {
                switch (fieldType)
                {
                    case Utils.FieldType.EulaText:
                        {
                            fieldData = model.LicenseAgreement;
                            break;
                        }
                    case Utils.FieldType.ProductDescription:
                        {
                            fieldData = model.ProductName;
                            break;
                        }
                }
            }
            return fieldData;
        }


        /// <summary>
        /// Health-center tasks come from two sources, combined so that removal keeps any supplement
        /// whose guid is in either. Each task gets a single field, its name.
        /// </summary>
        private void UpdatePcHealthStringsToLocalize()
        {
            List<HealthCenterConfigurationItem> allHealthCenterTasks = new List<HealthCenterConfigurationItem>();
            allHealthCenterTasks.AddRange(NonIntelHealthCenterTasksUiData.HealthCenterTasks);
            allHealthCenterTasks.AddRange(NewHealthCenterUiData.HealthCenterTasks);
            RemoveDeadHealthSupplements(allHealthCenterTasks);
            foreach (var task in allHealthCenterTasks)
            {
                // Same enabled rule as for applications: everything outside the SBA wizard, only
                // reseller tasks inside it.
                bool isResellerTask = !IsSbaWizard || task.IsResellerTask;
                List<string> fields = new List<string>
                                                  { 
                                                        Resources_Wizard.HealthCenterView_HEALTH_CENTER_TASKS
                                                  };
                AddIfNotExist(task.Name, FeautreType.HealthCenter, fields, task.Guid, isResellerTask);

            }
        }

        /// <summary>
        /// Same pattern for software-monitor entries: remove supplements whose guid is gone, then
        /// add one per entry with a single process/service-name field.
        /// </summary>
        private void UpdateSoftwareMonitorStringsToLocalize()
        {
            List<SoftwareData> allList = new List<SoftwareData>();
            allList.AddRange(NonIntelSoftwareMonitor.SoftwareData);
            allList.AddRange(NewSoftwareMonitorData.SoftwareData);
            RemoveDeadSoftwareSupplements(allList);
            foreach (var software in allList)
            {
                bool isResellerTask = !IsSbaWizard || software.IsResellerTask;
                List<string> fields = new List<string>
                                                  { 
                                                        Resources_Wizard.LocalizationDetailsViewModel_UpdateSoftwareMonitorStringsToLocalize_PROCESS__SERVICE_NAME
                                                  };

                AddIfNotExist(software.ApplicationName, FeautreType.SoftwareMonitor, fields, software.Guid, isResellerTask);

            }

        }

        /// <summary>
        /// Custom apps are matched by guid, backup supplements by name. GetTypedSupplements returns
        /// copies in a separate collection, so removing from the shared list inside the loop does
        /// not disturb the enumeration.
        /// </summary>
        private void RemoveDeadCustomAppSupplements(List<ApplicationModelBase> list)
        {
            if (list == null) return;
            var deadSuppelemts = GetTypedSupplements(FeautreType.CustomApp);
            foreach (var supplElement in deadSuppelemts)
            {
                if (!list.Any(e => e.Guid == supplElement.Guid))
                {
                    RemoveIfExist(supplElement.Guid, FeautreType.CustomApp);
                }
            }

            // Only the first backup supplement is checked. It is compared by its ActualName
            // against application names, not by guid, so renaming the backup application makes the
            // old supplement count as gone.
            var backupSupplement = GetTypedSupplements(FeautreType.BackupRestore);
            if (backupSupplement != null && backupSupplement.Any())
            {
                if (!list.Any(e => e.ApplicationName == backupSupplement.ElementAt(0).ActualName))
                {
                    RemoveIfExist(backupSupplement.ElementAt(0).Guid, FeautreType.BackupRestore);
                }
            }
        }

        /// <summary>
        /// Removes software-monitor supplements whose guid is in neither source list; a null list
        /// leaves everything in place.
        /// </summary>
        private void RemoveDeadSoftwareSupplements(List<SoftwareData> list)
        {
            if (list == null) return;
            var deadSuppelemts = GetTypedSupplements(FeautreType.SoftwareMonitor);
            foreach (var supplElement in deadSuppelemts)
            {
                if (!list.Any(e => e.Guid == supplElement.Guid))
                {
                    RemoveIfExist(supplElement.Guid, FeautreType.SoftwareMonitor);
                }
            }
        }

        /// <summary>
        /// Removes health-center supplements whose guid is in neither source list; a null list
        /// leaves everything in place.
        /// </summary>
        private void RemoveDeadHealthSupplements(List<HealthCenterConfigurationItem> list)
        {
            if (list == null) return;
            var deadSuppelemts = GetTypedSupplements(FeautreType.HealthCenter);
            foreach (var supplElement in deadSuppelemts)
            {
                if (!list.Any(e => e.Guid == supplElement.Guid))
                {
                    RemoveIfExist(supplElement.Guid, FeautreType.HealthCenter);
                }
            }
        }

        /// <summary>
        /// Returns new supplement objects built from name, type, actual name, guid and enabled
        /// flag, with no fields passed. They serve only as lookup keys for removal and are never
        /// added to the list.
        /// </summary>
        private IEnumerable<LocalizationSupplementViewModel> GetTypedSupplements(FeautreType type)
        {
            var res = new ObservableCollection<LocalizationSupplementViewModel>();
            foreach (var item in _supplementsList.Where(e => e.Type == type))
            {
                res.Add(new LocalizationSupplementViewModel(item.Name, item.Type, null, item.ActualName, item.Guid,item.IsSupplementEnabled));
            }
            return res;
        }
       
        /// <summary>
        /// The license supplement exists only while OEM settings are loaded, the license was
        /// changed on its page and a product name is set. Failing any of these removes it, so
        /// unchanged license text is not offered for translation.
        /// </summary>
        private void UpdateEulaStringToLocalize()
        {
            if (ConfigurationWizardViewModelBase.UiSettingsData == null || !LicenseAgreementViewModel.EulaChanged || 
                StringUtils.IsTrimmedStringNullOrEmpty(ConfigurationWizardViewModelBase.UiSettingsData.ProductName))
            {
                RemoveIfExist(Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT, FeautreType.Eula);                
                return;
            }
            List<string> fields = new List<string>
                                          { 
                                              Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT, 
                                          };
            // if the product name or license agreement came out empty then NOT adding the corresponding expanders to SupplementsList
            AddIfNotExist(Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT, FeautreType.Eula, fields, Guid.Empty); 
        }

        /// <summary>
        /// The product-name supplement exists only while OEM settings are loaded and the product
        /// name is non-blank; otherwise any existing one is removed.
        /// </summary>
        private void UpdateProductNameStringToLocalize()
        {
            string productNameString = Resources_Wizard.LocalizationDetailsViewModel_UpdateProductNameStringToLocalize_PRODUCT_NAME; 
            if (ConfigurationWizardViewModelBase.UiSettingsData == null || StringUtils.IsTrimmedStringNullOrEmpty(ConfigurationWizardViewModelBase.UiSettingsData.ProductName))
            {
                RemoveIfExist(Resources_Wizard.LocalizationDetailsViewModel_UpdateProductNameStringToLocalize_PRODUCT_NAME, FeautreType.ProductName);               
                return;
            }
            List<string> fields = new List<string>
                                          { 
                                              Resources_Wizard.LocalizationDetailsViewModel_UpdateProductNameStringToLocalize_PRODUCT_NAME, 
                                          };
            // if the product name or license agreement came out empty then NOT adding the corresponding expanders to SupplementsList
            AddIfNotExist(productNameString, FeautreType.ProductName, fields, Guid.Empty); 
        }

        /// <summary>
        /// Builds the wanted field list from the given details: company name and support phone
        /// numbers always; email, website and mailing address only when non-blank. The details must
        /// not be null, since their properties are read directly. AddIfNotExist then creates the
        /// supplement or syncs an existing one to exactly this list.
        /// </summary>
        private void UpdateContactDetailsStringsToLocalize(Common.Configuration.ContactDetails details)
        {
            string contactDetailsString = LocalizationSupplementViewModel.GetTypeDisplayName(FeautreType.ContactDetails);
            List<string> fields = new List<string>
                                        {
                                            Resources_Wizard.ContactDetailsView_COMPANY_NAME,
                                            Resources_Wizard.ContactDetailsView_SUPPORT_PHONE_NUMBERS
                                        };
            if (!StringUtils.IsTrimmedStringNullOrEmpty(details.SupportEmail))
            {
                fields.Add(Resources_Wizard.ContactDetailsView_SUPPORT_EMAIL);
            }
            if (!StringUtils.IsTrimmedStringNullOrEmpty(details.CompanyWebsite))
            {
                fields.Add(Resources_Wizard.ContactDetailsView_COMPANY_WEBSITE);
            }
            if (!StringUtils.IsTrimmedStringNullOrEmpty(details.CompanyMailingAddress))
            {
                fields.Add(Resources_Wizard.LocalizationDetailsViewModel_UpdateContactDetailsStringsToLocalize_COMPNY_MAILING_ADDRESS);
            }

            // this creates either the new "empty" expander or adds fields to existing expander and NOT adding already existing fields
            AddIfNotExist(contactDetailsString, FeautreType.ContactDetails, fields, Guid.Empty);
        }

        /// <summary>
        /// Per-item types (custom app, backup, health center, software monitor) get the type's
        /// display name appended to the header in parentheses. They are matched by header, guid and
        /// type, so two apps with the same name but different guids both appear. Product name,
        /// license and contact details are matched by header and type only. Only contact details
        /// reconcile the fields of an existing supplement; every other existing supplement is left
        /// as it is.
        /// </summary>
        private void AddIfNotExist(string expanderHeaderToAdd, FeautreType type, IEnumerable<string> fields, Guid guid, bool isEnabled = true)
        {
            string fullExpander = expanderHeaderToAdd;
            if (type == FeautreType.CustomApp || type == FeautreType.BackupRestore || type == FeautreType.HealthCenter || type == FeautreType.SoftwareMonitor)
                fullExpander += " (" + LocalizationSupplementViewModel.GetTypeDisplayName(type) + ")";

            if (type == FeautreType.CustomApp || type == FeautreType.BackupRestore || type == FeautreType.HealthCenter || type == FeautreType.SoftwareMonitor)
            {
                if (!_supplementsList.Contains(e => e.Name == fullExpander && e.Guid == guid && e.Type == type))
                    _supplementsList.Add(new LocalizationSupplementViewModel(fullExpander, type, fields, expanderHeaderToAdd, guid, isEnabled));
            }
            else if (!_supplementsList.Contains(e => e.Name == fullExpander && e.Type == type))
                _supplementsList.Add(new LocalizationSupplementViewModel(fullExpander, type, fields, expanderHeaderToAdd, guid, isEnabled));
            else if (type == FeautreType.ContactDetails)
            {
                // Only the first contact-details supplement with this header is synced.
                var contactDetailsFields = _supplementsList.First(e => e.Name == fullExpander && e.Type == type).SupplementFieldsList;
                if (contactDetailsFields != null)
                {
                    //Remove deleted fields
                    var cdFields = new ObservableCollection<string>();
                    // Names are copied first, so removing from the live field collection does not
                    // break the enumeration that selects what to remove.
                    foreach (var f in contactDetailsFields)
                        cdFields.Add(f.Name);
                    // A field whose name is no longer wanted is removed. For example, clearing the
                    // support email drops its field together with any typed translations.
                    foreach (var contactFieldName in cdFields.Where(contactFieldName => fields != null && fields.All(f => f != contactFieldName)))
                        contactDetailsFields.Remove(contactDetailsFields.First(f => contactFieldName == f.Name));
                }
                if (contactDetailsFields != null)
                {
                    //Add with special field types (Phone numbers / Mailing address)
                    foreach (var field in fields.Where(f => contactDetailsFields.All(f1 => f1.Name != f)))
                    {
                        // Phone numbers and mailing address, matched ignoring case, get the
                        // contacts item view model; other fields get the plain item. New fields
                        // have no language entries until the next WhatLangUserChoseToLocalize run,
                        // which NevigationLoad performs right after this sync.
                        if (field.Equals(Resources_Wizard.ContactDetailsView_SUPPORT_PHONE_NUMBERS, StringComparison.InvariantCultureIgnoreCase) ||
                            field.Equals(Resources_Wizard.LocalizationDetailsViewModel_UpdateContactDetailsStringsToLocalize_COMPNY_MAILING_ADDRESS, StringComparison.InvariantCultureIgnoreCase))
                            contactDetailsFields.Add(new LocalizationExpanderItemContactsViewModel(field, expanderHeaderToAdd, guid));
                        else
                            contactDetailsFields.Add(new LocalizationExpanderItemViewModel(field, expanderHeaderToAdd, guid));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the header the same way as AddIfNotExist so the names match. It removes the first
        /// supplement with that header and type, and does nothing if there is none.
        /// </summary>
        private void RemoveIfExist(string expanderHeaderToRemove, FeautreType type)
        {
            string fullExpander = expanderHeaderToRemove;
            if (type == FeautreType.CustomApp || type == FeautreType.BackupRestore || type == FeautreType.HealthCenter || type == FeautreType.SoftwareMonitor)
                fullExpander += " (" + LocalizationSupplementViewModel.GetTypeDisplayName(type) + ")";

            if (_supplementsList.Contains(e => e.Name == fullExpander && e.Type == type))
                _supplementsList.Remove(_supplementsList.First(e => e.Name == fullExpander && e.Type == type));
        }

        /// <summary>
        /// Guid.Empty marks the single supplements, which are removed by header instead, so it is
        /// ignored. Otherwise a supplement with that guid and type must exist, because First throws
        /// InvalidOperationException when none matches; callers pass guids taken from the list
        /// itself.
        /// </summary>
        private void RemoveIfExist(Guid guid, FeautreType type)
        {
            if (guid == Guid.Empty) return;
            _supplementsList.Remove(_supplementsList.First(e => e.Guid == guid && e.Type == type));
        }


        /// <summary>
        /// Sets LocalizationRequireCert when any enabled contact-detail, health-center,
        /// software-monitor, custom-app or backup supplement has a translated value that differs
        /// from the stored localized value. Product name and license are not examined, and the
        /// search stops at the first difference.
        /// </summary>
        private void CheckCertificateRequirement()
        {
            LocalizationRequireCert = false;
            // if any enabled supplement feature is not translated to default (English) language it's count as a modification and the certificated is needed
            foreach (var supplement in _supplementsList.Where(sup => sup.IsSupplementEnabled))
            {
                if (supplement.Type == FeautreType.CustomApp || supplement.Type == FeautreType.BackupRestore || 
                    supplement.Type == FeautreType.HealthCenter || supplement.Type == FeautreType.ContactDetails ||
                    supplement.Type == FeautreType.SoftwareMonitor)
                {
                    foreach (var feature in supplement.SupplementFieldsList)
                    {
                        foreach (var lang in feature.Languages)
                        {
                            // need to check only translated language - not an original
                            if (lang.ShortCodeName != CultureInfo.CurrentUICulture.Name)
                            {
                                // For contact supplements, the details for this language are
                                // reloaded for every field and language, picking reseller before
                                // OEM as LoadLocalizedContactDetails does; for other supplement
                                // types they stay null.
                                Common.Configuration.ContactDetails details = null;

                                if (supplement.Type == FeautreType.ContactDetails)
                                {
                                    // Try to get the localized details, if this is a reseller
                                    if (ResellerUiSettingsData.ContactDetails != null && !StringUtils.IsTrimmedStringNullOrEmpty(ResellerUiSettingsData.ContactDetails.CompanyName))
                                    {
                                        details = XmlFile<ResellerUiSettingsData>.LoadSpecificLocal(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.ResellerUiSettingsDataXmlFileName), lang: lang.ShortCodeName).ContactDetails;
                                    }
                                    // Try to get the localized details, if this is an OEM
                                    else if (ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails != null && !StringUtils.IsTrimmedStringNullOrEmpty(ConfigurationWizardViewModelBase.UiSettingsData.ContactDetails.CompanyName))
                                    {
                                        details = XmlFile<UiSettingsData>.LoadSpecificLocal(GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataXmlFileName), lang: lang.ShortCodeName).ContactDetails;
                                    }
                                }

                                switch (feature.Ftype)
                                {
                                    // Phone and webpage count only when the text differs ignoring
                                    // case and also contains a web site. For example, a translated
                                    // phone field now holding a web address counts, while a
                                    // plainly changed number does not.
                                    case Utils.FieldType.SupportNumber:
                                        {
                                            if (details != null && !details.SupportPhoneNumber.Equals(lang.FieldData, StringComparison.InvariantCultureIgnoreCase) &&
                                                WindowsUtils.IsTextContainWebSite(lang.FieldData))
                                            {
                                                LocalizationRequireCert = true;
                                                return;
                                            }
                                            break;
                                        }
                                    case Utils.FieldType.CompanyWebpage:
                                        {
                                            if (details != null && !details.CompanyWebsite.Equals(lang.FieldData, StringComparison.InvariantCultureIgnoreCase) &&
                                                WindowsUtils.IsTextContainWebSite(lang.FieldData))
                                            {
                                                LocalizationRequireCert = true;
                                                return;
                                            }
                                            break;
                                        }
                                    // Health-center names and service names are compared exactly
                                    // with the stored localized name. An item missing from that
                                    // language's list never counts.
                                    case Utils.FieldType.HealthCenterName:
                                        {
                                            var hc = NonIntelHealthCenterUiData.LoadLocalizedHealthCenterTasks(lang.ShortCodeName).FirstOrDefault(app => app.Guid == feature.Guid);
                                            if (hc != null && !lang.FieldData.Equals(hc.Name))
                                            {
                                                LocalizationRequireCert = true;
                                                return;
                                            }
                                            break;
                                        }
                                    case Utils.FieldType.SoftwareMonitorServiceName:
                                        {
                                            var sw = NonIntelSoftwareMonitorData.LoadLocalizedSwMonitor(lang.ShortCodeName).FirstOrDefault(app => app.Guid == feature.Guid);
                                            if (sw != null && !lang.FieldData.Equals(sw.ApplicationName))
                                            {
                                                LocalizationRequireCert = true;
                                                return;
                                            }
                                            break;
                                        }
                                    // Custom-app and backup fields are compared exactly, so a
                                    // change only in letter case already counts.
                                    case Utils.FieldType.CustomAppName:
                                    case Utils.FieldType.CustomAppDescriptionLink:
                                    case Utils.FieldType.CustomAppDescription:
                                    case Utils.FieldType.CustomAppDescriptionLinkText:
                                    case Utils.FieldType.CustomAppLaunchCommandArguments:
                                        {
                                            // get the specific app so we can compare the data
                                            var app = UiAllApplicationsData.LoadLocalizedNonIntelApp(lang.ShortCodeName).FirstOrDefault(application => application.Guid == feature.Guid);

                                            if (app != null)
                                            {
                                                switch (feature.Ftype)
                                                {
                                                    case Utils.FieldType.CustomAppName:
                                                        {
                                                            if (!lang.FieldData.Equals(app.ApplicationName))
                                                            {
                                                                LocalizationRequireCert = true;
                                                            }
                                                            break;
                                                        }
                                                    case Utils.FieldType.CustomAppDescriptionLink:
                                                        {
                                                            // The link is compared as text, like the other fields.
                                                            if (!lang.FieldData.Equals(app.DescriptionLinkUri == null ? null : app.DescriptionLinkUri.ToString()))
                                                            {
                                                                LocalizationRequireCert = true;
                                                            }
                                                            break;
                                                        }
                                                    case Utils.FieldType.CustomAppDescription:
                                                        {
                                                            if (!lang.FieldData.Equals(app.Description))
                                                            {
                                                                LocalizationRequireCert = true;
                                                            }
                                                            break;
                                                        }

                                                    case Utils.FieldType.CustomAppLaunchCommandArguments:
                                                        {
                                                            if (!lang.FieldData.Equals(app.LaunchCommandArguments))
                                                            {
                                                                LocalizationRequireCert = true;
                                                            }
                                                            break;
                                                        }
                                                    case Utils.FieldType.CustomAppDescriptionLinkText:
                                                        {
                                                            if (!lang.FieldData.Equals(app.DescriptionLinkText))
                                                            {
                                                                LocalizationRequireCert = true;
                                                            }
                                                            break;
                                                        }
                                                }
                                                // if a changed value was found we can stop searching
                                                if (LocalizationRequireCert)
                                                {
                                                    return;
                                                }
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first clears error markers on enabled supplements. The second
        /// scans every supplement, enabled or not, and checks every language except the one whose
        /// code equals CultureInfo.CurrentUICulture.Name. Text that fails ValidateAndCheckContent
        /// sets the error flag and marks and expands the supplement, field and language.
        /// </summary>
        private void CleanAllErrorsAndWarningsAndCheckForThemAgain()
        {
            foreach (var supplement in _supplementsList.Where(sup => sup.IsSupplementEnabled))
            {
                foreach (var field in supplement.SupplementFieldsList)
                {
                    foreach (var lang in field.Languages)
                    {
                        // update UI according to INPUT warnings
                        supplement.SupplementHasErrors = false;
                        field.ExpanderItemHasErrors = false;
                        lang.LanguageInExpanderHasErrors = false;
                        lang.ValidationFieldInvalid = false;
                    }
                }
            }
            // update next page according to INPUT warnings
            _foundInvalidValueError = false;
            _foundEmptyFieldsWarning = false;

            foreach (var supplement in _supplementsList)
            {
                foreach (var field in supplement.SupplementFieldsList)
                {
                    foreach (var lang in field.Languages)
                    {
                        // need to check only translated language - not an original
                        if (lang.ShortCodeName != CultureInfo.CurrentUICulture.Name)
                        {
                            _foundLocalInvalidValueError = false;
                            // Blank entries are not validated, so an empty field of any format
                            // produces only the warning and no marker.
                            if (StringUtils.IsTrimmedStringNullOrEmpty(lang.FieldData))
                            {
                                _foundEmptyFieldsWarning = true;
                            }
                            else if (!lang.ValidateAndCheckContent(lang.FieldData))
                            {
                                _foundLocalInvalidValueError = true;
                                _foundInvalidValueError = true;
                            }

                            if (_foundLocalInvalidValueError)
                            {
                                supplement.SupplementHasErrors = true;
                                supplement.IsSupplementExpanded = true;
                                field.ExpanderItemHasErrors = true;
                                field.IsExpanderItemExpanded = true;
                                lang.LanguageInExpanderHasErrors = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skipped entirely when no language besides the current one is checked. Invalid values
        /// show an error and cancel navigation. Blank translations ask the user and cancel unless
        /// the answer is yes. The answer is read right after WizardWarnConfirm returns, so the
        /// cancel applies only if its callback has run by then.
        /// </summary>
        private void LocalizationDetailsViewModelValidation(object sender, CancelEventArgs e)
        {
            //Skip Validation if the only language selected is English so no translations are needed, 
            // or if the user doesn't select any language
            if (NotOnlyDefaultLanguageIsChosen)
            {
                try
                {
                    CleanAllErrorsAndWarningsAndCheckForThemAgain();
                    if (_foundInvalidValueError)
                    {
                        MessageBoxView.WizardError(Resources_Wizard.LocalizationDetailsViewModel__someFieldAreInvalid_Some_fields_have_invalid_arguments__Please_fix_them_before_proceeding_);
                        e.Cancel = true;
                    }
                    else if (_foundEmptyFieldsWarning)
                    {
                        bool result = true;
                        MessageBoxView.WizardWarnConfirm(Resources_Wizard.LocalizationDetails_SomeFieldsNotTranslated, msgResult => { if (msgResult == null || msgResult == false) result = false; });
                        if (!result)
                        {
                            e.Cancel = true;
                        }
                    }

                    // check and apply the language cert requiremnet 
                    CheckCertificateRequirement();

                    #region save aditional languages in UiSettingsXml
                    // should be after all other validations
                    List<String> langList = new List<string>();
                    // The certificate check and this save run even when navigation was just
                    // cancelled, so the stored list always mirrors the checked boxes, including
                    // the current language when it is checked.
                    langList.AddRange(LocalizationViewModel.Languages.Where(lang => lang.IsChecked).Select(lang => lang.ShortCodeName));
                    // The OEM wizard writes the OEM settings; any other wizard writes the reseller
                    // settings.
                    if (IsOemWizard)
                    {
                        ConfigurationWizardViewModelBase.UiSettingsData.Languages = langList;
                    }
                    else
                    {
                        ResellerUiSettingsData.Languages = langList;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Any exception from the checks or the save is shown, logged and cancels
                    // navigation, keeping the user on the page.
                    MessageBoxView.WizardError(ex.Message);
                    SbaLogger.Instance.Error(ex);
                    e.Cancel = true;
                }
            }
        }
    }
}
