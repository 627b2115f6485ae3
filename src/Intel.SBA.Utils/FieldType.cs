namespace Intel.SBA.Utils
{
    /// <summary>
    /// The text fields the user fills in. Names that pages give the same field share its value
    /// (e.g. the contact page's SupportPhone, the translation page's SupportPhoneNumber and
    /// SupportNumber).
    /// </summary>
    public enum FieldType
    {
        ProductName,
        ProductDescription = ProductName,
        EulaText,
        EulaBrowse = EulaText,
        CompanyName,
        SupportNumber,
        SupportPhone = SupportNumber,
        SupportPhoneNumber = SupportNumber,
        SupportEmail,
        Email = SupportEmail,
        CompanyWebpage,
        CompanyWebSite = CompanyWebpage,
        CompanyWebsite = CompanyWebpage,
        CompanyMailingAddress,
        MailingAddress = CompanyMailingAddress,
        CustomAppName,
        CustomAppsName = CustomAppName,
        CustomAppDescription,
        CustomAppsDescription = CustomAppDescription,
        CustomAppDescriptionLink,
        CustomAppLinkUri = CustomAppDescriptionLink,
        CustomAppsUrl = CustomAppDescriptionLink,
        CustomAppDescriptionLinkText,
        CustomAppLinkDescription = CustomAppDescriptionLinkText,
        CustomAppsUrlDescription = CustomAppDescriptionLinkText,
        CustomAppLaunchCommandArguments,
        HealthCenterName,
        HealthCenterTasks = HealthCenterName,
        HealthCenterTaskName = HealthCenterName,
        SoftwareMonitorServiceName,
        SoftwareMonitorProcess = SoftwareMonitorServiceName,
        SoftwareMonitorProcessName
    }
}
