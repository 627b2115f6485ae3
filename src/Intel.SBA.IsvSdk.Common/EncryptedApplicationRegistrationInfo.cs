/*
 * Pairs an encrypted password, written by XmlSerializer as Base64, with the application's Guid.
 */
using System;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    [Serializable]
    public class EncryptedApplicationRegistrationInfo
    {
        [XmlElement("EncryptedPassword")]
        public byte[] EncryptedPassword { get; set; }

        [XmlElement("Guid")]
        public string Guid { get; set; }
    }
}
