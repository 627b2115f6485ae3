/*
 * Reads each supported language's product application list as raw text into AllApplicationsData,
 * keyed by language, then saves the service data so the lists persist. The method is skipped when
 * the service is configured and lists already exist, so a configured service keeps its stored
 * lists. Otherwise the stored dictionary is replaced as a whole, so a language whose file is
 * missing or unreadable drops out of it.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Intel.SBA.Common.Configuration;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.Utils;

namespace Intel.SBA.ConfigurationData
{
    /// <summary>
    /// Loads the product's application list of each language (the file the configuration wizard
    /// writes in the language's folder) into the service's data.
    /// </summary>
    [Export(typeof(IApplicationConfigurationManager))]
    public class ApplicationConfigurationManager : IApplicationConfigurationManager
    {
        private readonly AllApplicationsData _allApplicationsData;
        private readonly IServiceData _serviceData;

        [ImportingConstructor]
        public ApplicationConfigurationManager(AllApplicationsData allApplicationsData, IServiceData serviceData)
        {
            _allApplicationsData = allApplicationsData;
            _serviceData = serviceData;
        }

        /// <summary>Skipped when the service is configured and has lists already.</summary>
        public void LoadApplicationData(bool isAuditMode, bool serviceConfigured)
        {
            if (serviceConfigured && _allApplicationsData.AllLocalizedApplicationsData.Count > 0)
            {
                return;
            }
            // The file name joins two non-localized message strings and ".xml", and a file of that
            // name is looked for in each language's folder.
            string fileName = LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiApplications) + LocalizedMessages.GetMessage(NonLocalizedMessagesId.Product) + ".xml";
            var lists = new XmlSerializableDictionary<string, string>();
            foreach (string language in LocalizationHelper.SupportedLanguages)
            {
                string file = Path.Combine(Path.Combine(GlobalApplicationInfo.ApplicationDataPath, language), fileName);
                try
                {
                    if (File.Exists(file))
                    {
                        lists.Add(language, File.ReadAllText(file));
                    }
                }
                catch (IOException e)
                {
                    // A read failure is logged and that language is left out, while the other
                    // languages still load.
                    SbaLogger.Instance.Error(e, "Failed to read the application list " + file);
                }
            }
            _allApplicationsData.AllLocalizedApplicationsData = lists;
            _serviceData.Save();
        }
    }
}
