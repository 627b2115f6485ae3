/*
 * Converts objects to and from XML strings with XmlSerializer; IsvSdk uses it both for the
 * XmlHolder envelope and for the payload carried in its InnerXml. Serialization is typed by the
 * object's runtime type, and deserialization by the type the caller passes.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Generic serialization class
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// SerializeObject
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Serialized object</returns>
        public static string SerializeObject(Object obj)
        {
            // Stays empty when anything in the try block throws, including a null obj, so callers
            // get an empty string rather than an exception.
            string output = string.Empty;
            try
            {
                MemoryStream stream = new MemoryStream();
                XmlSerializer ser = new XmlSerializer(obj.GetType());
                XmlTextWriter xmlWriter = new XmlTextWriter(stream, new UTF8Encoding(false));
                ser.Serialize(xmlWriter, obj);
                // The writer emits no byte-order mark, so the string starts with the XML itself.
                output = new UTF8Encoding().GetString(((MemoryStream) xmlWriter.BaseStream).ToArray());
            }
            catch (Exception)
            {
            }

            return output;
        }

        /// <summary>
        /// DeserializeObject
        /// </summary>
        /// <param name="xml">String xml</param>
        /// <param name="typ">Type</param>
        /// <returns>Deserialized object</returns>
        public static Object DeserializeObject(string xml, Type typ)
        {
            if (xml == null)
            {
                throw new ArgumentNullException("xml");
            }
            if (typ == null)
            {
                throw new ArgumentNullException("typ");
            }
            XmlSerializer ser = new XmlSerializer(typ);
            // Encoding as UTF-8 here matches SerializeObject, which decodes its bytes as UTF-8.
            MemoryStream memStream = new MemoryStream(new UTF8Encoding().GetBytes(xml));
            try
            {
                XmlTextReader xmlReader = new XmlTextReader(memStream);
                // Insignificant whitespace is skipped, attribute values are normalized, any DTD in
                // the input raises an error, and no external resources are resolved.
                xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
                xmlReader.Normalization = true;
                xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                xmlReader.XmlResolver = null;
                return ser.Deserialize(xmlReader);
            }
            finally
            {
                // Runs whether or not Deserialize throws, and parse errors still reach the caller.
                memStream.Close();
            }
        }
    }
}
