using System;
using System.Diagnostics;
using System.Reflection;
using System.Security;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Client-side facade over the boot-assistant service. Every call forwards its arguments by
    /// method name through IsvFactory, and the first argument is always the SDK version, either
    /// bare or wrapped in an XmlHolder.
    /// </summary>
    public class IsvSdk : IIsv
    {
        private readonly string currentVersion;

        public IsvSdk()
        {
            // The version sent with each request is the ProductVersion of this assembly's file,
            // read once per instance.
            currentVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
        }

        /// <summary>
        /// Registers a GUI application
        /// </summary>
        /// <param name="applicationName">Application name</param>
        /// <returns>Registration result including the ISV token</returns>
        public ApplicationRegistrationInfo RegisterApplication(ApplicationRegistrationRequest request, string applicationName)
        {
            XmlHolder xmlHolder = new XmlHolder();
            xmlHolder.Version = currentVersion;
            xmlHolder.InnerXml = Serializer.SerializeObject(request);
            // The request travels wrapped in an XmlHolder, so the service receives the version and
            // the payload as one serialized string, followed by the application name.
            object[] methodParams ={ Serializer.SerializeObject(xmlHolder), applicationName };
            string serializedResponse = IsvFactory.InvokeIsvSdkMethod("RegisterApplication", methodParams) as string;
            // The service's reply is also an XmlHolder, so replies are unwrapped twice: first the
            // holder, then its InnerXml as the real result type. A null reply makes
            // DeserializeObject throw ArgumentNullException.
            XmlHolder response = Serializer.DeserializeObject(serializedResponse, typeof(XmlHolder)) as XmlHolder;
            return Serializer.DeserializeObject(response.InnerXml, typeof(ApplicationRegistrationInfo)) as ApplicationRegistrationInfo;
        }

        /// <summary>
        /// Unregisters an existing GUI application
        /// </summary>
        /// <param name="isvToken">ISV token</param>
        /// <param name="guid">Application Id</param>
        public void UnregisterApplication(SecureString isvToken, string guid)
        {
            // Unlike register and update, this call sends the version as a bare string and passes
            // the token as a SecureString object, not serialized.
            object[] methodParams ={ currentVersion, isvToken, guid };
            IsvFactory.InvokeIsvSdkMethod("UnregisterApplication", methodParams);
        }

        /// <summary>
        /// Updates an existing GUI application registration
        /// </summary>
        /// <param name="isvToken">ISV token</param>
        /// <param name="guid">Application Id</param>
        /// <param name="request">Application registration request</param>
        public void UpdateIsvRegistration(SecureString isvToken, string guid, ApplicationRegistrationRequest request)
        {
            XmlHolder xmlHolder = new XmlHolder();
            xmlHolder.Version = currentVersion;
            xmlHolder.InnerXml = Serializer.SerializeObject(request);
            object[] methodParams ={ Serializer.SerializeObject(xmlHolder), isvToken, guid };
            IsvFactory.InvokeIsvSdkMethod("UpdateIsvRegistration", methodParams);
        }

        /// <summary>
        /// Add an alert message to the ISV/SBA log
        /// </summary>
        /// <param name="isvToken">ISV token</param>
        /// <param name="guid">Application Id</param>
        /// <param name="eventId">Alert Id</param>
        /// <param name="eventSeverityLevel">Alert severity level</param>
        /// <param name="eventTitle">Alert title</param>
        /// <param name="message">Alert message</param>
        public void AddMessage(SecureString isvToken, string guid, int eventId, MessageSeverityLevel eventSeverityLevel,
            string eventTitle, string message)
        {
            // The severity enum is sent as its integer value, so the numeric values of
            // MessageSeverityLevel are part of the wire format.
            object[] methodParams ={ currentVersion, isvToken, guid, eventId, (int) eventSeverityLevel, eventTitle, message };
            IsvFactory.InvokeIsvSdkMethod("AddMessage", methodParams);
        }

        /// <summary>
        /// Get Applications Status
        /// </summary>
        /// <returns>Applications Status</returns>
        public string GetApplicationsStatus()
        {
            object[] methodParams ={ currentVersion };
            string serializedResponse = IsvFactory.InvokeIsvSdkMethod("GetApplicationsStatus", methodParams) as string;
            XmlHolder response = Serializer.DeserializeObject(serializedResponse, typeof(XmlHolder)) as XmlHolder;
            return Serializer.DeserializeObject(response.InnerXml, typeof(string)) as string;
        }

        /// <summary>
        /// Get ISV Alerts (for all registered applications or for a specific one)
        /// </summary>
        /// <param name="guid">Application Id (optional)</param>
        /// <returns>Alerts serialized as string</returns>
        public string GetAlerts(string guid)
        {
            object[] methodParams;
            // A null guid sends only the version, asking for alerts from all applications. An
            // empty string is still sent as a guid.
            if (guid == null)
                methodParams = new object[] {currentVersion};
            else
            {
                methodParams = new object[] {currentVersion, guid};                
            }
            string serializedResponse = IsvFactory.InvokeIsvSdkMethod("GetAlerts", methodParams) as string;
            XmlHolder response = Serializer.DeserializeObject(serializedResponse, typeof(XmlHolder)) as XmlHolder;
            return Serializer.DeserializeObject(response.InnerXml, typeof(string)) as string;
        }

        /// <summary>
        /// Export ISV profile
        /// </summary>
        /// <param name="servicePassword">Password needed to change service operation</param>
        /// <returns>ISV profile</returns>
        public byte[] ExportProfile(SecureString servicePassword)
        {
            object[] methodParams ={ currentVersion, servicePassword };
            string serializedResponse = IsvFactory.InvokeIsvSdkMethod("ExportProfile", methodParams) as string;
            XmlHolder response = Serializer.DeserializeObject(serializedResponse, typeof(XmlHolder)) as XmlHolder;
            // The profile arrives as a Base64 string inside the XML. Malformed Base64 makes
            // Convert.FromBase64String throw FormatException.
            return Convert.FromBase64String(Serializer.DeserializeObject(response.InnerXml, typeof(string)) as string);
        }

        /// <summary>
        /// Import an existing ISV profile
        /// </summary>
        /// <param name="encryptionPassword">Password used to decrypt profile</param>
        /// <param name="servicePassword">Password needed to change service operation</param>
        /// <param name="overridePasswordSettings">Indicates that the local settings for password protection will be overwritten</param>
        /// <param name="profileData">ISV profile data</param>
        public void ImportProfile(SecureString encryptionPassword, SecureString servicePassword, bool overridePasswordSettings, byte[] profileData)
        {
            // The profile bytes and both passwords are passed as objects in this order. The order
            // of the elements in the array is the contract with the service method.
            object[] methodParams ={ currentVersion, encryptionPassword, servicePassword, overridePasswordSettings, profileData };
            IsvFactory.InvokeIsvSdkMethod("ImportProfile", methodParams);
        }

        /// <summary>
        /// Check if ISV profile can be imported
        /// </summary>
        /// <param name="encryptionPassword">Password used to decrypt profile</param>
        /// <param name="profileData">ISV profile data</param>
        /// <returns>Status value</returns>
        public int CheckProfile(SecureString encryptionPassword, byte[] profileData)
        {
            object[] methodParams ={ currentVersion, encryptionPassword, profileData };
            string serializedResponse = IsvFactory.InvokeIsvSdkMethod("CheckProfile", methodParams) as string;
            XmlHolder response = Serializer.DeserializeObject(serializedResponse, typeof(XmlHolder)) as XmlHolder;
            // If InnerXml does not hold an int, the as-cast yields null and the explicit cast
            // throws InvalidOperationException.
            return (int)(Serializer.DeserializeObject(response.InnerXml, typeof(int)) as int?);
        }
    }
}
