namespace Intel.SBA.Common
{
    /// <summary>
    /// Platform enumeration
    /// Describes platform type
    /// </summary>
    public enum Platform
    {
        /// <summary>
        /// Default value when the platform has not been identified.
        /// </summary>
        Undefined,
        Sbt,
        CloverTrail,
        Dev,
        DevSbt,
        DETACHABLE
    }
}
