using System.Text.RegularExpressions;

namespace Intel.SBA.Utils
{
    public static class MailValidation
    {
        /// <summary>One address: a local part, "@", and a domain with at least one dot.</summary>
        public static bool IsValidEmail(string address)
        {
            return address != null && Regex.IsMatch(address.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }
    }
}
