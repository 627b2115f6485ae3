/*
 * Static helpers for the wizard. They locate the Program Files root that holds the installed SBA
 * executable, recursively copy a folder tree with overwrite, and check that a signed
 * connect-center executable is present. They also read the SBA registry key to decide whether SBA
 * is installed and whether its version is compatible. The methods share no state and need no
 * particular call order. Most failures are logged or swallowed and turned into an empty string or
 * false rather than thrown.
 */
namespace Intel.SBA.UI.ConfigurationWizard.Internal
{
    using System;
    using System.Windows;
    using System.IO;
    using System.Linq;
    using Microsoft.Win32;
    using Intel.SBA.Common;
    using Intel.SBA.Security.Authenticode;
    using Intel.SBA.UI.ConfigurationWizard.Properties;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using Intel.SBA.Common.Configuration;

    class ConfigurationWizardsUtils
    {
		/// <summary>
		/// Tries the current Program Files folder first, then its counterpart with " (x86)" removed
		/// or added; for example, C:\Program Files (x86) is retried as C:\Program Files. Returns
		/// the folder rather than the executable path, or an empty string after logging when
		/// neither folder holds the executable.
		/// </summary>
		public static string GetProgramFilesDirectoryThatContainsSba()
		{
			string sbaProgramFilesFolder = null;
			string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			string sbaExe = @"\Intel\Intel(R) Small Business Advantage\UI\" + "IntelSmallBusinessAdvantage.exe";
			string candidatePath = programFiles;

			candidatePath += sbaExe;
			if (File.Exists(candidatePath))
			{
				sbaProgramFilesFolder = programFiles;
			}
			else
			{
				if (programFiles.Contains(" (x86)"))
				{
					candidatePath = programFiles.Replace(" (x86)", string.Empty);
					candidatePath += sbaExe;
					if (File.Exists(candidatePath))
					{
						sbaProgramFilesFolder = programFiles.Replace(" (x86)", string.Empty);
					}
				}
				else
				{
					candidatePath = programFiles + " (x86)";
					candidatePath += sbaExe;
					if (File.Exists(candidatePath))
					{
                        sbaProgramFilesFolder = programFiles + " (x86)";
					}
				}
			}

            if(sbaProgramFilesFolder == null)
            {
                Intel.SBA.Utils.SbaLogger.Instance.Error("Couldn't find IntelSmallBusinessAdvantage.exe in Program Files Directory");
                return string.Empty;
            }

			return sbaProgramFilesFolder;
		}

        /// <summary>
        /// Computed once at type initialization from the running executable's folder; for example,
        /// C:\Wizard\app.exe gives C:\Wizard\IntelSBA_ProgramData.
        /// </summary>
        public static readonly string IntelSBAProgramDataFolder = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\" + @"IntelSBA_ProgramData";

        /// <summary>
        /// Recursively copies sourceFolder into destFolder, creating destination folders as needed.
        /// Errors on single files are logged and the loop continues, but errors listing
        /// sourceFolder propagate to the caller. When copyOrderFiles is false, a file whose name
        /// contains "Order" is skipped only if it already exists at the destination; new files with
        /// that name are still copied.
        /// </summary>
        public static void CopyFilesWithOverWrite(string sourceFolder, string destFolder, bool copyOrderFiles = true)
        {
            DirectoryInfo destFolderInfo = new DirectoryInfo(destFolder);
            if (!destFolderInfo.Exists)
            { 
                destFolderInfo.Create();
            }

            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                FileInfo fileInfo = new FileInfo(file);
                try
                {
                    FileInfo destFileInfo = new FileInfo(destFolder + Path.DirectorySeparatorChar + fileInfo.Name);
                    if (destFileInfo.Exists)
                    {
                        if (fileInfo.Name.Contains("Order") && !copyOrderFiles)
                            continue;
                        // Clears read-only and other attributes so that the overwriting CopyTo is
                        // not refused.
                        destFileInfo.Attributes = FileAttributes.Normal;
                    }
                    fileInfo.CopyTo(destFolder + Path.DirectorySeparatorChar + fileInfo.Name, true);
                    Intel.SBA.Utils.SbaLogger.Instance.Info(Resources_Wizard.Successfully_Copied + file);
                }
                catch (Exception e)
                {
                    Intel.SBA.Utils.SbaLogger.Instance.Error(Resources_Wizard.Failed_to_copy_file + fileInfo.FullName + " " + e.Message);
                }
            }

            foreach (string subfolder in Directory.GetDirectories(sourceFolder))
            {
                DirectoryInfo subFolder = new DirectoryInfo(subfolder);
                CopyFilesWithOverWrite(subfolder, destFolder + Path.DirectorySeparatorChar + subFolder.Name, copyOrderFiles);

            }
        }

        /// <summary>
        /// Returns true only when HKLM\Software\Intel\WirelessCCD gives a folder that contains the
        /// expected executable and that file passes the signature root-hash check. A missing key or
        /// value throws inside the try and gives false.
        /// </summary>
        public static bool CheckConnectCenterSWOnPc()
        {
            
            string path = @"Software\Intel\WirelessCCD";
            string keyName = @"PROSetBinDir";
            string proSetFileName = "ccdash.exe";


            if ((int)Intel.SBA.Utils.WindowsVersion.Version >= 8)
                proSetFileName = "IntelConnectCenter.exe";
            
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
                string proSetBinPath = rk.GetValue(keyName).ToString();

                // Plain concatenation, so the registry value must end with a path separator for
                // the result to point inside that folder.
                proSetFileName = proSetBinPath + proSetFileName;    // ccdash or IntelConnectCenter

                if (!File.Exists(proSetFileName))
                {
                    return false; 
                }

                if (!Authenticode.VerifyFileSignatureRootHash(proSetFileName, Authenticode.IntelConnectCenterHash))
                {
                    return false;
                }

                return true; 
            }
            catch
            { 
                return false;
            }
            
        }

        /// <summary>
        /// A missing SBA key or a missing Version value counts as compatible. Otherwise the result
        /// is true only if the installed version string contains an entry of validVersions as a
        /// substring; for example, "2.1.5" matches an entry "2.1". Exceptions are logged and give
        /// false.
        /// </summary>
        public static bool IsSbaWizardCompatible()
        {
            try
            {
                RegistryKey key = Intel.SBA.Utils.RegistryInterface.SbaRegistryKey;
                if (key ==  null)
                {
                    return true;
                }
                string installedVersion = (string)key.GetValue("Version");
                if (installedVersion == null)
                {
                    key.Close();
                    return true;
                }
                key.Close();
                Intel.SBA.Utils.SbaLogger.Instance.Info("Current Installed Version: " + installedVersion);
                if (GlobalApplicationInfo.validVersions.Any(ver => installedVersion.Contains(ver)))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Intel.SBA.Utils.SbaLogger.Instance.Error(e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Installed means only that the SBA registry key could be obtained. An exception while
        /// getting it is logged and counts as not installed.
        /// </summary>
        public static bool IsSbaInstalled()
        {
            try
            {
                RegistryKey key = Intel.SBA.Utils.RegistryInterface.SbaRegistryKey;
                if(key ==  null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Intel.SBA.Utils.SbaLogger.Instance.Error(e.ToString());
            }
            return false;

        }
    }
}
