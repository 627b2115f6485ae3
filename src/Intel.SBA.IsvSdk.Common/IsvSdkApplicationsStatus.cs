/*
 * Holds a map from application GUID strings to name/status pairs and controls its own XML form
 * through IXmlSerializable. When written, the map becomes a flat run of Entry elements under the
 * ApplicationsStatus root, rather than the entry/key/value layout that XmlSerializableDictionary
 * writes for itself.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Isv applications status
    /// </summary>
    [XmlRoot("ApplicationsStatus")]
    [XmlInclude(typeof(XmlSerializableDictionary<string, IsvApplicationNameStatusPair>)), Serializable]
    public class IsvSdkApplicationsStatus : IXmlSerializable
    {
        /// <summary>
        /// Created once in the constructor and never replaced; callers fill it through the
        /// ApplicationsStatus getter, which hands out this same instance.
        /// </summary>
        private readonly XmlSerializableDictionary<string, IsvApplicationNameStatusPair> _applicationsStatus;

        /// <summary>
        /// Constructor
        /// </summary>
        public IsvSdkApplicationsStatus()
        {
            _applicationsStatus = new XmlSerializableDictionary<string, IsvApplicationNameStatusPair>();
        }

        /// <summary>
        /// Xml Schema
        /// </summary>
        /// <returns>Xml Schema</returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Returning null is what IXmlSerializable expects when no schema is supplied.
            return null;
        }

        /// <summary>
        /// Read XML
        /// </summary>
        /// <param name="reader">XML reader</param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
        }

        /// <summary>
        /// Write XML
        /// </summary>
        /// <param name="writer">XML writer</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Entries come out in the dictionary's enumeration order, and an empty map writes no
            // child elements.
            foreach (KeyValuePair<string, IsvApplicationNameStatusPair> applicationsStatusPair in ApplicationsStatus)
            {
                writer.WriteStartElement("Entry");
                // For example, key "abc" with name "App" yields
                // <Entry><GUID>abc</GUID><ApplicationName>App</ApplicationName><ApplicationStatus>…</ApplicationStatus></Entry>,
                // where the status is the string form of SeverityLevel.
                writer.WriteElementString("GUID", applicationsStatusPair.Key);
                writer.WriteElementString("ApplicationName", applicationsStatusPair.Value.Name);
                writer.WriteElementString("ApplicationStatus", applicationsStatusPair.Value.SeverityLevel.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns Applications Status List
        /// </summary>
        public XmlSerializableDictionary<string, IsvApplicationNameStatusPair> ApplicationsStatus
        {
            get
            {
                return _applicationsStatus;
            }
        }
    }
}
