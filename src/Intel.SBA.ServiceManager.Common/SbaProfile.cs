using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// A settings profile: the data of each feature, and where and by whom it was made.
    /// </summary>
    [XmlInclude(typeof(SecData))]
    [XmlInclude(typeof(ImportedAssociateData))]
    public class SbaProfile
    {
        public SbaProfile()
        {
            Apps = new List<App>();
        }

        public string HostName { get; set; }

        public bool IsManagerProfile { get; set; }

        public string SbaPlatform { get; set; }

        public string BuildVersion { get; set; }

        public int Version { get; set; }

        /// <summary>The key that signed the profile; it comes with the signature, not with the data.</summary>
        [XmlIgnore]
        public RSAParameters PublicKey { get; set; }

        public List<App> Apps { get; set; }

        public void AddApp(Guid applicationId, string name, bool isActive, object data)
        {
            Apps.Add(new App { _appID = applicationId, _appName = name, _isActive = isActive, _appData = data });
        }

        public static string Serialize(SbaProfile profile)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(SbaProfile)).Serialize(writer, profile);
                return writer.ToString();
            }
        }

        public static SbaProfile DeSerialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (SbaProfile)new XmlSerializer(typeof(SbaProfile)).Deserialize(reader);
            }
        }

        /// <summary>The data of one feature.</summary>
        public class App
        {
            public Guid _appID;
            public string _appName;
            public bool _isActive;
            public object _appData;
        }
    }

    /// <summary>How a feature stands for export or import.</summary>
    public class ExpImpAppStatus
    {
        public string Name { get; set; }

        public bool IsConfigured { get; set; }

        public bool IsActive { get; set; }
    }

    /// <summary>The associate (reseller) data that a profile may carry.</summary>
    public class ImportedAssociateData
    {
        public object MySbaAssociate { get; set; }
    }
}
