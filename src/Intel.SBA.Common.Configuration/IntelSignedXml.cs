using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Intel.SBA.Common;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// XML signed with an RSA key: an enveloped XML signature that carries the signer's public key.
    /// Loading checks the signature against that key; whether the key is trusted is the caller's
    /// question.
    /// </summary>
    public class IntelSignedXml
    {
        /// <summary>The document without its signature.</summary>
        public XmlDocument XmlDocument { get; private set; }

        public ConfigurationFileLoadStatus ConfigurationFileLoadStatus { get; private set; }

        /// <summary>The key that signed the document.</summary>
        public RSAParameters PublicKey { get; private set; }

        public static XmlDocument Sign(string xml, RSACryptoServiceProvider key)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signedXml = new SignedXml(document) { SigningKey = key };
            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new RSAKeyValue(key));
            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return document;
        }

        /// <summary>
        /// FileCorrupted when the text is no XML, SignatureNotValid when the signature is missing or
        /// does not match, else Ok.
        /// </summary>
        public static IntelSignedXml LoadXml(string xml)
        {
            var result = new IntelSignedXml { XmlDocument = new XmlDocument { PreserveWhitespace = true }, ConfigurationFileLoadStatus = ConfigurationFileLoadStatus.SignatureNotValid };
            try
            {
                result.XmlDocument.LoadXml(xml);
            }
            catch (XmlException)
            {
                result.ConfigurationFileLoadStatus = ConfigurationFileLoadStatus.FileCorrupted;
                return result;
            }
            XmlNodeList signatures = result.XmlDocument.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return result;
            }
            var signature = (XmlElement)signatures[0];
            var signedXml = new SignedXml(result.XmlDocument);
            signedXml.LoadXml(signature);
            foreach (KeyInfoClause clause in signedXml.KeyInfo)
            {
                var keyValue = clause as RSAKeyValue;
                if (keyValue != null)
                {
                    result.PublicKey = keyValue.Key.ExportParameters(false);
                    if (signedXml.CheckSignature(keyValue.Key))
                    {
                        result.ConfigurationFileLoadStatus = ConfigurationFileLoadStatus.Ok;
                    }
                }
            }
            signature.ParentNode.RemoveChild(signature);
            return result;
        }
    }
}
