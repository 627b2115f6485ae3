/*
 * Serializes an application's token and Guid to XML by hand. The token goes under a Key element as
 * Base64 of its ASCII bytes, followed by a Guid element, and is read back into a read-only
 * SecureString.
 */
using System;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    public class ApplicationRegistrationInfo : IXmlSerializable
    {
        public SecureString IsvToken { get; set; }

        public String Guid { get; set; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Expects the wrapper element, then Key, then Guid, in exactly that order; an empty
            // Key reads back as an empty SecureString, not null.
            reader.ReadStartElement();
            IsvToken = Encoding.ASCII.GetString(Convert.FromBase64String(reader.ReadElementString("Key"))).StringToSecureString();
            Guid = reader.ReadElementString("Guid");
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes only the child elements, since the serializer writes the wrapper element
            // itself.
            var key = IsvToken == null ? "" : Convert.ToBase64String(Encoding.ASCII.GetBytes(IsvCommomnUtils.SecureStringToString(IsvToken)));
            writer.WriteElementString("Key", key);
            writer.WriteElementString("Guid", Guid);
        }
    }
}
