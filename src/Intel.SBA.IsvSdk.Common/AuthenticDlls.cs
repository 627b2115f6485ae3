using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Checks trust with DLL LIB functions.
    /// </summary>
    public class AuthenticDlls
    {
        #region Fileds

        /// <summary>
        /// The signer certificate hash we expect SBA / ISV SDK DLL files to be signed with. 
        /// If the files aren't signed with that certificate they won't be trusted.
        /// </summary>
        public static readonly string IntelHash = "F19B68BEB4ACB3F92AFD1008F2456FBC28FCC49C";

        #region Constants

        /// <summary>
        /// The WTD_REVOCATION_CHECK_END_CERT
        /// </summary>
        const uint WTD_REVOCATION_CHECK_END_CERT = 0x00000020;

        /// <summary>
        /// The WTD_CACHE_ONLY_URL_RETRIEVAL
        /// </summary>
        const uint WTD_CACHE_ONLY_URL_RETRIEVAL = 0x00001000;

        /// <summary>
        /// The WTD_STATEACTION_IGNORE
        /// </summary>
        const uint WTD_STATEACTION_IGNORE = 0x00000000;

        /// <summary>
        /// The WTD_UI_NONE
        /// </summary>
        const uint WTD_UI_NONE = 2;

        /// <summary>
        /// The WTD_UICONTEXT_EXECUTE
        /// </summary>
        const uint WTD_UICONTEXT_EXECUTE = 0x00000000;

        /// <summary>
        /// The WTD_CHOICE_FILE
        /// </summary>
        const uint WTD_CHOICE_FILE = 1;

        /// <summary>
        /// The WTD_REVOKE_NONE
        /// </summary>
        const uint WTD_REVOKE_NONE = 0x00000000;
        #endregion

        #region window wintrust.Dll constants

        /// <summary>
        /// The WINTRUST_DATA structure passed to WinVerifyTrust.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct WINTRUST_DATA : IDisposable
        {
            /// <summary>
            /// The size, in bytes, of this structure. Currently, this value should be sizeof(WINTRUST_DATA).
            /// </summary>
            public uint CbStruct;

            /// <summary>
            /// Pointer to a WINTRUST_POLICY_CALLBACK_DATA structure. 
            /// Applications should use WINTRUST_POLICY_CALLBACK_DATA to pass policy-specific information to trust 
            /// providers.
            /// </summary>
            public IntPtr PPolicyCallbackData;

            /// <summary>
            /// Pointer to a SIP structure. 
            /// Applications should use SIP_CLIENT_DATA to pass subject interface package (SIP) information to trust 
            /// providers.
            /// </summary>
            public IntPtr PSipClientData;

            /// <summary>
            /// The user interface option. This member can be one of the following values.
            /// WTD_UI_ALL
            ///		Display all UI.
            /// WTD_UI_NOBAD
            ///		Do not display any negative UI.
            /// WTD_UI_NOGOOD
            ///		No UI when the function succeeds.
            /// WTD_UI_NONE
            ///		No UI at any time.
            /// </summary>
            public uint DwUiChoice;

            /// <summary>
            /// Certificate revocation check options. 
            /// This member can be one of the following values.
            /// WTD_REVOKE_NONE
            ///		Do not check for publisher's certificate revocation.
            /// WTD_REVOKE_WHOLECHAIN
            ///		Check for revocation of the entire certificate chain.
            /// </summary>
            public uint FdwRevocationChecks;

            /// <summary>
            /// Action identifier. 
            /// This member can be one of the following values.
            /// WTD_CHOICE_CATALOG
            ///		The subject is a member of a catalog. The pCatalog member must point to a valid WINTRUST_CATALOG_INFO 
            ///		structure.
            /// WTD_CHOICE_BLOB
            ///		The subject is a binary large object (BLOB). The pBlob member must point to a valid WINTRUST_BLOB_INFO
            ///		structure.
            /// WTD_CHOICE_CERT
            ///		The subject is a certificate. The pCert member must point to a valid WINTRUST_CERT_INFO structure.
            /// WTD_CHOICE_FILE
            ///		The subject is a file. The pFile member must point to a valid WINTRUST_FILE_INFO structure.
            /// WTD_CHOICE_SGNR
            ///		The subject is a nested signature. The pSgnr member must point to a valid WINTRUST_SGNR_INFO
            ///		structure.
            /// WTD_CHOICE_CERT
            ///		The subject is a certificate. The pCert member must point to a valid WINTRUST_CERT_INFO structure.
            /// </summary>
            public uint DwUnionChoice;

            /// <summary>
            /// Pointer to a structure identified by the value of dwUnionChoice.
            /// This member must point to a valid WINTRUST_BLOB_INFO, WINTRUST_FILE_INFO, WINTRUST_CATALOG_INFO, 
            /// WINTRUST_CERT_INFO, or WINTRUST_SGNR_INFO structures.
            /// </summary>
            public IntPtr PFile;

            /// <summary>
            /// State action identifier. 
            /// This member can be one of the following values.
            /// WTD_STATEACTION_AUTO_CACHE
            ///		WinVerifyTrust will decide how to manage the state data.
            ///
            /// WTD_STATEACTION_AUTO_CACHE_FLUSH
            ///		Use automatic caching, but flush the cache.
            /// WTD_STATEACTION_CLOSE
            ///		Release any resources associated with the policy provider that were allocated during the call to
            ///		WinVerifyTrust. Release the memory associated with hWVTStateData. WinVerifyTrust should also manage
            ///		verification caching if used.
            /// WTD_STATEACTION_DISCARD
            ///		Release resources and memory allocated by the state managed. The state data is discarded and not
            ///		cached.
            /// WTD_STATEACTION_IGNORE
            ///		WinVerifyTrust will ignore state data. The verification is done programmatically, not by policy.
            /// WTD_STATEACTION_VERIFY
            ///		The call is performing verification. The WTD_STATEACTION_VERIFY action identifier causes 
            ///		WinVerifyTrust or WinVerifyTrustEx to allocate a state handle.
            /// </summary>
            public uint DwStateAction;

            /// <summary>
            /// Pointer to a state handle. This member is optional.
            /// Valid on Windows Vista and later versions
            /// </summary>
            public IntPtr HWvtStateData;

            /// <summary>
            /// Pointer to a string that contains a direct reference to where a programmatic link to more information 
            /// about why a subject failed verification can be found. 
            /// Policy providers should define how to make use of this element.
            /// </summary>
            public IntPtr PwszUrlReference;

            /// <summary>
            /// Flags that determine the type of verification that will be performed.
            /// </summary>
            public uint DwProvFlags;

            /// <summary>
            /// Execution context. 
            /// This member can be one of the following values.
            /// WTD_UICONTEXT_EXECUTE
            ///		Indicates that the trust verification is about executing a file. For example, running a program.
            /// WTD_UICONTEXT_INSTALL
            ///		Indicates that the trust verification is about installing, such as installing a .cab file.
            /// </summary>
            public uint DwUiContext;

            /// <summary>
            /// Releases the unmanaged file information referenced by this structure.
            /// </summary>
            public void Dispose()
            {
                // Only the file choice owns PFile. It was allocated with AllocHGlobal and filled
                // by StructureToPtr, so the marshalled path string is destroyed before the block
                // itself is freed.
                if (WTD_CHOICE_FILE == DwUnionChoice)
                {
                    var wtFileInfo = new WINTRUST_FILE_INFO();
                    Marshal.PtrToStructure(PFile, wtFileInfo);
                    wtFileInfo.Dispose();
                    Marshal.DestroyStructure(PFile, typeof(WINTRUST_FILE_INFO));
                    Marshal.FreeHGlobal(PFile);
                }
            }
        }

        // {00AAC56B-CD44-11d0-8CC2-00C04FC295EE}
        /// <summary>
        /// Gets or sets the WINTRUST_ACTION_GENERIC_VERIFY_V2.
        /// </summary>
        private static Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 =
                new Guid("{00aac56b-cd44-11d0-8cc2-00c04fc295ee}");

        /// <summary>
        /// The layout must match the native WINTRUST_FILE_INFO, and CbStruct must hold its
        /// marshalled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_FILE_INFO : IDisposable
        {
            /// <summary>
            /// The size, in bytes, of this structure. Currently, this value should be sizeof(WINTRUST_FILE_INFO).
            /// </summary>
            public UInt32 CbStruct;

            /// <summary>
            /// Full path and file name of the file to be verified.
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PcwszFilePath;

            /// <summary>
            /// Optional. An open handle to the file to be verified.
            /// </summary>
            public IntPtr HFile;

            /// <summary>
            /// Optional. Pointer to a GUID that represents the type of file. 
            /// If known, passing in this value allows the trust provider to verify the file more quickly.
            /// </summary>
            public IntPtr PgKnownSubject;

            /// <summary>
            /// Releases unmanaged resources and performs other cleanup operations before the WinTrust_File_info is
            /// reclaimed by garbage collection.
            /// </summary>
            public void Dispose()
            {
                // The known-subject GUID is optional. It is released only when a block was
                // allocated for it.
                if (IntPtr.Zero != PgKnownSubject)
                {
                    Marshal.DestroyStructure(PgKnownSubject, typeof(Guid));
                    Marshal.FreeHGlobal(PgKnownSubject);
                }
            }
        } 
        #endregion

        #endregion

        #region public functions

        /// <summary>
        /// Verifies the trust of the current application for the dll file.
        /// I.e. The application will call a win API to check if the dll file is trusted.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>True if the library is trusted</returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static bool VerifyFileTrust(string fileName)
        {
            #region arguments check

            // An empty path is rejected before any unmanaged memory is allocated, so the finally
            // block has nothing to free in that case.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException();
            }

            #endregion

            // Initialize the WINTRUST_FILE_INFO structure.
            var pgActionID = IntPtr.Zero;
            IntPtr pWintrustData = IntPtr.Zero;
            // Any failure during marshalling or the native call is reported as untrusted (false)
            // rather than thrown. Callers cannot tell an error apart from a failed verification.
            try
            {
                pgActionID = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                pWintrustData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA)));

                var wtFileInfo = new WINTRUST_FILE_INFO
                    {
                        PcwszFilePath = fileName,
                        PgKnownSubject = IntPtr.Zero,
                        HFile = IntPtr.Zero,
                        CbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO))
                    };

                // With no UI and cache-only URL retrieval, verification never prompts the user and
                // never goes to the network. The end-certificate revocation check can use cached
                // data only.
                var wtd = new WINTRUST_DATA
                    {
                        CbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)),
                        FdwRevocationChecks = WTD_REVOKE_NONE,
                        // WTD_STATEACTION_IGNORE tells the trust provider not to maintain state, 
                        // and the trust provider will ignore the hWVTStateData member.               
                        DwStateAction = WTD_STATEACTION_IGNORE,
                        DwUiChoice = WTD_UI_NONE,
                        // WTD_UICONTEXT_EXECUTE (executable files)               
                        DwUiContext = WTD_UICONTEXT_EXECUTE,
                        // WTD_CHOICE_FILE (to verify an embedded signature on a file, or to verify a catalog file)               
                        DwUnionChoice = WTD_CHOICE_FILE,
                        // Check revocation of the end certificate, retrieving only cached URLs
                        DwProvFlags = WTD_REVOCATION_CHECK_END_CERT | WTD_CACHE_ONLY_URL_RETRIEVAL,
                        HWvtStateData = IntPtr.Zero,
                        PFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO))),
                        PPolicyCallbackData = IntPtr.Zero,
                        PSipClientData = IntPtr.Zero,
                        PwszUrlReference = IntPtr.Zero
                    };

                // Copy the file info to allocated memory
                Marshal.StructureToPtr(wtFileInfo, wtd.PFile, false);

                // signature of the file is subjected to verify (nested guid)
                Marshal.StructureToPtr(WINTRUST_ACTION_GENERIC_VERIFY_V2, pgActionID, true);

                // copy data struct to allocated memory
                Marshal.StructureToPtr(wtd, pWintrustData, true);

                // Performs the interop call
                var lStatus = SafeNativeMethods.WinVerifyTrust(IntPtr.Zero, pgActionID, pWintrustData);

                // WinVerifyTrust returns 0 only when the Authenticode signature is valid and
                // trusted. Any other code, including a missing or unsigned file, yields false.
                return (lStatus == 0);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The GUID and data blocks are freed here, but the file info block held in
                // wtd.PFile is not released in this finally.
                if (IntPtr.Zero != pgActionID)
                {
                    Marshal.FreeHGlobal(pgActionID);
                }

                if (IntPtr.Zero != pWintrustData)
                {
                    Marshal.FreeHGlobal(pWintrustData);
                }
            }
        }

        /// <summary>
        /// Gets the file signature.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// The signature information of the provided file.
        /// </returns>
        public static FileCertInfo GetFileSignature(string fileName)
        {
            // Environment variables are expanded first, so paths such as %ProgramFiles%\x.dll are
            // accepted. Existence and trust are then checked on the expanded path.
            var fileInfoFile = Environment.ExpandEnvironmentVariables(fileName);
            var fi = new FileCertInfo();

            if (!File.Exists(fileInfoFile))
            {
                fi.FileExist = false;
                return fi;
            }

            fi.FileExist = true;

            try
            {
                // Signer details are filled in only for trusted files. An untrusted file is
                // returned with FileExist true and IsSign false.
                if (VerifyFileTrust(fileInfoFile))
                {
                    fi.IsSign = true;
                    var cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(fileInfoFile));
                    fi.Subject = cert.Subject;
                    fi.CN = cert.GetNameInfo(X509NameType.SimpleName, false); //get certificate issuer name

                    // The first chain build uses the machine context. If it fails, a second build
                    // uses the user context. RootThumbprintRetrievedFailed reflects only the last
                    // attempt.
                    var chain = new X509Chain(true) { ChainPolicy = { RevocationMode = X509RevocationMode.NoCheck } };
                    var result = chain.Build(cert);
                    fi.RootThumbprintRetrievedFailed = !result;
                    if (!result)
                    {
                        chain.Reset();
                        chain = new X509Chain { ChainPolicy = { RevocationMode = X509RevocationMode.NoCheck } };
                        result = chain.Build(cert);
                        fi.RootThumbprintRetrievedFailed = !result;
                    }

                    // The last chain element is the root. It is read even when both builds failed,
                    // in which case it is the topmost certificate that could be found.
                    fi.RootThumbprint = chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint;
                    chain.Reset();
                }
            }
            catch
            {
                // We swallow exception 
                fi.IsSign = false;
            }
            // Any exception after the file is found leaves IsSign false. Fields that were set
            // before the exception keep their values.
            return fi;
        }

        /// <summary>
        /// The method checks that the signing certificate of the file has the hash we expect it to have.
        /// For SBA / ISV SDK DLL files, the hash we expect to confirm against is the Static Field Intel Hash.
        /// </summary>
        /// <param name="fileName">the name of the file to verify against</param>
        /// <param name="hash">the hash we expect the signer certificate to have</param>
        /// <returns>whether the file's signer certificate hash equals the hash provided</returns>
        public static bool VerifyFileSignatureRootHash(string fileName, string hash)
        {
            #region arguments check

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException();
            }

            #endregion

            // This compares the thumbprint of the signer (leaf) certificate, not the root. The
            // comparison ignores case, so lower- and upper-case hex both match.
            var cert = X509Certificate.CreateFromSignedFile(fileName);
            var certHash = cert.GetCertHashString();
            return String.Equals(hash, certHash, StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion

        #region imports region

        /// <summary>
        /// The static class SafeNativeMethods
        /// </summary>
        internal static class SafeNativeMethods
        {
            /// <summary>
            /// WinVerifyTrust, a native method, is defined in the wintrust.dll. 
            /// It performs a trust verification action on the specified object. To do it, it verifies whether the 
            /// specified file contains a valid Authenticode signature. 
            /// </summary>
            /// <param name="hWnd">Handle to the caller's window</param>
            /// <param name="pgActionID">Pointer to a GUID structure that specifies the action to be verified. 
            /// This parameter can be one of the predefined action GUIDs. If the guidActionID value is not specified, 
            /// all possible supported action identifiers are used.</param>
            /// <param name="pWVTData">Pointer to a structure that contains data that the trust provider uses to verify 
            /// trust</param>
            /// <returns>0 if succeed.</returns>
            [DllImport("Wintrust.dll", EntryPoint = "WinVerifyTrust", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern uint WinVerifyTrust(
                IntPtr hWnd,
                [In] IntPtr pgActionID,
                [In] IntPtr pWVTData);
        } 
        #endregion
    }
}
