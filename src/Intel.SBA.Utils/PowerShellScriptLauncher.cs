/*
 * Signs files by starting a hidden PowerShell process whose inline script loads a PFX certificate
 * and applies an Authenticode signature, turning a failed signature into an SBAException.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

namespace Intel.SBA.Utils
{
    /// <summary>Runs PowerShell scripts of the product.</summary>
    public static class PowerShellScriptLauncher
    {
        /// <summary>
        /// Authenticode-signs <paramref name="file"/> with the certificate of a PFX file. The password
        /// goes to PowerShell on its standard input, never on the command line.
        /// </summary>
        public static void SignFile(string certificatePath, SecureString password, string file)
        {
            // The script reads one password line first, loads the PFX from the environment path,
            // signs with SHA256, and exits 1 with the status message on stderr unless the result
            // is Valid.
            const string script =
                "$p = [Console]::In.ReadLine(); " +
                "$c = New-Object System.Security.Cryptography.X509Certificates.X509Certificate2($env:SBA_SIGN_CERT, $p); " +
                "$s = Set-AuthenticodeSignature -FilePath $env:SBA_SIGN_FILE -Certificate $c -HashAlgorithm SHA256; " +
                "if ($s.Status -ne 'Valid') { [Console]::Error.WriteLine($s.StatusMessage); exit 1 }";
            // Paths travel as environment variables, so they need no quoting inside this command
            // line.
            var start = new ProcessStartInfo("powershell.exe", "-NoProfile -NonInteractive -ExecutionPolicy Bypass -Command \"" + script + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["SBA_SIGN_CERT"] = certificatePath;
            start.EnvironmentVariables["SBA_SIGN_FILE"] = file;
            using (Process process = Process.Start(start))
            {
                // A null password is sent as an empty line.
                IntPtr plain = Marshal.SecureStringToGlobalAllocUnicode(password ?? new SecureString());
                try
                {
                    // WriteLine appends the newline that ReadLine in the script waits for.
                    process.StandardInput.WriteLine(Marshal.PtrToStringUni(plain));
                }
                finally
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(plain);
                }
                // Reading stderr to its end before WaitForExit keeps a full error pipe from
                // blocking the child.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new SBAException("Signing " + file + " failed: " + error);
                }
            }
        }
    }
}
