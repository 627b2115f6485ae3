namespace Intel.SBA.Utils
{
    /// <summary>Texts of the support log (never translated).</summary>
    public static class SupportInfo
    {
        /// <summary>
        /// Texts with {0} take one argument through string.Format. A literal brace added here would
        /// make Format throw.
        /// </summary>
        public const string SetCultureFails = "The UI culture {0} could not be set.";
        public const string SavingServiceDataFails = "Saving the service data failed.";
        public const string FWProvisionFails = "Configuring the firmware failed with status {0}.";
        public const string IgnoreMessageSuccess = "The message was ignored.";
        public const string CheckForSWUpdateFails = "The check for software updates failed.";
        public const string CheckRequiredDriverUpdateFailed = "Reading the HECI driver version failed with status {0}.";
        public const string SynchFwTimerFails = "Synchronizing the firmware time failed with status {0}.";
        public const string ConfigureFwAndSerivceConfigured = "The firmware was configured again for the configured service.";
    }
}
