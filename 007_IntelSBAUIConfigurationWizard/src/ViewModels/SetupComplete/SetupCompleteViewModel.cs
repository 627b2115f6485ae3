using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Media.Imaging;
using Intel.SBA.Common.Contracts;
using Intel.SBA.PCHealthCenter.Common;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
    /// <summary>
    /// The "Setup complete" page. Here: the helpers that other pages and CabCreator call.
    /// </summary>
    internal class SetupCompleteViewModel : FeatureViewModel
    {
        /// <summary>
        /// Copies an image into <paramref name="destinationFolder"/> as <paramref name="newName"/>
        /// (creating the folder, replacing a file of that name) and returns the copy's image.
        /// </summary>
        public static BitmapImage CopyFileAndChangeName(string sourcePath, string destinationFolder, string newName)
        {
            Directory.CreateDirectory(destinationFolder);
            string destination = Path.Combine(destinationFolder, newName);
            File.Copy(sourcePath, destination, true);
            return new BitmapImage(new Uri(destination));
        }

        /// <summary>
        /// Trusts the certificates (*.cer) of <paramref name="folder"/> on this computer: a
        /// self-signed one as a root, any other as an intermediate authority.
        /// </summary>
        public static void InstallCertificates(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.cer"))
            {
                var certificate = new X509Certificate2(file);
                StoreName storeName = certificate.Subject == certificate.Issuer ? StoreName.Root : StoreName.CertificateAuthority;
                var store = new X509Store(storeName, StoreLocation.LocalMachine);
                try
                {
                    store.Open(OpenFlags.ReadWrite);
                    store.Add(certificate);
                    SbaLogger.Instance.Info("Certificate installed: " + certificate.Subject);
                }
                catch (Exception e)
                {
                    SbaLogger.Instance.Error(e, "Certificate not installed: " + certificate.Subject);
                }
                finally
                {
                    store.Close();
                }
            }
        }

        public static SoftwareData FindInSoftwareToMonitorList(List<SoftwareData> list, Guid guid)
        {
            return list == null ? null : list.FirstOrDefault(item => item != null && item.Guid == guid);
        }

        public static HealthCenterConfigurationItem FindInPcHealthTaskList(List<HealthCenterConfigurationItem> list, Guid guid)
        {
            return list == null ? null : list.FirstOrDefault(item => item != null && item.Guid == guid);
        }

        public static ApplicationModelBase FindInCustomAppList(List<ApplicationModelBase> list, Guid guid)
        {
            return list == null ? null : list.FirstOrDefault(item => item != null && item.Guid == guid);
        }
    }
}
