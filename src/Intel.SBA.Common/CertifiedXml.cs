using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Intel.SBA.Utils;

namespace Intel.SBA.Common
{
    /// <summary>
    /// Checks of signed configuration files and of the certificates that sign them.
    /// </summary>
    public static class CertifiedXml
    {
        /// <summary>
        /// Ok when the certificate is inside its validity period and its chain builds to a trusted
        /// root; CertificateNotValidTime or CertificateChainBroken otherwise.
        /// </summary>
        public static ConfigurationFileLoadStatus ValidateCertificate(X509Certificate2 certificate)
        {
            DateTime now = DateTime.Now;
            if (now < certificate.NotBefore || now > certificate.NotAfter)
            {
                return ConfigurationFileLoadStatus.CertificateNotValidTime;
            }
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return chain.Build(certificate) ? ConfigurationFileLoadStatus.Ok : ConfigurationFileLoadStatus.CertificateChainBroken;
            }
        }

        /// <summary>
        /// Runs a loader of a file that must be signed. A loader that refuses the file for its
        /// signature (CryptographicException) gives null, so the caller keeps what it had; the
        /// refusal is logged.
        /// </summary>
        public static T LoadOrConfirmUnsigned<T>(Func<T> load) where T : class
        {
            try
            {
                return load();
            }
            catch (CryptographicException e)
            {
                SbaLogger.Instance.Warning("A signed file was refused: " + e.Message);
                return null;
            }
        }
    }
}
