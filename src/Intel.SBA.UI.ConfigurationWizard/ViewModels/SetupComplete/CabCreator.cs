/*
 * Builds a customization CAB in a fresh temporary folder, then embeds it with an optional icon
 * into a copy of the unsigned bootstrapper and signs that copy. CreateCab(bool, bool, string)
 * fills ResellerId, Install and Theme folders from the external setup folder, the certificate
 * directory, the customized files and the chosen setup file; when signing it also exports the
 * certificate chain and adds the certificate to local stores. The folder is packed into
 * CabDestPath and deleted in a finally block. PackCabAsResource reads CabDestPath, so it must run
 * after CreateCab. Both rely on static state such as the selected certificate.
 */
using Intel.SBA.UI.ConfigurationWizard.Properties;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Windows.Forms;
    using Intel.SBA.UI.ConfigurationWizard.ViewModels.Certificate;
    using Intel.SBA.UI.ConfigurationWizard.ViewModels.CompanyLogo;
    using Intel.SBA.UI.ConfigurationWizard.ViewModels.ScaleInstaller;
    using Intel.SBA.Utils;
    using Microsoft.Deployment.Compression;
    using Microsoft.Deployment.Compression.Cab;

    /// <summary>
    /// Class that creates a CAB file with the specific customizations.
    /// </summary>
    public class CabCreator
    {
        #region Constants

        /// <summary>
        /// Certificate folder name;
        /// </summary>
        private const string CertificatesFolderName = @"Certificates\";

        /// <summary>
        /// Name prefix: CopyFilesWithOverWrite skips any file whose name starts with this, in every
        /// source folder and at every depth.
        /// </summary>
        private const string HealthCenterIntelName = @"HealthCenterDataIntel";

        #endregion constants

        #region Private Static Variables

        /// <summary>
        /// The relative path to external setup folder
        /// </summary>
        public static readonly string ExternelSetupFolder = Path.GetDirectoryName(Application.ExecutablePath) + "\\ExternalSetup";

        public static readonly string SignedSbabootstrapper = Path.GetDirectoryName(Application.ExecutablePath) + "\\ScaleBootstrapper.exe";

        /// <summary>
        /// PackCabAsResource copies this file to InstalDestPath and writes resources only into the
        /// copy, so this file itself is never modified.
        /// </summary>
        public static readonly string NotSignedSbabootstrapper = Path.GetDirectoryName(Application.ExecutablePath) + "\\ScaleBootstrapper.bin";

        /// <summary>
        /// The relative path to customization a CAB files folder
        /// </summary>
        public static readonly string CustomizedFiles = Intel.SBA.Common.Configuration.GlobalApplicationInfo.ApplicationDataPath;

        /// <summary>
        /// The relative path to customization Images  folder
        /// </summary>
        public static readonly string SbaImagesFolder = CustomizedFiles + @"\WizardImages";

        /// <summary>
        /// the path where the CAB file will be created, its a temp path
        /// </summary>
        public static readonly string DestPath = ConfigurationWizardViewModelBase.DestPath;

        /// <summary>
        /// the final CAB file path
        /// </summary>
        public static readonly string CabDestPath = DestPath + ScaleInstallerViewModel.Installcab;

        /// <summary>
        /// Built by plain string concatenation like CabDestPath, so any separator between the
        /// folder and the file name has to come from DestPath or the name itself.
        /// </summary>
        public static readonly string InstalDestPath = DestPath + ScaleInstallerViewModel.Installexe;

        /// <summary>
        /// list of all the unwanted directories
        /// </summary>
        private static readonly List<string> UnwantedDirectories = new List<string>
                                                                       {
                                                                           "Logs",
                                                                           "IUM",
                                                                           "Gui Data"
                                                                       };

        /// <summary>
        /// list of all the unwanted files
        /// </summary>
        private static readonly List<string> UnwantedFiles = new List<string>
                                                                 {
                                                                     "IntelSbaMessagesData.bin",
                                                                     "ServiceData.bin"
                                                                 };


        #endregion Private Static Variables

        #region Public Methods

        /// <summary>
        /// Creats a temp folder
        /// </summary>
        /// <returns> The path to the Temp folder.</returns>
        public static string CreateTempFolder()
        {
            // A new GUID names the folder, so each call gets its own empty folder under the user's
            // temp path.
            DirectoryInfo folder = new DirectoryInfo(Path.GetTempPath() + Path.DirectorySeparatorChar + Guid.NewGuid());
            folder.Create();

            // The static Directory.Exists is used because DirectoryInfo.Exists on this object is
            // cached from before Create ran.
            if (!Directory.Exists(folder.FullName))
            {
                throw new DirectoryNotFoundException(Resources_Wizard.CabCreator_Exception_Temp_Folder_Not_Found + folder.FullName);
            }

            // The path has no trailing separator; callers append Path.DirectorySeparatorChar
            // themselves.
            return folder.FullName;
        }

        /// <summary>
        /// Create the cab file.
        /// </summary>
        /// <param name="installSbaAsPartOfThePacakge">needs to pakage SBA in the cab</param>
        /// <param name="signCab">whether the selected certificate chain is added to the cab</param>
        /// <param name="resellerId">the reseller id the company logos page holds</param>
        public static void CreateCab(bool installSbaAsPartOfThePacakge, bool signCab, string resellerId)
        {
            // Every step below writes into this folder. The finally block removes it whether
            // packing succeeds or throws, unless the delete itself fails.
            string tempPath = CreateTempFolder();
            try
            {
                // Runs first; any failure here is wrapped in SBAException and ends the run before
                // the other folders are made.
                CreateFileForResellerId(tempPath, resellerId);
                Directory.CreateDirectory(tempPath + Path.DirectorySeparatorChar + "Install");

                // ExportCert and CopyOldCertificates write into this folder, so it has to exist
                // before the chain is exported.
                if (signCab)
                {
                    Directory.CreateDirectory(tempPath + Path.DirectorySeparatorChar + "Certificates");
                    File.WriteAllText(tempPath + Path.DirectorySeparatorChar + "Certificates" + Path.DirectorySeparatorChar + "EmptyFile.txt", "");
                }

                // Created unconditionally. IntelSBAImages gets no files in this method, and Theme
                // is filled from CustomizedFiles further down.
                Directory.CreateDirectory(tempPath + Path.DirectorySeparatorChar + "IntelSBAImages");
                Directory.CreateDirectory(tempPath + Path.DirectorySeparatorChar + "Theme");

                if (signCab)
                {
                    // Build walks from the selected certificate up through its issuers.
                    // ChainElements lists the leaf first and the root last, and each element is
                    // written as a .cer file named by its thumbprint. Build's return value is not
                    // checked, so whatever elements were found are exported.
                    X509Chain chain = new X509Chain();
                    chain.Build(FeatureViewModel.SelectedCert);

                    foreach (X509ChainElement certElement in chain.ChainElements)
                    {
                        ExportCert(tempPath, certElement.Certificate);
                        SbaLogger.Instance.Verbose(certElement.Certificate.Subject);
                    }

                    // Runs after the export, and the copy skips names that already exist, so a
                    // certificate from the current chain wins over an old one with the same
                    // thumbprint file name.
                    if (ConfigurationWizardViewModelBase.ImportSettingsFromOldSetup)
                    {
                        CopyOldCertificates(tempPath + Path.DirectorySeparatorChar + CertificatesFolderName);
                    }

                    // Comes after both the export and the old-certificate copy, so it sees the
                    // complete folder contents.
                    SetupCompleteViewModel.InstallCertificates(tempPath + Path.DirectorySeparatorChar + CertificatesFolderName);

                    InstallPfx();
                }

                // A missing setup file throws FileNotFoundException here, and the finally block
                // still cleans up.
                if (installSbaAsPartOfThePacakge)
                {
                    AddSetupExeToPackage(tempPath);
                }

                // Order matters: both copies land in Install with overwrite, so a file from the
                // certificate directory replaces a same-named file from the external setup folder.
                CopyFilesWithOverWrite(ExternelSetupFolder, tempPath + Path.DirectorySeparatorChar + "Install");
                CopyFilesWithOverWrite(CertificateUtils.CWCertDirectory, tempPath + Path.DirectorySeparatorChar + "Install");

                // When the source is CustomizedFiles, the copy below drops UnwantedFiles only at
                // its top level. Folders named in UnwantedDirectories, such as Logs, are dropped
                // at every level of every copy.
                FileSystemAccessControl.ClearFolderAcls(CustomizedFiles);

                // copy company logo and CW images
                CopyFilesWithOverWrite(CustomizedFiles, tempPath + Path.DirectorySeparatorChar + "Theme");

                // Packing runs while the tree still exists; only after it returns or throws does
                // the finally block delete it.
                CreateCab(tempPath);
            }
            finally
            {
                // DeleteRecursive throws SBAException if the folder is missing or cannot be
                // deleted. An exception thrown from finally replaces any exception already in
                // flight.
                FolderManager.DeleteRecursive(tempPath);
            }
        }

        /// <summary>
        /// Copies each file from the Certificates folder of the extracted old setup into
        /// destinationFolder, keeping the names. Only the top level is read, and a missing source
        /// folder copies nothing and is not an error.
        /// </summary>
        private static void CopyOldCertificates(string destinationFolder)
        {
            DirectoryInfo certificatePath = new DirectoryInfo(Path.Combine(ConfigurationWizardViewModelBase.ExtractedFolderPath,
                                                                      CertificatesFolderName));
            if (!certificatePath.Exists)
            {
                return;
            }

            foreach (FileInfo certfile in certificatePath.GetFiles())
            {
                if (certfile != null)
                {
                    string destinationPath = Path.Combine(destinationFolder, certfile.Name);
                    // Existing names are skipped rather than overwritten. That keeps the exported
                    // chain, and File.Copy without overwrite would otherwise throw on a clash.
                    if (!File.Exists(destinationPath))
                    {
                        File.Copy(certfile.FullName, destinationPath);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the selected installation file into Install under the name setup.exe.
        /// CopySingleFileWithOverWrite keeps the source name, so a differently named file is first
        /// copied to tempPath\setup.exe and copied on from there, and the intermediate copy is
        /// deleted. For example, Pkg.exe ends up as tempPath\Install\setup.exe.
        /// </summary>
        private static void AddSetupExeToPackage(string tempPath)
        {
            var setupPath = ConfigurationWizardViewModelBase.SbaSelectedInstallationFile;
            var setupFile = new FileInfo(setupPath);

            if (setupFile.Exists)
            {
                // The comparison is ordinal and case-sensitive, so SETUP.EXE also takes this
                // branch and ends up as lower-case setup.exe.
                if (!setupFile.Name.Equals("setup.exe"))
                {
                    var newFileName = tempPath + Path.DirectorySeparatorChar + "setup.exe";
                    File.Copy(setupFile.FullName, newFileName, true);
                    CopySingleFileWithOverWrite(newFileName, tempPath + Path.DirectorySeparatorChar + "Install");
                    File.Delete(newFileName);
                }
                else
                {
                    CopySingleFileWithOverWrite(setupPath, tempPath + Path.DirectorySeparatorChar + "Install");
                }
            }
            else
            {
                throw new FileNotFoundException(Resources_Wizard.CabCreator__Exception_Setup_exe_File_was_not_found + setupPath);
            }
        }

        /// <summary>
        /// Adds the selected certificate to four stores in turn: My and Root, each for LocalMachine
        /// and for CurrentUser. Each store has its own try block, so a failure in one is logged as
        /// a warning and the next store is still tried. Nothing is thrown to the caller. A copy
        /// already present is removed before the certificate is added.
        /// </summary>
        private static void InstallPfx()
        {
            // Lets a catch block close the store only when Open succeeded and Close had not yet
            // run.
            bool isOpen = false;
            X509Store store = new X509Store();
            try
            {
                store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                isOpen = true;
                // Remove followed by Add makes the store hold this certificate instance in place
                // of an equal one already there.
                if (store.Certificates.Contains(FeatureViewModel.SelectedCert))
                {
                    SbaLogger.Instance.Info("Contains: My,LocalMachine");
                    store.Remove(FeatureViewModel.SelectedCert);
                }
                store.Add(FeatureViewModel.SelectedCert);
                store.Close();
                isOpen = false;
                SbaLogger.Instance.Info("Installed successfully: My,LocalMachine");
            }
            catch (Exception e)
            {
                try
                {
                    if (isOpen)
                    {
                        store.Close();
                    }
                }
                catch (Exception ee)
                {
                    SbaLogger.Instance.Warning(ee.Message);
                }

                SbaLogger.Instance.Warning("Installed successfully: My,LocalMachine");
                SbaLogger.Instance.Warning(Resources_Wizard.Failed_to_Install_Certificates + e.Message);
            }

            try
            {
                // Same steps as above, for the current user's personal store.
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                isOpen = true;
                if (store.Certificates.Contains(FeatureViewModel.SelectedCert))
                {
                    SbaLogger.Instance.Info("Contains: My,CurrentUser");
                    store.Remove(FeatureViewModel.SelectedCert);
                }
                store.Add(FeatureViewModel.SelectedCert);
                store.Close();
                isOpen = false;
                SbaLogger.Instance.Info("Installed successfully: My,CurrentUser");
            }
            catch (Exception e)
            {
                try
                {
                    if (isOpen)
                    {
                        store.Close();
                    }
                }
                catch (Exception ee)
                {
                    SbaLogger.Instance.Warning(ee.Message);
                }

                SbaLogger.Instance.Warning("Installed successfully: My,CurrentUser");
                SbaLogger.Instance.Warning(Resources_Wizard.Failed_to_Install_Certificates + e.Message);
            }

            try
            {
                // The Root stores hold trusted roots, so these two blocks make the selected
                // certificate trusted for the machine and for the user.
                store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                isOpen = true;
                if (store.Certificates.Contains(FeatureViewModel.SelectedCert))
                {
                    SbaLogger.Instance.Info("Contains: Root,LocalMachine");
                    store.Remove(FeatureViewModel.SelectedCert);
                }
                store.Add(FeatureViewModel.SelectedCert);
                store.Close();
                isOpen = false;
                SbaLogger.Instance.Info("Installed successfully: Root,LocalMachine");
            }
            catch (Exception e)
            {
                try
                {
                    if (isOpen)
                    {
                        store.Close();
                    }
                }
                catch (Exception ee)
                {
                    SbaLogger.Instance.Warning(ee.Message);
                }

                SbaLogger.Instance.Warning("Installed successfully: Root,LocalMachine");
                SbaLogger.Instance.Warning(Resources_Wizard.Failed_to_Install_Certificates + e.Message);
            }

            try
            {
                // Same steps for the current user's Root store.
                store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                isOpen = true;
                if (store.Certificates.Contains(FeatureViewModel.SelectedCert))
                {
                    SbaLogger.Instance.Info("Contains: Root,CurrentUser");
                    store.Remove(FeatureViewModel.SelectedCert);
                }
                store.Add(FeatureViewModel.SelectedCert);
                store.Close();
                isOpen = false;
                SbaLogger.Instance.Info("Installed successfully: Root,CurrentUser");
            }
            catch (Exception e)
            {
                try
                {
                    if (isOpen)
                    {
                        store.Close();
                    }
                }
                catch (Exception ee)
                {
                    SbaLogger.Instance.Warning(ee.Message);
                }

                SbaLogger.Instance.Warning("Installed successfully: Root,CurrentUser");
                SbaLogger.Instance.Warning(Resources_Wizard.Failed_to_Install_Certificates + e.Message);
            }
        }

        /// <summary>
        /// Exports the certificate.
        /// </summary>
        /// <param name="tempPath">The temp path.</param>
        /// <param name="cert">The cert.</param>
        private static void ExportCert(string tempPath, X509Certificate2 cert)
        {
            // X509ContentType.Cert exports only the public certificate in DER form, with no
            // private key. The thumbprint file name means the same certificate is written once,
            // and a repeat overwrites it.
            byte[] certByte = cert.Export(X509ContentType.Cert);
            File.WriteAllBytes(tempPath + Path.DirectorySeparatorChar + CertificatesFolderName + cert.Thumbprint + ".cer",
                               certByte);
        }

        /// <summary>
        /// Creates the reseller id file
        /// </summary>
        /// <param name="tempPath">the local CAB files path</param>
        /// <param name="resellerId">the reseller id the company logos page holds</param>
        private static void CreateFileForResellerId(string tempPath, string resellerId)
        {
            // Any failure, such as a missing old ResellerId.txt when importing or a write error,
            // is wrapped in one SBAException that keeps the inner exception.
            try
            {
                var resellerIdFilePath = tempPath + Path.DirectorySeparatorChar + "ResellerId" + Path.DirectorySeparatorChar + "ResellerId.txt";
                if (File.Exists(resellerIdFilePath))
                    File.Delete(resellerIdFilePath);

                Directory.CreateDirectory(tempPath + Path.DirectorySeparatorChar + "ResellerId");

                // When importing, the old setup's file is copied as-is and the resellerId argument
                // goes unused.
                if (ConfigurationWizardViewModelBase.ImportSettingsFromOldSetup)
                {
                    CopyResellerIdFile(resellerIdFilePath);
                }
                else
                {
                    CreateResellerIdFromWmi(resellerIdFilePath, resellerId);
                }
            }
            catch (Exception exception)
            {
                throw new SBAException(Resources_Wizard.CabCreator_Error_occur_creating_the_resselerID_folder, exception);
            }
        }

        /// <summary>
        /// Writes the code as UTF-8 text with no trailing newline.
        /// </summary>
        private static void CreateResellerIdFromWmi(string destPath, string resellerCode)
        {
            // The page starts from the id WMI gives and holds what the user typed over it.
            // AppendAllText creates the file when absent. Because the folder is fresh, the file
            // holds only this code.
            File.AppendAllText(destPath, resellerCode);
        }

        /// <summary>
        /// File.Copy without overwrite throws if the source is missing or the destination already
        /// exists. The caller deletes any earlier file first and wraps either error.
        /// </summary>
        private static void CopyResellerIdFile(string destinationPath)
        {
            var sourcePath = ConfigurationWizardViewModelBase.ExtractedFolderPath + @"\ResellerId\ResellerId.txt";
            File.Copy(sourcePath, destinationPath);
        }

        /// <summary>
        /// Creates a cab as per the specifications at temp path
        /// </summary>
        /// <param name="tempPath">the path of the folder to be packed into the cab.</param>
        private static void CreateCab(string tempPath)
        {
            // Packs the whole tempPath tree, subfolders included, into CabDestPath, with paths
            // stored relative to tempPath. DestPath is created if needed. Any failure is rethrown
            // as an SBAException.
            try
            {
                if (!Directory.Exists(DestPath))
                {
                    Directory.CreateDirectory(DestPath);
                }

                // create cab     
                CabInfo myCabInfo = new CabInfo(CabDestPath);
                myCabInfo.Pack(tempPath, true, CompressionLevel.Normal, null);
                myCabInfo.Refresh();
            }
            catch (Exception)
            {
                throw new SBAException(Resources_Wizard.CabCreator_Error_occur_when_creating_the_cab_file_itself);
            }
        }

        /// <summary>
        /// Copies one folder to another with overwriting.
        /// </summary>
        /// <param name="sourceFolder">The source folder.</param>
        /// <param name="destFolder">The destination folder.</param>
        private static void CopyFilesWithOverWrite(string sourceFolder, string destFolder)
        {
            // Recursive copy that handles files first and then each subfolder into a same-named
            // subfolder of destFolder. destFolder is created when missing, and existing files are
            // overwritten.
            DirectoryInfo destinationDir = new DirectoryInfo(destFolder);
            if (!destinationDir.Exists)
            {
                destinationDir.Create();
            }

            //// first copy the files...
            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                FileInfo fileInfo = new FileInfo(file);

                try
                {
                    // sourceFolder is compared as a string with CustomizedFiles. The UnwantedFiles
                    // filter therefore applies only at the top of that folder, because nested
                    // calls pass longer paths. For example, ServiceData.bin directly in
                    // CustomizedFiles is skipped, while Sub\ServiceData.bin is copied.
                    if ((sourceFolder != CustomizedFiles) || !UnwantedFiles.Contains(fileInfo.Name))
                    {
                        // This prefix check is case-sensitive and applies to every source at every
                        // depth.
                        if (!fileInfo.Name.StartsWith(HealthCenterIntelName))
                        {
                            fileInfo.CopyTo(destFolder + Path.DirectorySeparatorChar + fileInfo.Name, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    // One failing file aborts the whole copy; the message names the destination
                    // folder, not the file.
                    throw new SBAException(Resources_Wizard.CabCreat_Error_occur_when_copying_this_folder + destFolder, e);
                }
            }

            //// ...then copy the directories
            foreach (string directory in Directory.GetDirectories(sourceFolder))
            {
                DirectoryInfo directorInfo = new DirectoryInfo(directory);
                // The name must match exactly, including case, so a folder called logs would still
                // be copied.
                if (!UnwantedDirectories.Contains(directorInfo.Name))
                {
                    CopyFilesWithOverWrite(directory, destFolder + Path.DirectorySeparatorChar + directorInfo.Name);
                }
            }
        }

        /// <summary>
        /// Copies the single file with over write.
        /// </summary>
        /// <param name="sourceFile">The source file.</param>
        /// <param name="destFolder">The destination folder.</param>
        /// <exception cref="SBAException"></exception>
        private static void CopySingleFileWithOverWrite(string sourceFile, string destFolder)
        {
            // Copies one file into destFolder under its own name, replacing any existing file.
            // Copy errors are wrapped in SBAException naming the source.
            DirectoryInfo destinationDir = new DirectoryInfo(destFolder);
            if (!destinationDir.Exists)
            {
                destinationDir.Create();
            }

            try
            {
                FileInfo fileInfo = new FileInfo(sourceFile);
                File.Copy(fileInfo.FullName, destFolder + Path.DirectorySeparatorChar + fileInfo.Name, true);
            }
            catch (Exception e)
            {
                throw new SBAException(Resources_Wizard.CabCreator_Error_occur_when_copying_the_file + sourceFile, e);
            }
        }

        /// <summary>
        /// Packs the cab as resource.
        /// </summary>
        /// <param name="cert">a certificate used for signing the final setup</param>
        /// <param name="iconPath">a path to the icon to be used in the installer</param>
        public static void PackCabAsResource(CertificateData cert, string iconPath)
        {
            // Each run starts from a fresh copy of the unsigned bootstrapper, so resources from an
            // earlier run's output are overwritten.
            File.Copy(NotSignedSbabootstrapper, InstalDestPath, true);

            // Passing false keeps the bootstrapper's existing resources; only the ones written
            // below are added or replaced.
            IntPtr hResource = NativeMethods.BeginUpdateResource(InstalDestPath, false);
            if (hResource.ToInt32() == 0)
            {
                throw new SBAException(String.Format(Resources_Wizard.CabCreator_PackCabAsResource_Error_embedding_the_cab_in_final ,Marshal.GetLastWin32Error()));
            }

            // The CAB must already exist at CabDestPath and is read whole into memory. The array
            // is pinned so the garbage collector cannot move it while its address is handed to
            // UpdateResource.
            byte[] cabBytes = File.ReadAllBytes(CabDestPath);
            GCHandle pinnedCab = GCHandle.Alloc(cabBytes, GCHandleType.Pinned);
            try
            {
                IntPtr lpResLock = pinnedCab.AddrOfPinnedObject();

                // Stores the CAB under type RtRcData and id IidInstallCab with language 0. None of
                // the updates reach the file until EndUpdateResource commits them.
                if (!NativeMethods.UpdateResource(hResource, RtRcData, IidInstallCab, 0,
                    lpResLock, (uint)cabBytes.Length))
                {
                    // Passing true discards the update, which releases the handle and the file;
                    // the error is read first, as that call sets its own.
                    int error = Marshal.GetLastWin32Error();
                    NativeMethods.EndUpdateResource(hResource, true);
                    throw new SBAException(String.Format(Resources_Wizard.CabCreator_PackCabAsResource_Error_embedding_the_cab_in_final_setup_UpdateResource ,error));
                }

                // The icons go through the same update handle, so they are committed together with
                // the CAB. Icon errors are only logged and do not stop the packing.
                ChangeInstallPackageIcon(iconPath, hResource);

                // Passing false writes all pending updates, the CAB and any icons, to
                // InstalDestPath in one step.
                if (!NativeMethods.EndUpdateResource(hResource, false))
                {
                    throw new SBAException(String.Format(Resources_Wizard.CabCreator_PackCabAsResource_Error_embedding_the_cab_in_final_setup_UpdateResource, Marshal.GetLastWin32Error()));
                }
            }
            finally
            {
                // Runs on every path, including the throws above, so the pinned array is always
                // released.
                pinnedCab.Free();
            }
     
            //Need to sign the file now
            Thread.Sleep(1000);

            // Signing comes last, after EndUpdateResource, because any later resource change would
            // alter the file and invalidate the signature.
            PowerShellScriptLauncher.SignFile(cert.CertificatePath, cert.CertificatePassword, InstalDestPath);
        }

        /// <summary>
        /// Replaces the installer's icons through the open update handle. The icon group goes under
        /// id 1, and each image goes under RtIcon id 1+i, the same nID that IconFile writes into
        /// that image's group entry. A blank path does nothing, and any exception is logged rather
        /// than thrown.
        /// </summary>
        private static void ChangeInstallPackageIcon(string iconPath, IntPtr hResource)
        {
            //http://stackoverflow.com/questions/4548789/modifying-an-embedded-icon-ico-via-c-sharp?rq=1

            //http://support.microsoft.com/kb/131462
            try
            {
                if (!StringUtils.IsTrimmedStringNullOrEmpty(iconPath))
                {
                    var iconFile = new IconFile();
                    iconFile.Load(iconPath);

                    var iconGroupBytes = iconFile.GetIconGroupData();
                    NativeMethods.UpdateResource(hResource, RtIconGroup, 1, 0, iconGroupBytes, (uint)iconGroupBytes.Length);

                    int iconsFromIconfile = iconFile.IconsCount;

                    // The RtIcon id 1+i must equal the nID that CreatGrpEntry gives entry i.
                    for (int i = 0; i < iconsFromIconfile; i++)
                    {
                        byte[] res = iconFile[i];
                        NativeMethods.UpdateResource(hResource, RtIcon, (uint)(1 + i), 0, res, (uint)res.Length);
                    }

                    // Example: a three-image file writes its images under ids 1 to 3, and ids 4 to
                    // 10 each get a copy of image 0.
                    if (iconsFromIconfile < 10 && iconsFromIconfile > 0) //Should be 10 icons for XP need to copy the first one
                    {
                        for (int i = iconsFromIconfile; i < 10; i++)
                        {
                            byte[] res = iconFile[0];
                            NativeMethods.UpdateResource(hResource, RtIcon, (uint)(1 + i), 0, res, (uint)res.Length);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to change package icon");
            }
        }

        #endregion Public Methods

        /// <summary>
        /// P/Invoke declarations for the Win32 resource-update calls. SetLastError = true is what
        /// lets Marshal.GetLastWin32Error report their failures.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern IntPtr BeginUpdateResource(string pFileName,
                [MarshalAs(UnmanagedType.Bool)] bool bDeleteExistingResources);

            /// <summary>
            /// Overload with an int name and a raw pointer, used for the pinned CAB buffer.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool UpdateResource(
                IntPtr hUpdate, uint lpType, int lpName, ushort wLanguage, IntPtr lpData, uint cbData);

            /// <summary>
            /// Overload with a managed byte array, which the runtime marshals for the duration of
            /// the call, so the icon data needs no manual pinning.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern int UpdateResource(
                IntPtr hUpdate,       // Update-file handle.
                uint lpType,         // Resource type.
                uint lpName,         // Resource name.
                ushort wLanguage,    // Language identifier.
                byte[] lpData,       // Resource data.
                uint cbData);        // Length of resource data.

            /// <summary>
            /// fDiscard set to true drops all pending updates; false writes them to the file.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool EndUpdateResource(IntPtr hUpdate, bool fDiscard);
        }

        /// <summary>
        /// Installation packages icon identifier in the resource.
        /// </summary>
        private const int RtIcon = 3;

        /// <summary>
        /// Installation packages group icon identifier in the resource.
        /// </summary>
        private const int RtIconGroup = 14;

        /// <summary>
        /// Resource type passed to UpdateResource for the embedded CAB bytes.
        /// </summary>
        private const int RtRcData = 10;

        /// <summary>
        /// Resource id under which the CAB bytes are stored in the installer.
        /// </summary>
        private const int IidInstallCab = 1200;

        public static bool TmpCreated = false;
        public static string TempPath;
    }

    /// <summary>
    /// Folder manager
    /// </summary>
    public static class FolderManager
    {
        /// <summary>
        /// Deletes the recursive.
        /// </summary>
        /// <param name="tempFolder">The temp folder.</param>
        /// <exception cref="SBAException"></exception>
        public static void DeleteRecursive(string tempFolder)
        {
            // Clears file attributes at each level, since a read-only file would make the
            // recursive Delete throw. Each recursive call already removes its subfolder, so the
            // final Delete(true) only has this level's files and the folder itself left. Any
            // failure is wrapped in SBAException.
            DirectoryInfo dir = new DirectoryInfo(tempFolder);

            if (dir.Exists)
            {
                try
                {
                    foreach (FileInfo fileInfo in dir.GetFiles())
                    {
                        fileInfo.Attributes = FileAttributes.Normal;
                    }

                    foreach (DirectoryInfo directoryInfo in dir.GetDirectories())
                    {
                        DeleteRecursive(directoryInfo.FullName);
                    }
                    
                    dir.Delete(true);
                }
                catch (Exception ex)
                {
                    throw new SBAException(Resources_Wizard.CabCreator_Exception_Error_occur_trying_to_delete_the_TMP_folder + tempFolder, ex);
                }
            }
            else
            {
                // A folder that does not exist is treated as an error here, not as nothing to do.
                throw new SBAException(Resources_Wizard.CabCreator_Exception_Error_occur_trying_to_delete_the_TMP_folder + tempFolder);
            }
        }
    }
}
