using System;
using System.IO;

namespace Intel.SBA.Utils
{
    public static class CertificateUtils
    {
        /// <summary>The configuration wizard's certificates, shipped beside it, that go into every package.</summary>
        public static string CWCertDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificates"); }
        }
    }
}
