using System.Security;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Intel.SBA.Common.Unsafe;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// A firmware account. Stored as XML, the password as Base64 (the service data file is the
    /// service's own).
    /// </summary>
    public class Credentials : IXmlSerializable
    {
        public Credentials()
        {
        }

        public Credentials(string user, SecureString password)
        {
            User = user;
            Password = password;
        }

        public string User { get; set; }

        public SecureString Password { get; set; }

        /// <summary>Both the user and a password are there.</summary>
        public bool Ready
        {
            get { return !string.IsNullOrEmpty(User) && Password != null && Password.Length > 0; }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool empty = reader.IsEmptyElement;
            User = reader.GetAttribute("User");
            reader.ReadStartElement();
            if (!empty)
            {
                Password = SecurityUtilsUnsafe.ReadXml(reader);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("User", User);
            SecurityUtilsUnsafe.WriteXml(Password, writer);
        }
    }
}
