namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// The support contact shown to the user (OEM or reseller).
    /// </summary>
    public class ContactDetails
    {
        public ContactDetails()
        {
        }

        /// <summary>A copy of <paramref name="details"/>; null gives empty details.</summary>
        public ContactDetails(ContactDetails details)
        {
            if (details == null)
            {
                return;
            }
            CompanyName = details.CompanyName;
            SupportPhoneNumber = details.SupportPhoneNumber;
            SupportEmail = details.SupportEmail;
            CompanyWebsite = details.CompanyWebsite;
            CompanyMailingAddress = details.CompanyMailingAddress;
        }

        public string CompanyName { get; set; }
        public string SupportPhoneNumber { get; set; }
        public string SupportEmail { get; set; }
        public string CompanyWebsite { get; set; }
        public string CompanyMailingAddress { get; set; }
    }
}
