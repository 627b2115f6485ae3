using System;
using System.Collections.Generic;
using System.Diagnostics;
using Intel.SBA.IsvSdk.Common;

namespace Intel.SBA.Security.Authenticode
{
    /// <summary>
    /// Checks that the running process and the modules it names are signed with the product's
    /// certificate: trusted by Windows, then signed by <see cref="AuthenticDlls.IntelHash"/>.
    /// </summary>
    public static class SafeCode
    {
        /// <summary>
        /// Checks the process's main module, then each extra module. The first file that fails is
        /// reported to <paramref name="onError"/> (message, code) and no further file is checked.
        /// </summary>
        public static void TestSafeCode(List<string> extraModules, Action<string, string> onError)
        {
            var modules = new List<string> { Process.GetCurrentProcess().MainModule.FileName };
            modules.AddRange(extraModules);
            foreach (var module in modules)
            {
                if (!AuthenticDlls.VerifyFileTrust(module))
                {
                    onError(string.Format("'{0}' is not signed with a trusted certificate", module), "NotTrusted");
                    return;
                }
                if (!AuthenticDlls.VerifyFileSignatureRootHash(module, AuthenticDlls.IntelHash))
                {
                    onError(string.Format("'{0}' is not signed with the expected certificate", module), "WrongSigner");
                    return;
                }
            }
        }
    }
}
