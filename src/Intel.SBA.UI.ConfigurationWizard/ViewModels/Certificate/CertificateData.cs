/*
 * Holds a certificate file path and its password as a SecureString.
 */
using System.Security;
using Intel.SBA.Security.Authenticode;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Certificate
{
    public class CertificateData
    {
        public string CertificatePath;
        public SecureString CertificatePassword;
    }
}
