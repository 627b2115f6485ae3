/*
 * Holds the per-language UI settings as serialized XML strings and refreshes them from the signed
 * settings files in the application data folder. LoadUiSettingsData reads the settings once for
 * each supported language, merges the result with what is already stored, replaces the stored
 * dictionary and saves the service data. Outside audit mode the merge keeps a previously trusted
 * entry when the newly read one is unsigned.
 */
namespace Intel.SBA.ServiceManager.Service
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using Intel.SBA.Common;
    using Intel.SBA.Common.Configuration;
    using Intel.SBA.ConfigurationData;
    using Intel.SBA.IsvSdk.Common;
    using Intel.SBA.ServiceManager.Common;
    using Intel.SBA.ServiceManager.Common.Contracts;
    using Intel.SBA.Utils;

    [Export(typeof(IUiSettingsConfigurationManager))]
    class UiSettingsConfigurationManager : IUiSettingsConfigurationManager
    {
        private readonly AllUiSettingsData _allUiSettingsData;
        private readonly IServiceData _serviceData;

        [ImportingConstructor]
        public UiSettingsConfigurationManager(AllUiSettingsData allUiSettingsData, IServiceData serviceData)
        {
            _allUiSettingsData = allUiSettingsData;
            _serviceData = serviceData;
        }

        public static string IntelDictionaryKey = "intel";


        /// <summary>
        /// Returns the stored XML for the language key; an unknown key throws
        /// InvalidOperationException instead of returning null.
        /// </summary>
        public string GetUiSettingsData(string lang)
        {
            if (_allUiSettingsData.AllLocalizedUiSettingsData.ContainsKey(lang))
            {
                return _allUiSettingsData.AllLocalizedUiSettingsData[lang];
            }
            throw new InvalidOperationException("The current language doesn't exist");
        }

        public void LoadUiSettingsData(bool isAuditMode, bool serviceConfigured)
        {
            // Once the service is configured and at least one language is stored, the files are
            // not read again.
            if (serviceConfigured && 
                _allUiSettingsData.AllLocalizedUiSettingsData.Count > 0)
            {
                return;
            }

            try
            {
                var allLocalizedUiSettings = GetAllLocalizedUiSettings(isAuditMode);
                LoadAllUiSettings(allLocalizedUiSettings, isAuditMode);
                _serviceData.Save();
            }
            catch (Exception e)
            {
                // A failure while reading, merging or saving is logged and not rethrown.
                SbaLogger.Instance.Error("An error occur while trying to load the customized applications");
                SbaLogger.Instance.Error(e);
            }
        }

        /// <summary>
        /// Builds a new dictionary rather than editing the stored one, so a language missing from
        /// allUiSettings, or one whose entry throws, is dropped once the dictionary is set.
        /// </summary>
        private void LoadAllUiSettings(Dictionary<string,Intel.SBA.Common.Configuration.UiSettingsData> allUiSettings, bool isAuditMode)
        {
            var dictionaryToUpdate = new XmlSerializableDictionary<string, string>();

            foreach (var item in allUiSettings)
            {
                try
                {
                    // Signed entries, and every entry in audit mode, are marked trusted and
                    // replace the stored one.
                    if ((item.Value.IsSigned.HasValue && item.Value.IsSigned.Value) || isAuditMode)
                    {
                        item.Value.IsTrusted = true;
                        dictionaryToUpdate.Add(item.Key, Serializer.SerializeObject(item.Value));

                        continue;
                    }

                    Intel.SBA.Common.Configuration.UiSettingsData currentLocal = null;
                    if (_allUiSettingsData.AllLocalizedUiSettingsData.ContainsKey(item.Key))
                    {
                        var localizedXml = _allUiSettingsData.AllLocalizedUiSettingsData[item.Key];
                        if (localizedXml != null)
                        {
                            currentLocal = (Intel.SBA.Common.Configuration.UiSettingsData)Serializer.DeserializeObject(localizedXml, typeof(Intel.SBA.Common.Configuration.UiSettingsData));
                        }
                    }
                    // An unsigned entry never overwrites a stored entry that deserializes as
                    // trusted; the stored XML string is kept unchanged.
                    if (currentLocal != null && currentLocal.IsTrusted.HasValue && currentLocal.IsTrusted.Value)
                    {
                        dictionaryToUpdate.Add(item.Key, _allUiSettingsData.AllLocalizedUiSettingsData[item.Key]);

                        continue;
                    }

                    // Otherwise the new unsigned entry is stored with the IsTrusted value it
                    // arrived with.
                    dictionaryToUpdate.Add(item.Key, Serializer.SerializeObject(item.Value));
                }
                catch (Exception e)
                {
                    SbaLogger.Instance.Error(e);
                }
            }

            _allUiSettingsData.SetNewUiSettingsData(dictionaryToUpdate);
        }

        /// <summary>
        /// Returns an empty dictionary when the application data folder does not exist, which leads
        /// to an empty stored dictionary; an error in the outer loop returns the languages read so
        /// far.
        /// </summary>
        private static Dictionary<string, Intel.SBA.Common.Configuration.UiSettingsData> GetAllLocalizedUiSettings(bool isAuditMode)
        {
            var destinationDictionary = new Dictionary<string, Intel.SBA.Common.Configuration.UiSettingsData>();

            try
            {
                var appDataPath = new DirectoryInfo(GlobalApplicationInfo.ApplicationDataPath);
                if (!appDataPath.Exists)
                {
                    return destinationDictionary;
                }

                foreach (var language in LocalizationHelper.SupportedLanguages)
                {
                    // The same file name is used for every language; only the language argument to
                    // LoadSpecificLocal differs between passes.
                    var fileName = appDataPath.FullName + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataFileName);
                    var item = new Intel.SBA.Common.Configuration.UiSettingsData();

                    try
                    {
                        item = Intel.SBA.Common.Configuration.UiSettingsData.LoadSpecificLocal(fileName, XmlFileSecurity.Signed, language);
                        // IsSigned is true only for a load status of Ok under signed-file
                        // checking; if loading throws, the default instance is stored with
                        // IsSigned unset, which LoadAllUiSettings treats as unsigned outside audit
                        // mode.
                        item.IsSigned = item.FileLoadStatus == ConfigurationFileLoadStatus.Ok;
                        item.IsTrusted = isAuditMode ? true : item.IsSigned;
                    }
                    catch (Exception e)
                    {
                        SbaLogger.Instance.Error(e);
                    }

                    destinationDictionary.Add(language, item);
                }
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e);
            }
            
            return destinationDictionary;
        }
    }
}
