using Intel.SBA.IsvSdk.Common;

namespace Intel.SBA.Security.Authenticode
{
    /// <summary>
    /// Authenticode checks of files, through AuthenticDlls (WinVerifyTrust and the signer's
    /// certificate).
    /// </summary>
    public static class Authenticode
    {
        /// <summary>The hash of the certificate that signs the connection center's programs.</summary>
        public static readonly string IntelConnectCenterHash = AuthenticDlls.IntelHash;

        /// <summary>
        /// True when the file's signature is valid and trusted; with <paramref name="expandEnvironmentVariables"/>
        /// a path such as %ProgramFiles%\x.exe is expanded first.
        /// </summary>
        public static bool VerifyFileTrust(string fileName, bool expandEnvironmentVariables)
        {
            return AuthenticDlls.VerifyFileTrust(expandEnvironmentVariables ? System.Environment.ExpandEnvironmentVariables(fileName) : fileName);
        }

        public static FileCertInfo GetFileSignature(string fileName)
        {
            return AuthenticDlls.GetFileSignature(fileName);
        }

        public static bool VerifyFileSignatureRootHash(string fileName, string hash)
        {
            return AuthenticDlls.VerifyFileSignatureRootHash(fileName, hash);
        }
    }
}
