using System;
using System.Xml;
using Intel.SBA.IsvSdk.Common;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// The XML (de)serializer of the service's replies, built on the ISV SDK's Serializer.
    /// </summary>
    public static class StringSerializer
    {
        public static string SerializeObject<T>(T obj)
        {
            return Serializer.SerializeObject(obj);
        }

        public static object DeserializeObject(string xml, Type type)
        {
            return Serializer.DeserializeObject(xml, type);
        }

        /// <summary>The XML with the version of the program that wrote it, as the root's Version attribute.</summary>
        public static string GetXmlDocumentWithVersionString(string xml, string version)
        {
            var document = new XmlDocument();
            document.LoadXml(xml.TrimStart('\uFEFF'));
            document.DocumentElement.SetAttribute("Version", version);
            return document.OuterXml;
        }
    }
}
