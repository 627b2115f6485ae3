using Intel.SBA.Common.Configuration;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization
{
    /// <summary>
    /// Localized data class
    /// </summary>
    public static class LocalizedData
    {
        /// <summary>
        /// Product Name
        /// </summary>
        public static string ProductName { get; set; }

        /// <summary>
        /// LIcense agreement
        /// </summary>
        public static string Eula { get; set; }

        /// <summary>
        /// Contact details
        /// </summary>
        public static Common.Configuration.ContactDetails ContactDetails { get; set; }
    }
}
