/*
 * Holds all service data in one StoredData object, deserialized from ServiceData.xml in the
 * constructor and exposed piece by piece through MEF exports, so the importing parts share the
 * same instances. Parts change those objects in place and call Save to write the whole object
 * back. A missing file leaves fresh defaults with status FileNotExist, and a file that fails to
 * deserialize leaves defaults with FileCorrupted. Save and Clear lock on the data object so their
 * file access does not overlap.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common.Contracts;

namespace Intel.SBA.ConfigurationData
{
    /// <summary>
    /// The service's data, kept in ServiceData.xml in the application data folder: read when the
    /// part is made, written by Save. Each kind of data is a MEF export that the parts import.
    /// </summary>
    [Export(typeof(IServiceData))]
    public class ServiceData : IServiceData
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(StoredData));
        private readonly StoredData _data;
        /// <summary>
        /// The path is concatenated without a separator, so ApplicationDataPath must end in one.
        /// </summary>
        private readonly string _fileName = GlobalApplicationInfo.ApplicationDataPath + "ServiceData.xml";

        public ServiceData()
        {
            _data = new StoredData();
            FileLoadStatus = ConfigurationFileLoadStatus.FileNotExist;
            if (!File.Exists(_fileName))
            {
                return;
            }
            try
            {
                using (var stream = File.OpenRead(_fileName))
                {
                    // XmlSerializer reports malformed or mismatched XML as
                    // InvalidOperationException, which is caught below. In that case the
                    // assignment never happens and _data keeps its defaults.
                    _data = (StoredData)Serializer.Deserialize(stream);
                }
                FileLoadStatus = ConfigurationFileLoadStatus.Ok;
            }
            catch (System.InvalidOperationException)
            {
                FileLoadStatus = ConfigurationFileLoadStatus.FileCorrupted;
            }
        }

        public ConfigurationFileLoadStatus FileLoadStatus { get; private set; }

        [Export]
        public EnrollmentData EnrollmentData { get { return _data.EnrollmentData; } }

        [Export]
        public UpdateData UpdateData { get { return _data.UpdateData; } }

        [Export]
        public ExportImportData ExportImportData { get { return _data.ExportImportData; } }

        [Export]
        public WindowsPowerManagementData WindowsPowerManagementData { get { return _data.WindowsPowerManagementData; } }

        [Export]
        public AllUiSettingsData AllUiSettingsData { get { return _data.AllUiSettingsData; } }

        [Export]
        public AllResellerUiSettingsData AllResellerUiSettingsData { get { return _data.AllResellerUiSettingsData; } }

        [Export]
        public AllApplicationsData AllApplicationsData { get { return _data.AllApplicationsData; } }

        [Export]
        public IsvCarouselData IsvCarouselData { get { return _data.IsvCarouselData; } }

        public void Save()
        {
            lock (_data)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
                // Writing to a temporary file first means a failure while serializing leaves the
                // previous ServiceData.xml intact, and the copy then overwrites it.
                string temporary = _fileName + ".tmp";
                using (var writer = XmlWriter.Create(temporary, new XmlWriterSettings { Indent = true }))
                {
                    Serializer.Serialize(writer, _data);
                }
                File.Copy(temporary, _fileName, true);
                File.Delete(temporary);
            }
        }

        public void Clear()
        {
            lock (_data)
            {
                // Only the file is removed. The in-memory data and the exported objects keep their
                // values, and a later Save writes them again.
                File.Delete(_fileName);
            }
        }

        /// <summary>What the file holds.</summary>
        [XmlRoot("ServiceData")]
        public class StoredData
        {
            /// <summary>
            /// Each field starts as an empty object, so every export is non-null even without a
            /// file. The serializer replaces a field only when its element is present in the file.
            /// </summary>
            public EnrollmentData EnrollmentData = new EnrollmentData();
            public UpdateData UpdateData = new UpdateData();
            public ExportImportData ExportImportData = new ExportImportData();
            public WindowsPowerManagementData WindowsPowerManagementData = new WindowsPowerManagementData();
            public AllUiSettingsData AllUiSettingsData = new AllUiSettingsData();
            public AllResellerUiSettingsData AllResellerUiSettingsData = new AllResellerUiSettingsData();
            public AllApplicationsData AllApplicationsData = new AllApplicationsData();
            public IsvCarouselData IsvCarouselData = new IsvCarouselData();
        }
    }
}
