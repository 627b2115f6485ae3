/*
 * Holds the auto-update switch read from an XML file under the application data folder, loading it
 * once on first request and keeping that one instance for the life of the process.
 */
namespace Intel.SBA.ServiceManager.Service
{
    using System.Xml.Serialization; 
    using Intel.SBA.Common;
    using Intel.SBA.Common.Configuration;
    using Intel.SBA.Utils;

    [XmlRoot ("AutoUpdateData")]
    public class AutoUpdateData : XmlFile<AutoUpdateData>
    {
        private static AutoUpdateData _autoUpdateData;
        protected static string FileName = GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.AutoUpdateDataFileName);

        public AutoUpdateData()
        {
            DisableAutoUpdate = false;
        }
        
        [XmlElement("DisableAutoUpdate")]
        public bool DisableAutoUpdate { get; set; }

        public static AutoUpdateData Load()
        {
            if (_autoUpdateData == null)
            {
                _autoUpdateData = Load(FileName, XmlFileSecurity.Open);
                // Any load status other than Ok, such as a missing or unreadable file, is replaced
                // by a fresh instance, so callers see DisableAutoUpdate as false.
                if (_autoUpdateData.FileLoadStatus != ConfigurationFileLoadStatus.Ok)
                {
                    _autoUpdateData = new AutoUpdateData();
                }
            }

            return _autoUpdateData;
        }
    }
}
