/*
 * Builds, signs and password-encrypts a profile from the data of every discovered
 * exporter/importer plugin, and reverses this on import or inspection. On export, each plugin
 * except the associate-data app adds its id, name, active flag and data. The profile is also
 * stamped with host name, manager flag, platform, build version and an incremented export counter,
 * then serialized, signed with the credentials' RSA key, encrypted and saved. On import, the
 * profile is decrypted, its signature and the caller's authorization are checked, and every
 * selected plugin is asked whether it can import. Credentials are then imported first and the
 * other apps afterwards. _exportImportData is shared state: it holds the export counter, the last
 * imported version and the trusted signer key, which later trust checks compare against. The
 * export and import entry points post a success or error message and rethrow any failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Security;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Unsafe;
using Intel.SBA.ConfigurationData;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Service
{
    [Export(typeof(IExportImportManager))]
    internal class ExportImportManager : IExportImportManager
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Each plugin is created on first access to Value; the enumeration order of this sequence
        /// is the order in which plugins are checked and imported.
        /// </summary>
        private readonly IEnumerable<Lazy<IExporterImporter>> _exporterImporters;
        private readonly IServiceCredentials _serviceCredentials;
        /// <summary>
        /// Holds ExportedVersion, ImportedVersion and PublicKey; export increments the first, and
        /// import overwrites the other two, which IsProfileTrusted and IsProfileVersionMatch then
        /// use.
        /// </summary>
        private readonly ExportImportData _exportImportData;
        private readonly IServiceManager _serviceManager;
        private readonly IMessages _messages;
        private readonly IServiceData _serviceData;

        [ImportingConstructor]
        public ExportImportManager(ILogger logger, [ImportMany] IEnumerable<Lazy<IExporterImporter>> exporterImporters,
            IServiceCredentials serviceCredentials, ExportImportData exportImportData, IServiceManager serviceManager, IMessages messages, IServiceData serviceData)
        {
            _logger = logger;
            _exporterImporters = exporterImporters;
            _serviceCredentials = serviceCredentials;
            _exportImportData = exportImportData;
            _serviceManager = serviceManager;
            _messages = messages;
            _serviceData = serviceData;
        }

        /// <summary>
        /// The profile is returned only through profileData; the same password must later be given
        /// as encryptionPassword to decrypt it.
        /// </summary>
        public void ExportProfile(SecureString servicePassword, out byte[] profileData)
        {
            try
            {
                if (servicePassword.Length == 0)
                {
                    throw new ArgumentException("Settings can only be exported if a non-blank password is defined");
                }
                var sbaProfileData = "";
                var exportImportData = new SbaProfile();
                // Export the rest of the data 
                foreach (var exporterImporter in _exporterImporters.Where(exporterImporter => exporterImporter.Value.ApplicationId != GlobalApplicationInfo.CcfDataGuid))
                {
                    // The associate-data app (CcfDataGuid) is filtered out of this loop, so
                    // exported profiles carry no entry for it.
                    exportImportData.AddApp(
                        exporterImporter.Value.ApplicationId,
                        exporterImporter.Value.Name,
                        exporterImporter.Value.StatusDetails.IsActive,
                        exporterImporter.Value.ExportData());
                }
                exportImportData.HostName = _serviceCredentials.Credentials.MySbaUser.Name;
                exportImportData.IsManagerProfile = _serviceCredentials.Credentials.MySbaUser.IsManager;
                exportImportData.SbaPlatform = PlatformFeatureManager.Instance.MyPlatform.ToString(); 
                System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
                exportImportData.BuildVersion = string.Format("{0}.{1}.{2}.{3}",version.Major, version.Minor, version.Build, version.Revision);
                SbaLogger.Instance.Verbose(string.Format("Export-- SBA Platform={0} Build Version={1}", exportImportData.SbaPlatform, exportImportData.BuildVersion)); 
                // Pre-increment: a stored counter of 5 gives this profile version 6 and leaves 6
                // in _exportImportData.
                exportImportData.Version = ++_exportImportData.ExportedVersion;
                sbaProfileData = SbaProfile.Serialize(exportImportData);
                // Signing happens before encryption, so the signature covers the serialized XML;
                // import must decrypt first and then verify.
                sbaProfileData = SignData(sbaProfileData);

                var dataToEncrypt = SecurityUtils.StrToByteArray(sbaProfileData);

                profileData = Encryption.Encrypt(servicePassword, dataToEncrypt, CryptoAction.ActionEncrypt);
                // Reached only when signing and encryption succeeded; if an earlier step throws,
                // the counter is already incremented in memory but this Save is skipped.
                _serviceData.Save();
                _messages.AddMessageWithProductNameAsTitle(MessagesId.Export, MessagesId.SuccessTitle, SeverityLevel.Information, SeverityLevel.Information);
            }
            catch
            {
                // Covers every failure above, including the blank-password check, and rethrows the
                // original exception after posting the message.
                _messages.AddMessageWithProductNameAsTitle(MessagesId.ErrorExport, MessagesId.ErrorTitle, SeverityLevel.Error, SeverityLevel.Information);
                throw;
            }
        }

        /// <summary>
        /// The caller picks the apps through a serialized list of ids; appsResults receives per-app
        /// failure text from ImportProfileMain.
        /// </summary>
        public void ImportProfileByIDs(SecureString encryptionPassword, SecureString servicePassword, Byte[] profileData, String AppsIDs, bool isUserIntegratedWithIec, out string appsResults)
        {
            try
            {
                // The as cast yields null when the string does not deserialize to a List<Guid>.
                List<Guid> appsList = StringSerializer.DeserializeObject(AppsIDs, typeof(List<Guid>)) as List<Guid>;
                ImportProfileMain(encryptionPassword, servicePassword, profileData, appsList, out appsResults);
                // Users integrated with IEC get SettingSuccessProtection; all others get the
                // restart-required notice.
                _messages.AddMessageWithProductNameAsTitle(isUserIntegratedWithIec ? MessagesId.SettingSuccessProtection : MessagesId.ImportProfileSuccessfulRestartRequired, MessagesId.SuccessTitle,
                                                      SeverityLevel.Information, SeverityLevel.Information);
            }
            catch
            {
                _messages.AddMessageWithProductNameAsTitle(MessagesId.ErrorImport, MessagesId.ErrorTitle, SeverityLevel.Error, SeverityLevel.Information);
                throw;
            }

        }

        public void ImportProfile(SecureString encryptionPassword, SecureString servicePassword, Byte[] profileData, bool isUserIntegratedWithIec, bool overridePasswordSettings)
        {
            try
            {
                // The list comes from the discovered plugins, not from the profile; selected apps
                // that have no entry in the profile are skipped later.
                List<Guid> appsList = _exporterImporters.Select(item => item.Value.ApplicationId).ToList();
                if (!overridePasswordSettings)
                {
                    // Without the credentials id, ImportProfileMain refuses to import unless the
                    // service is already configured.
                    appsList.Remove(GlobalApplicationInfo.SbaCredentialsGuid);
                }

                appsList.Remove(GlobalApplicationInfo.CcfDataGuid);
                string appsResults = string.Empty;
                // The per-app results are discarded here; only the messages below report the
                // outcome.
                ImportProfileMain(encryptionPassword, servicePassword, profileData, appsList, out appsResults);

                //put import success message.
                _messages.AddMessageWithProductNameAsTitle(isUserIntegratedWithIec ? MessagesId.SettingSuccessProtection : MessagesId.ImportProfileSuccessfulRestartRequired, MessagesId.SuccessTitle,
                                                      SeverityLevel.Information, SeverityLevel.Information);
                
                //put a message for Documents data requires Express Setup. This message will display only in SBA App UI level        
                _messages.AddMessageWithNoUiAlert(new SbaMessage
                {
                    Timestamp = DateTime.Now,
                    ApplicationId = GlobalApplicationInfo.SbaUiGuid,
                    ApplicationName = GlobalApplicationInfo.ProductName,
                    EventId = (int)MessagesId.ImportDocuments2,
                    ApplicationSeverityLevel = SeverityLevel.Success,
                });  
            }
            catch
            {
                _messages.AddMessageWithProductNameAsTitle(MessagesId.ErrorImport, MessagesId.ErrorTitle, SeverityLevel.Error, SeverityLevel.Information);
                throw;
            }
        }

        /// <summary>
        /// appsResults is serialized in the finally block, so the caller gets the id-to-message map
        /// even when an exception escapes.
        /// </summary>
        public void ImportProfileMain(SecureString encryptionPassword, SecureString servicePassword, Byte[] profileData, List<Guid> AppsIDs, out string appsResults)
        {
            string sbaProfileData = Encryption.GetDecryptedData(profileData, encryptionPassword);
            if (StringUtils.IsNullOrEmpty(sbaProfileData))
            {
                //Decryption Faild, User terminated the import operation or the password inserted was incorrect
                throw new UnauthorizedAccessException("Unable to import profile because of invalid decrypt password!");
            }

            // Throws ArgumentException for corrupted data and UnauthorizedAccessException for a
            // bad signature or failed authorization; the returned profile carries the signer's
            // public key.
            SbaProfile exportImportData = ValidateAndGetProfile(servicePassword, sbaProfileData);
            // Maps app id to the non-empty message a plugin returned; an empty string from a
            // plugin means success and adds nothing.
            var appsData = new XmlSerializableDictionary<Guid, string>();
            string resultString = string.Empty;

            //check that we really import what we really want to import(maybe someone have changed the file)   
            if (!AppsIDs.Contains(GlobalApplicationInfo.SbaCredentialsGuid) && !_serviceManager.ServiceConfigured)
            {
                // Raised when credentials are not among the selected apps and the service has not
                // been configured yet.
                throw new ArgumentException("Unable to import profile because SBA is not configured and can not override password setting!");
            }
            try
            {
                //1.Check that every selected app can import its data, if not, return failure
                //2.Import the credentials first, then the data of all other apps

                //In case of failure, return the appsResults
                //on success ,also return appsResults

                foreach (var exIm in _exporterImporters)
                {
                    // First pass is a dry run: CanImportData returns an empty string when the data
                    // can be imported, otherwise a reason, and nothing is imported if any app
                    // gives one.
                    if (AppsIDs.Contains(exIm.Value.ApplicationId))
                    {
                        SbaProfile.App app = exportImportData.Apps.Find(profileApp => profileApp._appID == exIm.Value.ApplicationId);
                        if (app != null)
                        {
                            resultString = exIm.Value.CanImportData(app._appData);
                            if (resultString != string.Empty)
                            {
                                appsData.Add(exIm.Value.ApplicationId, resultString);
                            }
                        }
                    }
                }
                if (appsData.Count > 0)
                {
                    // The reasons collected above reach the caller through appsResults, which is
                    // set in finally.
                    throw new ArgumentException("Unable to import profile some features in the profile data canot be imported!");
                }

                // Credentials are imported in their own step before the second loop, which skips
                // them.
                if (AppsIDs.Contains(GlobalApplicationInfo.SbaCredentialsGuid))
                {
                    //first Credentials (Requires to validate Service Password) 
                    SbaProfile.App sbaCredentialsData = exportImportData.Apps.Find(app => app._appID == GlobalApplicationInfo.SbaCredentialsGuid);
                    if (sbaCredentialsData != null)
                    {
                        var exImp = _exporterImporters.First(t => t.Value.ApplicationId == sbaCredentialsData._appID);
                        if (exImp != null)
                        {
                            
                            try
                            {
                                // Receives the password the profile was decrypted with, not the
                                // service password.
                                resultString = exImp.Value.ImportData(sbaCredentialsData._appData, encryptionPassword);
                                if (resultString != string.Empty)
                                {
                                    appsData.Add(exImp.Value.ApplicationId, resultString);
                                }
                            }
                            catch (Exception e)
                            {
                                // The error is recorded before rethrowing so appsResults reports
                                // it; no other app is imported after this.
                                appsData.Add(exImp.Value.ApplicationId, e.Message);
                                throw;
                            }
                        }
                    }
                }

                foreach (var exIm in _exporterImporters)
                {
                    if (AppsIDs.Contains(exIm.Value.ApplicationId))
                    {
                        SbaProfile.App app = exportImportData.Apps.Find(profileApp => profileApp._appID == exIm.Value.ApplicationId);
                        // Skips the credentials entry already handled above; selected apps without
                        // a profile entry are skipped silently.
                        if (app == null || app._appID != GlobalApplicationInfo.SbaCredentialsGuid)
                        {
                            if (app != null)
                            {
                                // Unlike the first pass, a non-empty result here is recorded but
                                // does not stop the remaining apps.
                                resultString = exIm.Value.ImportData(app._appData, encryptionPassword);
                                if (resultString != string.Empty)
                                {
                                    appsData.Add(exIm.Value.ApplicationId, resultString);
                                }
                            }
                            //else Data is missing
                        }
                    }
                }

                // This version and signer key become the baseline: a later profile needs this key
                // and a version at least this high to pass without the service password.
                _exportImportData.ImportedVersion = exportImportData.Version;
                _exportImportData.PublicKey = exportImportData.PublicKey;
                // Reached only if both passes finished without an exception.
                _serviceData.Save();
            }
            finally
            {
                appsResults = StringSerializer.SerializeObject(appsData);
            }
        }

        /// <summary>
        /// Yields an empty string when decryption gives nothing, the signature status is not Ok,
        /// the associate-data entry is missing or its payload carries no associate.
        /// </summary>
        public void GetUserAssociateData(SecureString encryptionPassword, Byte[] profileData, out string userAssociateData)
        {
            userAssociateData = string.Empty;

            // Decryption is needed since the file could be encrypted with public key encryption.
            string sbaProfileData = Encryption.GetDecryptedData(profileData, encryptionPassword);
            if (StringUtils.IsNullOrEmpty(sbaProfileData))
            {
                return;
            }

            var intelSignedXml = LoadData(sbaProfileData);
            var exportImportData = SbaProfile.DeSerialize(intelSignedXml.XmlDocument.InnerXml);

            if (intelSignedXml.ConfigurationFileLoadStatus != ConfigurationFileLoadStatus.Ok)
            {
                return;
            }

            SbaProfile.App ccfDataPair = exportImportData.Apps.Find(app => app._appID == GlobalApplicationInfo.CcfDataGuid);

            if (ccfDataPair != null)
            {
                // A payload of any other type gives null here and so an empty result.
                ImportedAssociateData importedAssociateData = ccfDataPair._appData as ImportedAssociateData;
                if (importedAssociateData == null || importedAssociateData.MySbaAssociate == null)
                {
                    return;
                }

                userAssociateData = StringSerializer.SerializeObject(importedAssociateData.MySbaAssociate);
            }
        }

        /// <summary>
        /// Builds ExpImpProfileStatus flags: trust is tested only after a good signature, and the
        /// version only if trusted; for example, a good signature by the trusted key but an older
        /// version gives SignatureVerifiedSuccessfully and IsTruseted only.
        /// </summary>
        public void CheckProfile(SecureString encryptionPassword, Byte[] profileData, out int profileDataStatus,
            out string hostName, out bool IsManagerProfile)
        {
            profileDataStatus = 0;
            ExpImpProfileStatus status = ExpImpProfileStatus.None;

            // Decryption is needed since the file could be encrypted with public key encryption.
            string sbaProfileData = Encryption.GetDecryptedData(profileData, encryptionPassword);

            var intelSignedXml = LoadData(sbaProfileData);
            SbaProfile exportImportData = SbaProfile.DeSerialize(intelSignedXml.XmlDocument.InnerXml);
            if (intelSignedXml.ConfigurationFileLoadStatus == ConfigurationFileLoadStatus.Ok)
            {
                status |= ExpImpProfileStatus.SignatureVerifiedSuccessfully;
                if (IsProfileTrusted(intelSignedXml))
                {
                    status |= ExpImpProfileStatus.IsTruseted;
                    if (IsProfileVersionMatch(exportImportData))
                    {
                        status |= ExpImpProfileStatus.Version;
                    }
                }
            }

            foreach (var exIm in _exporterImporters)
            {
                SbaProfile.App app = exportImportData.Apps.Find(profileApp => profileApp._appID == exIm.Value.ApplicationId);
                if (app != null)
                {
                    // Plugin flags are ORed in whatever the signature result, for every plugin
                    // with an entry in the profile.
                    status |= exIm.Value.CheckData(app._appData);
                }
            }

            hostName = exportImportData.HostName;
            IsManagerProfile = exportImportData.IsManagerProfile;
            // The combined flags leave as their integer value.
            profileDataStatus = (int) status;
        }

        /// <summary>
        /// Reports every discovered plugin with IsConfigured set to true and IsActive taken from
        /// the profile entry, false when the entry is missing; the signature status is not
        /// consulted.
        /// </summary>
        public void GetExpImpAppsStatusFromProfile(SecureString encryptionPassword, Byte[] profileData,
            out string expImpAppsStatus)
        {
            expImpAppsStatus = "";
            XmlSerializableDictionary<Guid, ExpImpAppStatus> appsStatus =
                new XmlSerializableDictionary<Guid, ExpImpAppStatus>();
            string sbaProfileData = Encryption.GetDecryptedData(profileData, encryptionPassword);
            IntelSignedXml intelSignedXml = LoadData(sbaProfileData);
            SbaProfile exportImportData = SbaProfile.DeSerialize(intelSignedXml.XmlDocument.InnerXml);

            {
                foreach (var exIm in _exporterImporters)
                {
                    SbaProfile.App app = exportImportData.Apps.Find(profileApp => profileApp._appID == exIm.Value.ApplicationId);

                    appsStatus.Add(exIm.Value.ApplicationId, new ExpImpAppStatus() {Name = exIm.Value.Name, IsConfigured = true, IsActive = app != null && app._isActive});
                }
            }
            expImpAppsStatus = StringSerializer.SerializeObject(appsStatus);
        }

        /// <summary>
        /// Reports the local status of each plugin from StatusDetails, without reading any profile.
        /// </summary>
        public void GetExpImpAppsStatus(out string expImpAppsStatus)
        {
            expImpAppsStatus = "";
            XmlSerializableDictionary<Guid, ExpImpAppStatus> appsStatus =
                new XmlSerializableDictionary<Guid, ExpImpAppStatus>();

            foreach (var exIm in _exporterImporters)
            {
                appsStatus.Add(exIm.Value.ApplicationId, exIm.Value.StatusDetails);
            }
            expImpAppsStatus = StringSerializer.SerializeObject(appsStatus);
        }

        #region Private

        private SbaProfile ValidateAndGetProfile(SecureString servicePassword, string profileData)
        {
            var intelSignedXml = LoadData(profileData);
            if (intelSignedXml.ConfigurationFileLoadStatus != ConfigurationFileLoadStatus.Ok)
            {
                if (intelSignedXml.ConfigurationFileLoadStatus ==
                    ConfigurationFileLoadStatus.FileCorrupted)
                {
                    throw new ArgumentException("SBA Profile data is corrupted");
                }

                // Any non-Ok status other than FileCorrupted is reported as an invalid signature.
                throw new UnauthorizedAccessException("SBA profile data signature is invalid");
            }

            SbaProfile exportImportData = SbaProfile.DeSerialize(intelSignedXml.XmlDocument.InnerXml);
            if (!IsAuthorizedToImportData(servicePassword, intelSignedXml, exportImportData))
            {
                throw new UnauthorizedAccessException("Unauthoraized to import SBA profile data");
            }
            // The signer key is copied onto the profile so ImportProfileMain can store it as the
            // trusted key.
            exportImportData.PublicKey = intelSignedXml.PublicKey;
            return exportImportData;
        }

        /// <summary>
        /// Authorization passes if the service is not yet configured, or the service password is
        /// right, or the profile is both signed by the trusted key and not older than the last
        /// import; with ImportedVersion 7, version 7 passes and 6 fails.
        /// </summary>
        private bool IsAuthorizedToImportData(SecureString servicePassword, IntelSignedXml intelSignedXml,
            SbaProfile exportImportData)
        {
            if (!_serviceManager.ServiceConfigured)
            {
                return true;
            }

            if (IsServicePasswordOk(servicePassword))
            {
                return true;
            }

            return IsProfileTrusted(intelSignedXml) && IsProfileVersionMatch(exportImportData);
        }
        private bool IsServicePasswordOk(SecureString servicePassword)
        {
            if (servicePassword == null) { return false; }

            AccessViolationCause cause;
            // Only a password violation counts as failure here; any other cause reported by
            // TryValidateAccess still returns true.
            _serviceManager.TryValidateAccess(servicePassword, true, false, true, out cause);
            return cause != AccessViolationCause.Password;
        }

        private string SignData(string exportImportData)
        {
            // Uses the RSA provider from the current credentials; the signed document's XML is
            // what gets encrypted.
            var rsaCryptoServiceProvider = _serviceCredentials.Credentials.GetSigningRsaCryptoServiceProvider();
            var signedData = IntelSignedXml.Sign(exportImportData, rsaCryptoServiceProvider);
            return signedData.InnerXml;
        }

        private IntelSignedXml LoadData(string signedExportImportData)
        {
            return IntelSignedXml.LoadXml(signedExportImportData);
        }

        /// <summary>
        /// Verifies an SHA1 signature with the given RSA key; a CryptographicException is logged
        /// and gives false, and other exception types propagate.
        /// </summary>
        private static bool VerifySignedHash(byte[] dataToVerify, byte[] signature,
                                              System.Security.Cryptography.RSAParameters publicKey)
        {
            try
            {
                using (var rsaCryptoServiceProvider = new System.Security.Cryptography.RSACryptoServiceProvider())
                {
                    rsaCryptoServiceProvider.ImportParameters(publicKey);
                    return rsaCryptoServiceProvider.VerifyData(dataToVerify, new System.Security.Cryptography.SHA1CryptoServiceProvider(), signature);
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                SbaLogger.Instance.Error("an error occur while trying to verify the signature");
                SbaLogger.Instance.Error(ex);
                return false;
            }
        }

        private bool IsProfileTrusted(IntelSignedXml intelSignedXml)
        {
            // With no stored key, which is the case before any import has recorded one, no profile
            // counts as trusted.
            if (_exportImportData.PublicKey.Modulus == null)
            {
                return false;
            }

            var publicKey = intelSignedXml.PublicKey;
            // Both exponent and modulus must match byte for byte.
            var isTrusted = _exportImportData.PublicKey.Exponent.SequenceEqual(publicKey.Exponent) &&
                            _exportImportData.PublicKey.Modulus.SequenceEqual(publicKey.Modulus);
            return isTrusted;
        }

        private bool IsProfileVersionMatch(SbaProfile sbaProfile)
        {
            // Equal versions pass, so the last imported profile can be imported again.
            return sbaProfile.Version >= _exportImportData.ImportedVersion;
        }
        #endregion
    }

}
