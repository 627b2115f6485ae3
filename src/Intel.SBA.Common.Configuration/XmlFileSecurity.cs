namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// How a configuration file's signature is treated when it is loaded.
    /// </summary>
    public enum XmlFileSecurity
    {
        /// <summary>The signature is not looked at.</summary>
        None,
        /// <summary>The signature is not looked at.</summary>
        Open,
        /// <summary>The signature is checked; the status tells whether it holds.</summary>
        Signed,
        /// <summary>The signature is checked; the status tells whether it holds.</summary>
        VerifySignature,
        /// <summary>The signature is checked, and a file without a valid one is refused (except in pre-production).</summary>
        ProductionMode
    }
}
