namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// The service's security data, as a settings profile carries it: the user, and hashes of the
    /// service password and of the remediation answer with its question.
    /// </summary>
    public class SecData
    {
        public string Name { get; set; }

        public bool IsManager { get; set; }

        public string ServicePasswordHash { get; set; }

        public string RemediationQuestion { get; set; }

        public string RemediationAnswerHash { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as SecData;
            return other != null && other.Name == Name && other.IsManager == IsManager && other.ServicePasswordHash == ServicePasswordHash
                   && other.RemediationQuestion == RemediationQuestion && other.RemediationAnswerHash == RemediationAnswerHash;
        }

        public override int GetHashCode()
        {
            return (ServicePasswordHash ?? string.Empty).GetHashCode();
        }
    }
}
