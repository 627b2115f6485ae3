using System.Security;
using System.Security.Cryptography;
using Intel.SBA.Common.Unsafe;
using Intel.SBA.IsvSdk.Common;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// What the service keeps of its owner: the firmware account, the security data (password and
    /// remediation answer as SHA-256 hashes), the passwords of registered ISV applications, and the
    /// RSA key that signs exported profiles.
    /// </summary>
    public class ServiceCredentials
    {
        public ServiceCredentials()
        {
            SBASecData = new SecData();
            IsvPasswordHashes = new Intel.SBA.IsvSdk.Common.XmlSerializableDictionary<string, string>();
        }

        public ServiceCredentials(Credentials fwCredentials, SecureString servicePassword, string remediationQuestion, SecureString remediationAnswer, bool isManager, string computerName)
            : this()
        {
            FwCredentials = fwCredentials;
            SBASecData.Name = computerName;
            SBASecData.IsManager = isManager;
            SBASecData.RemediationQuestion = remediationQuestion;
            RemediationAnswer = remediationAnswer;
            ServicePassword = servicePassword;
            GenerateRSA(servicePassword);
        }

        public ServiceCredentials(SecData secData)
            : this()
        {
            SBASecData = secData;
            GenerateRSA(null);
        }

        public Credentials FwCredentials { get; set; }

        public SecData SBASecData { get; set; }

        /// <summary>The user: the computer's name and whether it is a manager's.</summary>
        public SecData MySbaUser
        {
            get { return SBASecData; }
        }

        public string RemediationQuestion
        {
            get { return SBASecData.RemediationQuestion; }
            set { SBASecData.RemediationQuestion = value; }
        }

        public SecureString ServicePassword
        {
            set { SBASecData.ServicePasswordHash = Hash(value); }
        }

        public SecureString RemediationAnswer
        {
            set { SBASecData.RemediationAnswerHash = Hash(value); }
        }

        /// <summary>ISV application id to the hash of its password.</summary>
        public Intel.SBA.IsvSdk.Common.XmlSerializableDictionary<string, string> IsvPasswordHashes { get; set; }

        /// <summary>The signing key pair, as RSA key XML.</summary>
        public string SigningKey { get; set; }

        public bool IsServicePasswordOK(ref SecureString servicePassword)
        {
            return SBASecData.ServicePasswordHash != null && SBASecData.ServicePasswordHash == Hash(servicePassword);
        }

        public bool CheckRemediationAnswer(SecureString remediationAnswer)
        {
            return SBASecData.RemediationAnswerHash != null && SBASecData.RemediationAnswerHash == Hash(remediationAnswer);
        }

        public void ChangePassword(SecureString currentServicePassword, SecureString newServicePassword, bool isManager, string computerName)
        {
            if (!IsServicePasswordOK(ref currentServicePassword))
            {
                throw new System.UnauthorizedAccessException();
            }
            ServicePassword = newServicePassword;
            SBASecData.IsManager = isManager;
            SBASecData.Name = computerName;
            GenerateRSA(newServicePassword);
        }

        public void ChangeSecurityData(SecData secData)
        {
            SBASecData = secData;
        }

        /// <summary>
        /// A new signing key goes with every new service password, so profiles signed before a
        /// password change are no longer trusted as coming from this service.
        /// </summary>
        public void GenerateRSA(SecureString servicePassword)
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                SigningKey = rsa.ToXmlString(true);
            }
        }

        public RSACryptoServiceProvider GetSigningRsaCryptoServiceProvider()
        {
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(SigningKey);
            return rsa;
        }

        public bool IsIsvAppExists(string applicationId)
        {
            return IsvPasswordHashes.ContainsKey(applicationId);
        }

        public bool IsIsvPasswordOK(string applicationId, ref SecureString password)
        {
            string hash;
            return IsvPasswordHashes.TryGetValue(applicationId, out hash) && hash == Hash(password);
        }

        private static string Hash(SecureString value)
        {
            return value == null ? null : SecurityUtilsUnsafe.ComputeSHA256Hash(value).SecureStringToString();
        }
    }
}
