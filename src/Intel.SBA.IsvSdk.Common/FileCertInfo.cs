namespace Intel.SBA.IsvSdk.Common
{

    /// <summary>
    /// Holds the signature information of a file.
    /// </summary>
    public class FileCertInfo
    {
        /// <summary>
        /// Gets or sets the subject name of the associated certificate.
        /// </summary>
        public string Subject
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the hash of the root certificate that was used to sign the file.
        /// </summary>
        public string RootThumbprint
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets a value indicating whether the file has been signed.
        /// </summary>
        public bool IsSign
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the file exists on the disk.
        /// </summary>
        public bool FileExist
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the certificate status is revoked.
        /// </summary>
        public bool IsCompromised
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the verification failed 
        /// to retrieve the hash of the root certificate that was used to sign the file.
        /// </summary>
        public bool RootThumbprintRetrievedFailed
        {
            get;
            set;
        }

        /// <summary>
        /// Simple name of the signing certificate, taken from its subject, not from its issuer.
        /// </summary>
        public string CN
        {
            get;
            set;
        }

        /// <summary>
        /// Checks if compared file certificate is equal to this file certificate.
        /// </summary>
        /// <param name="fileCertInfo">The compared file certificate</param>
        /// <returns>True if the file certificates are the same</returns>
        public bool IsSignatureEqual(FileCertInfo fileCertInfo)
        {
            // Exact match: subject, signed flag and root thumbprint must all be equal.
            if (fileCertInfo == null) return false;
            return Subject == fileCertInfo.Subject && fileCertInfo.IsSign == IsSign && fileCertInfo.RootThumbprint == RootThumbprint;
        }

        /// <summary>
        /// Checks if compared file certificate is partially equal to this file certificate.
        /// </summary>
        /// <param name="fileCertInfo">The compared file certificate</param>
        /// <returns>True if the file certificates are the same</returns>
        public bool IsSignaturePartiallyEqual(FileCertInfo fileCertInfo)
        {
            if (fileCertInfo == null) return false;
            // When this instance could not retrieve its root thumbprint, the thumbprint is not
            // compared. This check is not symmetric, because only this object's flag is consulted.
            return Subject == fileCertInfo.Subject && fileCertInfo.IsSign == IsSign && ( RootThumbprintRetrievedFailed || fileCertInfo.RootThumbprint == RootThumbprint);
        }
    }
}
