/*
 * Holds certificate and file details as plain settable properties, with no logic or checks of its
 * own.
 */
namespace Intel.SBA.IsvSdk.Common
{
    #region ISVTaskCertificateInfo Class
    public class ISVTaskCertificateInfo
    {
        /// <summary>
        /// Each property starts at its type's default, null for strings and false for flags, until
        /// a caller sets it.
        /// </summary>
        public string Subject { get; set; }
        public string CN { get; set; }
        public string SubjectThumbprint { get; set; }
        public string FileHash { get; set; }
        public string RootThumbprint { get; set; }
        public bool IsSign { get; set; }
        public bool FileExist { get; set; }
        public bool IsCompromised { get; set; }
        public bool RootThumbprintRetrievedFailedBecauseNoNetworkAndWereOKWithThat { get; set; }
    }
    #endregion
}
