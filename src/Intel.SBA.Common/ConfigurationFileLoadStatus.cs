namespace Intel.SBA.Common
{
    /// <summary>
    /// How a configuration file or a signing certificate was found (Ok: loaded, signature and
    /// certificate good).
    /// </summary>
    public enum ConfigurationFileLoadStatus
    {
        Ok,
        FileNotExist,
        FileCorrupted,
        /// <summary>The file has no signature, or its signature does not match its content.</summary>
        SignatureNotValid,
        CertificateNotValidTime,
        CertificateChainBroken
    }
}
