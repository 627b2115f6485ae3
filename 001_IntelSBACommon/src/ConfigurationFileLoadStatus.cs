namespace Intel.SBA.Common
{
    /// <summary>
    /// How a configuration file or a signing certificate was found: XmlFile loads give Success,
    /// certificate checks give Ok.
    /// </summary>
    public enum ConfigurationFileLoadStatus
    {
        Success,
        Ok,
        FileNotExist,
        FileCorrupted,
        /// <summary>The file has no signature, or its signature does not match its content.</summary>
        SignatureNotValid,
        CertificateNotValidTime,
        CertificateChainBroken
    }
}
