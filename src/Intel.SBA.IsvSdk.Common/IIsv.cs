/*
 * Declares the calls an ISV application makes on the product: registering, unregistering and
 * updating it, posting messages, reading application status and alerts, and moving settings
 * profiles out and in. Calls on an application that is already registered name it by guid and pass
 * its token as a SecureString.
 */
using System.Security;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// The calls that an ISV application makes to the product.
    /// </summary>
    public interface IIsv
    {
        ApplicationRegistrationInfo RegisterApplication(ApplicationRegistrationRequest request, string applicationName);
        void UnregisterApplication(SecureString isvToken, string guid);
        void UpdateIsvRegistration(SecureString isvToken, string guid, ApplicationRegistrationRequest request);
        void AddMessage(SecureString isvToken, string guid, int eventId, MessageSeverityLevel eventSeverityLevel, string eventTitle, string message);
        string GetApplicationsStatus();
        string GetAlerts(string guid);
        byte[] ExportProfile(SecureString servicePassword);
        void ImportProfile(SecureString encryptionPassword, SecureString servicePassword, bool overridePasswordSettings, byte[] profileData);
        int CheckProfile(SecureString encryptionPassword, byte[] profileData);
    }
}
