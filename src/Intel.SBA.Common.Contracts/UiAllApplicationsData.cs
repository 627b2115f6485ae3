using System;
using System.Collections.Generic;
using System.Linq;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Utils;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// Every application tile and their order (UiApplicationsOrder.xml), with the tiles that OEMs
    /// and resellers added, read from the other UiApplications….xml files of the data folder.
    /// </summary>
    public class UiAllApplicationsData : XmlFile<UiAllApplicationsData>
    {
        private static List<ApplicationModelBase> _customApps = new List<ApplicationModelBase>();

        public UiAllApplicationsData()
        {
            AllApplications = new List<ApplicationModelBase>();
            ApplicationsPriority = new List<ApplicationPriority>();
        }

        /// <summary>True: LoadOrder reads the default files; false: those of the current UI language.</summary>
        public static bool LoadDefaultFile { get; set; }

        protected override string DefaultFileName
        {
            get { return LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiApplications) + "Order.xml"; }
        }

        public List<ApplicationModelBase> AllApplications { get; set; }

        public List<ApplicationPriority> ApplicationsPriority { get; set; }

        /// <summary>The tiles of the OEM's and resellers' files.</summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<ApplicationModelBase> NonIntelApps { get; private set; }

        /// <summary>The non-Intel tiles that are not installed with the product (custom and backup applications).</summary>
        [System.Xml.Serialization.XmlIgnore]
        public static List<ApplicationModelBase> CustomApps
        {
            get { return _customApps; }
            private set { _customApps = value; }
        }

        public static UiAllApplicationsData LoadOrder()
        {
            LoadDefault = LoadDefaultFile;
            UiAllApplicationsData data = Load();
            string language = LoadDefaultFile ? null : System.Globalization.CultureInfo.CurrentUICulture.Name;
            data.NonIntelApps = LoadNonIntelApps(language).ToList();
            CustomApps = data.NonIntelApps.Where(app => !app.IsPreBundle).ToList();
            return data;
        }

        /// <summary>The OEM's and resellers' tiles as translated into <paramref name="lang"/>.</summary>
        public static IEnumerable<ApplicationModelBase> LoadLocalizedNonIntelApp(string lang)
        {
            return LoadNonIntelApps(lang);
        }

        /// <summary>Replaces the tile with the application's Guid, or adds it.</summary>
        public void UpdateAllApplications(ApplicationModelBase application)
        {
            int index = AllApplications.FindIndex(app => app != null && app.Guid == application.Guid);
            if (index < 0)
            {
                AllApplications.Add(application);
            }
            else
            {
                AllApplications[index] = application;
            }
        }

        public void RemoveIfExistFromAllApplications(Guid guid)
        {
            AllApplications.RemoveAll(app => app != null && app.Guid == guid);
        }

        public void RemoveIfExistFromAllApplications(string applicationName)
        {
            AllApplications.RemoveAll(app => app != null && app.ApplicationName == applicationName);
        }

        private static IEnumerable<ApplicationModelBase> LoadNonIntelApps(string lang)
        {
            string prefix = LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiApplications);
            return UiApplicationsData.LoadAll(prefix, lang, prefix + LocalizedMessages.GetMessage(NonLocalizedMessagesId.Product), new UiAllApplicationsData().DefaultFileName)
                .SelectMany(file => file.Applications)
                .ToList();
        }
    }
}
