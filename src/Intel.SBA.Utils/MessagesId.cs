/*
 * Each member's name, through ToString, is the key that LocalizedMessages looks up in the Messages
 * resources, so renaming a member without renaming its resource entry makes the lookup return
 * null.
 */
namespace Intel.SBA.Utils
{
    /// <summary>
    /// Messages shown to the user, translated through the Messages resources.
    /// </summary>
    public enum MessagesId
    {
        // First, so that an enrolment whose message was not chosen reports success.
        EnrollmentSuccessful,
        /// <summary>
        /// Members after the first may be reordered freely for lookup, since only names reach the
        /// resources; EnrollmentSuccessful must keep value zero, the enum's default.
        /// </summary>
        AMTNotProvisionedOldAMT,
        BrowseUploadApplication,
        CheckForUpdateFailed1,
        CheckForUpdateFails,
        EnrollForceNeeded,
        EnrollServiceErrorAlreadyEnrolled,
        EnrollServiceErrorComputerAlreadyConfigured,
        EnrollmentForIntegrationSuccessful,
        ErrorExport,
        ErrorImport,
        ErrorTitle,
        ExpImpFailFWIncompatible,
        ExpImpFailFWIntegration,
        Export,
        FAILED_WATCH_EVENT_LOG,
        ImageFilter,
        ImportDocuments2,
        ImportProfileSuccessfulRestartRequired,
        IntegrationModeOff,
        IntegrationModeOn,
        IntegrationModeOnSet,
        IntegrationModeShutdownOnUnintegration,
        IntelSba,
        IntelSbaPoweredBy,
        LOG_ACCESS_DENIED,
        NoConfigurationFileFound,
        NoLocalization,
        NoPowerPackageFound,
        NonSbaMachine,
        NotAVProMachine,
        RemedAnswerHasBeenLocked,
        RemedAnswerWrongAttempt,
        RemedInfoChanged,
        SW_UPDATE_AVAILABLE,
        SbaCcfRegistered,
        ServiceAccessDeniedAdmin,
        ServiceAccessDeniedPassword,
        ServicePasswordChanged,
        ServicePasswordHasBeenLocked,
        ServicePasswordWrongAttempt,
        SettingSuccessProtection,
        SuccessTitle,
        X509CertificateFilter,
    }

    /// <summary>
    /// Names (files, folders, the application) that are never translated.
    /// </summary>
    public enum NonLocalizedMessagesId
    {
        /// <summary>
        /// These keys are read in the invariant culture, so each needs an entry only in the neutral
        /// Messages resources, spelled exactly as the member.
        /// </summary>
        AutoUpdateDataFileName,
        HealthCenterData,
        IntelApplicationsFileName,
        Product,
        ResellerUiFleName,
        ResellerUiSettingsDataXmlFileName,
        SoftwareMonitorData,
        TOAST_APPLICATION_NAME,
        UiApplications,
        UiFolderName,
        UiSettingsDataFileName,
        UiSettingsDataXmlFileName,
    }
}
