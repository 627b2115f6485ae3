/*
 * Reads reseller UI settings for each supported language from the application data folder, chooses
 * which entry to keep per language, and stores the chosen ones as serialized strings in the shared
 * AllResellerUiSettingsData, which GetResellerUiSettingsData reads by language code.
 * LoadResellerUiSettingsData drives the flow: GetAllLocalizedUiSettings loads and signature-checks
 * the file for each language, LoadAllUiSettings picks between that fresh data and a previously
 * stored trusted copy, and the service data is then saved. Load failures are logged and swallowed.
 */
namespace Intel.SBA.ServiceManager.Service
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    using Intel.SBA.Common;
    using Intel.SBA.Common.Configuration;
    using Intel.SBA.ConfigurationData;
    using Intel.SBA.IsvSdk.Common;
    using Intel.SBA.ServiceManager.Common;
    using Intel.SBA.ServiceManager.Common.Contracts;
    using Intel.SBA.ServiceManager.Tools;
    using Intel.SBA.Utils;

    using XmlDictionary = Intel.SBA.IsvSdk.Common.XmlSerializableDictionary<string, string>;

    [Export(typeof(IResellerUiSettingsConfigurationManager))]
    internal class ResellerUiSettingsConfigurationManager : IResellerUiSettingsConfigurationManager
    {
        public static string IntelDictionaryKey = "intel";

        private readonly AllResellerUiSettingsData _allUiSettingsData;

        private readonly IServiceData _serviceData;

        [ImportingConstructor]
        public ResellerUiSettingsConfigurationManager(AllResellerUiSettingsData allUiSettingsData, IServiceData serviceData)
        {
            this._allUiSettingsData = allUiSettingsData;
            this._serviceData = serviceData;
        }

        /// <summary>
        /// Returns the serialized settings string stored for lang; a language with no stored entry
        /// throws InvalidOperationException, which includes every language when the store is still
        /// empty.
        /// </summary>
        public string GetResellerUiSettingsData(string lang)
        {
            if (this._allUiSettingsData.AllLocalizedUiSettingsData.ContainsKey(lang))
            {
                return this._allUiSettingsData.AllLocalizedUiSettingsData[lang];
            }

            throw new InvalidOperationException("The current language doesn't exist");
        }

        /// <param name="serviceConfigured">
        /// True if the service is configured or false otherwise.
        /// </param>
        public void LoadResellerUiSettingsData(bool isAuditMode, bool serviceConfigured)
        {
            // Reloading is skipped only when the service is configured and at least one language
            // is already stored; for example, serviceConfigured true with zero stored entries
            // still reads the files.
            if (serviceConfigured && this._allUiSettingsData.AllLocalizedUiSettingsData.Count > 0)
            {
                return;
            }

            try
            {
                // get all the languages files in all config folders
                Dictionary<string, ResellerUiSettingsData> allUiSettings = GetAllLocalizedUiSettings(isAuditMode);

                this.LoadAllUiSettings(allUiSettings, isAuditMode);

                // Save is reached only if loading and selection finish without throwing; otherwise
                // the exception is logged and the caller gets no error.
                this._serviceData.Save();
            }
            catch (Exception exc)
            {
                SbaLogger.Instance.Error("An error occur while trying to load the customized applications");
                SbaLogger.Instance.Error(exc);
            }
        }

        private void LoadAllUiSettings(Dictionary<string, ResellerUiSettingsData> allUiSettings, bool isAuditMode)
        {
            // Collects one serialized entry per language and is passed to SetNewUiSettingsData
            // only after every language has been processed.
            var validUiSettingsData = new XmlDictionary();
            foreach (var item in allUiSettings)
            {
                try
                {
                    // A signed file, or any file in audit mode, is marked trusted and kept exactly
                    // as loaded.
                    if (item.Value.IsSigned == true || isAuditMode)
                    {
                        item.Value.IsTrusted = true;
                        validUiSettingsData.Add(item.Key, Serializer.SerializeObject(item.Value));
                        continue;
                    }

                    ResellerUiSettingsData localizedUnitedSettingsData = null;
                    if (this._allUiSettingsData.AllLocalizedUiSettingsData.ContainsKey(item.Key))
                    {
                        var uiSettingsData = this._allUiSettingsData.AllLocalizedUiSettingsData[item.Key];
                        if (uiSettingsData != null)
                        {
                            localizedUnitedSettingsData = (ResellerUiSettingsData)Serializer.DeserializeObject(uiSettingsData, typeof(ResellerUiSettingsData));
                        }
                    }

                    // An unsigned file gives way to a stored entry that deserializes as trusted,
                    // and that stored string is kept unchanged. For example, if "en" was stored as
                    // trusted and its file now fails the signature check, the old "en" string is
                    // kept.
                    if ((localizedUnitedSettingsData != null) && (localizedUnitedSettingsData.IsTrusted == true))
                    {
                        // The localization file is corrupted on reboot and so it has to be repaired from the previous data we recived before reboot
                        validUiSettingsData.Add(item.Key, this._allUiSettingsData.AllLocalizedUiSettingsData[item.Key]);
                        continue;
                    }

                    // For the first time (in case of reboot) for each language we should trust all the data even if its corrupted
                    validUiSettingsData.Add(item.Key, Serializer.SerializeObject(item.Value));
                }
                catch (Exception exc)
                {
                    // An exception for one language is logged and that language is left out of
                    // validUiSettingsData, while the remaining languages are still processed.
                    SbaLogger.Instance.Error(exc);
                }
            }

            this._allUiSettingsData.SetNewUiSettingsData(validUiSettingsData);
        }

        private static Dictionary<string, ResellerUiSettingsData> GetAllLocalizedUiSettings(bool isAuditMode)
        {
            var allUiSettingsData = new Dictionary<string, ResellerUiSettingsData>();

            try
            {
                var directoryInfo = new DirectoryInfo(GlobalApplicationInfo.ApplicationDataPath);
                // A missing data folder returns an empty dictionary, so LoadAllUiSettings hands an
                // empty set to SetNewUiSettingsData.
                if (!directoryInfo.Exists)
                {
                    return allUiSettingsData;
                }

                foreach (var lang in LocalizationHelper.SupportedLanguages)
                {
                    // for each localized folder get its reseller file
                    var fileName = directoryInfo.FullName + LocalizedMessages.GetMessage(NonLocalizedMessagesId.ResellerUiFleName);
                    // The file name is the same for every language, and the language is passed
                    // separately to LoadSpecificLocal. If that call throws, this default instance
                    // is still added under the language.
                    var uiSettingsData = new ResellerUiSettingsData();
                    try
                    {
                        uiSettingsData = XmlFile<ResellerUiSettingsData>.LoadSpecificLocal(fileName, XmlFileSecurity.VerifySignature, lang);
                        // IsSigned is true only when signature verification leaves the load status
                        // at Ok. In audit mode, IsTrusted is set to true regardless of the
                        // signature.
                        uiSettingsData.IsSigned = uiSettingsData.FileLoadStatus == ConfigurationFileLoadStatus.Ok;
                        uiSettingsData.IsTrusted = isAuditMode ? true : uiSettingsData.IsSigned;
                    }
                    catch (Exception exc)
                    {
                        SbaLogger.Instance.Error(exc);
                    }

                    allUiSettingsData.Add(lang, uiSettingsData);
                }
            }
            catch (Exception exc)
            {
                SbaLogger.Instance.Error(exc);
            }

            return allUiSettingsData;
        }
    }
}
