using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// A configuration object kept as an XML file. Files of another language lie in a sub-folder
    /// named after the language, beside the default file (e.g. Theme\fr-FR\UiSettings.xml).
    /// A signed file carries an enveloped XML signature with its certificate.
    /// </summary>
    public abstract class XmlFile<T> where T : XmlFile<T>, new()
    {
        /// <summary>
        /// True: Load reads the default file. False: Load reads only the file of the current UI
        /// language.
        /// </summary>
        public static bool LoadDefault
        {
            get { return _loadDefault; }
            set { _loadDefault = value; }
        }

        private static bool _loadDefault = true;

        [XmlIgnore]
        public string FullFileName { get; set; }

        [XmlIgnore]
        public ConfigurationFileLoadStatus FileLoadStatus { get; set; }

        /// <summary>The certificate that signed the loaded file, if any.</summary>
        [XmlIgnore]
        public X509Certificate2 Certificate { get; set; }

        /// <summary>The file name of this kind of data in GlobalApplicationInfo.ApplicationDataPath.</summary>
        protected virtual string DefaultFileName
        {
            get { return typeof(T).Name + ".xml"; }
        }

        /// <summary>
        /// Loads the default file (LoadDefault) or the current UI language's file; a missing or
        /// unreadable file gives a new object with its status set.
        /// </summary>
        public static T Load()
        {
            string fileName = GlobalApplicationInfo.ApplicationDataPath + new T().DefaultFileName;
            return LoadDefault
                ? Load(fileName, XmlFileSecurity.None)
                : LoadSpecificLocal(fileName, XmlFileSecurity.None, CultureInfo.CurrentUICulture.Name);
        }

        /// <summary>
        /// As Load, but null, with failure set, when the file is missing or cannot be read.
        /// </summary>
        public static T Load(out bool failure)
        {
            T data = Load();
            failure = data.FileLoadStatus != ConfigurationFileLoadStatus.Ok;
            return failure ? null : data;
        }

        /// <summary>
        /// Reads the file again as Load does; a failure gives null, or throws with throwOnFailure.
        /// </summary>
        public static T Reload(bool throwOnFailure)
        {
            bool failure;
            T data = Load(out failure);
            if (failure && throwOnFailure)
            {
                throw new InvalidOperationException("The configuration file could not be loaded: " + typeof(T).Name);
            }
            return data;
        }

        /// <summary>
        /// Loads the file of the language <paramref name="lang"/> (the default file when lang is empty).
        /// </summary>
        public static T LoadSpecificLocal(string fileName, XmlFileSecurity security = XmlFileSecurity.None, string lang = null)
        {
            return Load(LocalizedFileName(fileName, lang), security);
        }

        /// <summary>
        /// Loads a file. A missing or unreadable file gives a new object with its status and
        /// FullFileName set, so that Save writes it there.
        /// </summary>
        public static T Load(string fileName, XmlFileSecurity security)
        {
            var data = new T { FullFileName = fileName, FileLoadStatus = ConfigurationFileLoadStatus.FileNotExist };
            if (!File.Exists(fileName))
            {
                return data;
            }

            var document = new XmlDocument { PreserveWhitespace = true };
            try
            {
                document.Load(fileName);
            }
            catch (XmlException)
            {
                data.FileLoadStatus = ConfigurationFileLoadStatus.FileCorrupted;
                return data;
            }

            var status = ConfigurationFileLoadStatus.Ok;
            X509Certificate2 certificate = null;
            XmlElement signature = FindSignature(document);
            if (security == XmlFileSecurity.Signed || security == XmlFileSecurity.VerifySignature || security == XmlFileSecurity.ProductionMode)
            {
                status = CheckSignature(document, signature, out certificate);
                if (status != ConfigurationFileLoadStatus.Ok && security == XmlFileSecurity.ProductionMode && !Conditions.IsPreProduction)
                {
                    throw new CryptographicException("The file " + fileName + " is not signed by a valid certificate (" + status + ").");
                }
            }
            if (signature != null)
            {
                signature.ParentNode.RemoveChild(signature);
            }

            try
            {
                using (var reader = new XmlNodeReader(document))
                {
                    data = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                data.FileLoadStatus = ConfigurationFileLoadStatus.FileCorrupted;
                return data;
            }
            data.FullFileName = fileName;
            data.FileLoadStatus = status;
            data.Certificate = certificate;
            return data;
        }

        /// <summary>
        /// Loads every file of the data folder whose name starts with <paramref name="namePrefix"/>,
        /// except those starting with one of <paramref name="excludedPrefixes"/>, in name order, as
        /// translated into <paramref name="lang"/> (the default files when lang is empty).
        /// </summary>
        public static IEnumerable<T> LoadAll(string namePrefix, string lang, params string[] excludedPrefixes)
        {
            string folder = GlobalApplicationInfo.ApplicationDataPath;
            if (!Directory.Exists(folder))
            {
                return Enumerable.Empty<T>();
            }
            return Directory.GetFiles(folder, namePrefix + "*.xml")
                .Select(Path.GetFileName)
                .Where(name => !excludedPrefixes.Any(excluded => name.StartsWith(excluded, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .Select(name => LoadSpecificLocal(Path.Combine(folder, name), XmlFileSecurity.None, lang))
                .ToList();
        }

        /// <summary>
        /// Writes the object to FullFileName (creating its folder).
        /// </summary>
        public void Save()
        {
            string folder = Path.GetDirectoryName(FullFileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (var stream = File.Create(FullFileName))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, this);
            }
        }

        private static string LocalizedFileName(string fileName, string lang)
        {
            if (string.IsNullOrEmpty(lang))
            {
                return fileName;
            }
            return Path.Combine(Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty, lang), Path.GetFileName(fileName));
        }

        private static XmlElement FindSignature(XmlDocument document)
        {
            XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            return signatures.Count == 1 ? (XmlElement)signatures[0] : null;
        }

        private static ConfigurationFileLoadStatus CheckSignature(XmlDocument document, XmlElement signature, out X509Certificate2 certificate)
        {
            certificate = null;
            if (signature == null)
            {
                return ConfigurationFileLoadStatus.SignatureNotValid;
            }
            var signedXml = new SignedXml(document);
            signedXml.LoadXml(signature);
            foreach (var clause in signedXml.KeyInfo)
            {
                var data = clause as KeyInfoX509Data;
                if (data != null && data.Certificates != null && data.Certificates.Count > 0)
                {
                    certificate = (X509Certificate2)data.Certificates[0];
                }
            }
            if (certificate == null || !signedXml.CheckSignature(certificate, true))
            {
                return ConfigurationFileLoadStatus.SignatureNotValid;
            }
            ConfigurationFileLoadStatus trust = CertifiedXml.ValidateCertificate(certificate);
            return trust;
        }
    }
}
