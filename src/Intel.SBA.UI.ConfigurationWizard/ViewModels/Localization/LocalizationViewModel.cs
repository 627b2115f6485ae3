/*
 * Backs the localization step, where the user picks which UI languages to include. All of its
 * state is static: each constructor call rebuilds the code-to-name map and the Languages list. The
 * current UI culture comes first, checked and marked default, followed by the remaining cultures
 * sorted by display name. NevigationLoad applies the saved language selection from OEM or reseller
 * settings once. The select-all and clear-all commands change the check marks on that shared list.
 */
namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Intel.SBA.Common.UI;
    using Intel.SBA.UI.ConfigurationWizard.Internal;
    using Intel.SBA.UI.ConfigurationWizard.ViewModels.Shell;

    /// <summary>
    /// Localization View model
    /// </summary>
    [Feature]
    internal class LocalizationViewModel : FeatureViewModel
    {
        /// <summary>
        /// Maps a culture code to its display name. Every constructor call reassigns it, and it is
        /// extended with the current UI culture when that culture is not among the fixed codes.
        /// </summary>
        public static Dictionary<string, string> CodesToFullNameLanguages;

        /// <summary>
        /// This flag is static, so once any instance has applied the saved settings, every later
        /// load skips that step.
        /// </summary>
        private static bool _wasLoaded = false;
        private static ObservableCollection<Language> _languages;

        /// <summary>
        /// CTOR
        /// </summary>
        public LocalizationViewModel()
        {
            // Sixteen fixed culture codes, each paired with a localized resource name.
            CodesToFullNameLanguages = new Dictionary<string, string>() 
            {
                 {"ja-JP",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Japanese},
                 {"fr-FR",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_French},
                 {"de-DE",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_German},
                 {"id-ID",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Indonesian},
                 {"zh-CN",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Chinese__China_},
                 {"ru-RU",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Russian},
                 {"zh-HK",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Chinese__Hong_Kong_},
                 {"zh-TW",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Chinese__Taiwan_},
                 {"it-IT",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Italian},
                 {"ko-KR",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Korean},
                 {"pl-PL",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Polish},
                 {"pt-BR",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Portuguese},
                 {"es-ES",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Spanish},
                 {"en-US",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_English},
                 {"th-TH",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Thai},
                 {"tr-TR",Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_Turkish}
            };

            Name = Properties.Resources_Wizard.LocalizationViewModel_LocalizationViewModel_LOCALIZATION;
            AvailableEdition = Product.All;
            _languages = new ObservableCollection<Language>();
            // A UI culture outside the keys above is offered under its own display name.
            var currentCultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;
            if (!CodesToFullNameLanguages.ContainsKey(currentCultureName))
            {
                CodesToFullNameLanguages.Add(currentCultureName, System.Globalization.CultureInfo.CurrentUICulture.DisplayName);
            }
            var currentLanguage = CodesToFullNameLanguages[currentCultureName];
            // The default language is also exposed statically as CurrentLanguage and is placed
            // first in the list.
            CurrentLanguage = new Language { ShortCodeName = currentCultureName, Name = currentLanguage, IsChecked = true, IsDefault = true };
            _languages.Add(CurrentLanguage);

            var languages = new ObservableCollection<Language>();
            foreach (var lang in CodesToFullNameLanguages.Keys)
            {
                languages.Add(new Language { ShortCodeName = lang, Name = CodesToFullNameLanguages[lang], IsChecked = false, IsDefault = false });
            }

            // Sorting uses the display strings, so the order follows the language names as shown
            // in the UI, not the culture codes.
            languages.Sort();
            foreach (var language in languages)
            {
                // The current culture is skipped here because it already sits at the top. For
                // example, with fr-FR the list is French first, then the other cultures
                // alphabetically with French left out.
                if (language.ShortCodeName != currentCultureName)
                {
                    _languages.Add(language);
                }
            }
        }

        /// <summary>
        /// Update the current checked languages
        /// </summary>
        internal override void NevigationLoad(ShellViewModel svw)
        {
            if (_wasLoaded)
            {
                return;
            }

            // OEM and reseller wizards keep separate saved language lists.
            var uiLanguages = IsOemWizard ? UiSettingsData.Languages : ResellerUiSettingsData.Languages;

            // An empty saved list leaves the constructor's state untouched, where only the current
            // culture is checked.
            if (uiLanguages.Count > 0)
            {
                foreach (var lang in Languages)
                {
                    // Each entry, the default one included, is checked only if its code appears in
                    // the saved list. A saved list without the current culture therefore unchecks
                    // it.
                    lang.IsChecked = uiLanguages.Any(l => l == lang.ShortCodeName);
                }
            }

            _wasLoaded = true;
        }

        /// <summary>
        /// List of languages
        /// </summary>
        public static ObservableCollection<Language> Languages
        {
            get
            {
                return _languages;
            }
        }

        /// <summary>
        /// The current language in the QA box
        /// </summary>
        public static Language CurrentLanguage
        {
            get;
            set;
        }

        /// <summary>
        /// Select all languages
        /// </summary>
        public ICommand SelectAllCommand
        {
            get
            {
                // Each read returns a new RelayCommand that acts on the static list.
                return new RelayCommand(param => SelectAll());
            }
        }

        /// <summary>
        /// Check all languages
        /// </summary>
        private static void SelectAll()
        {
            foreach (var lang in _languages)
            {
                lang.IsChecked = true;
            }
        }

        /// <summary>
        /// Clear all languages
        /// </summary>
        public ICommand ClearAllCommand
        {
            get
            {
                return new RelayCommand(param => ClearAll());
            }
        }

        /// <summary>
        /// Clear all languages, except for the default one
        /// </summary>
        private static void ClearAll()
        {
            foreach (var lang in _languages)
            {
                // The default language keeps whatever check state it already has.
                if (!lang.IsDefault)
                {
                    lang.IsChecked = false;
                }
            }
        }
    }
}
