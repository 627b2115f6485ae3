using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Media.Imaging;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Common.UI.Controls;
using Intel.SBA.PCHealthCenter.Common;
using Intel.SBA.SoftwareMonitor.Common;
using Intel.SBA.UI.ConfigurationWizard.Internal;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization;
using Intel.SBA.Utils;

namespace Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete
{
    /// <summary>
    /// The last page, "Setup complete". Finish (its validation) saves what the pages set into the
    /// data folder (and its translations), re-brands this computer's shortcuts, and when the scale
    /// installer page asked for one builds the package: the CAB, wrapped into the signed installer
    /// when a certificate was chosen, else set beside the pre-signed bootstrapper. Also the helpers
    /// that other pages and CabCreator call.
    /// </summary>
    [Feature]
    internal class SetupCompleteViewModel : FeatureViewModel
    {
        public SetupCompleteViewModel()
        {
            Name = Resources_Wizard.SetupCompleteViewModel_SETUP_COMPLETE;
            AvailableEdition = Product.All;
            Validation += SetupCompleteViewModelValidation;
        }

        private void SetupCompleteViewModelValidation(object sender, CancelEventArgs e)
        {
            // Each step stops the finish at its first failure, so the user stays on the page.
            e.Cancel = !Run(Resources_Wizard.SetupCompleteViewModel_Failed_to_create_the_costumization_wizard, () =>
                {
                    SaveSettings();
                    SaveTranslations();
                    // Before the package: the .reg files it writes travel in the data folder.
                    ShortcutsManager.CreateShortcuts(false);
                    PreBundleHelper.InstallPreBundleApplications();
                    PreBundleHelper.DeleteTempPreBundleFiles();
                });
            if (e.Cancel || !CreateCabFile)
            {
                return;
            }

            bool sign = SelectedCertData != null;
            e.Cancel = !Run(Resources_Wizard.ScaleInstaller_PackageCreation_Failed, () => CabCreator.CreateCab(InstallSbaAsPartOfThePacakge, sign, ResellerId));
            if (e.Cancel)
            {
                return;
            }
            if (sign)
            {
                string icon = UiSettingsData.DesktopIconOriginalString;
                e.Cancel = !Run(Resources_Wizard.SetupCompleteViewModel_Failed_to_sign_the_costumization, () =>
                    CabCreator.PackCabAsResource(SelectedCertData, string.IsNullOrEmpty(icon) ? null : Path.Combine(GlobalApplicationInfo.ApplicationDataPath, icon)));
            }
            else
            {
                // Unsigned: the CAB lies beside the bootstrapper that came signed.
                e.Cancel = !Run(Resources_Wizard.SetupCompleteViewModel_Failed_to_copy_pre_signed_bootstrapper, () =>
                    File.Copy(CabCreator.SignedSbabootstrapper, CabCreator.InstalDestPath, true));
            }
        }

        private static bool Run(string failure, Action step)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception ex)
            {
                SbaLogger.Instance.Error(ex);
                MessageBoxView.WizardError(failure + Environment.NewLine + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Saves every page's data in the data folder. The company logos page keeps its logos
        /// aside (OemLogo, ResellerLogo): they go into the settings of the edition.
        /// </summary>
        private void SaveSettings()
        {
            if (IsOemWizard)
            {
                if (UiSettingsData.FullFileName == null)
                {
                    UiSettingsData.FullFileName = GlobalApplicationInfo.ApplicationDataPath + LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataXmlFileName);
                }
                if (OemLogo != null)
                {
                    UiSettingsData.OemLogo = InDataFolder(OemLogo);
                    UiSettingsData.ResellerLogo = InDataFolder(ResellerLogo);
                }
                UiSettingsData.Save();
            }
            if (IsSbaWizard)
            {
                if (OemLogo != null)
                {
                    ResellerUiSettingsData.OemLogo = InDataFolder(OemLogo);
                    ResellerUiSettingsData.ResellerLogo = InDataFolder(ResellerLogo);
                }
                ResellerUiSettingsData.Save();
            }

            if (IsIntelAppsChanged)
            {
                UiIntelApplicationsData.Save();
            }
            UiAllApplicationsData.Save();
            // The backup application and the pre-bundled ones are not on the custom apps page.
            SaveNewFile(UiCustomApplicationsData, file => file.Applications, CustomAppDeleted, NonLocalizedMessagesId.UiApplications,
                app => !app.IsPreBundle && !app.IsBackUp, LocalizedMessages.GetMessage(NonLocalizedMessagesId.Product), "Order");
            SaveNewFile(NewSoftwareMonitorData, file => file.SoftwareData, SwMonitorAppWasDeleted, NonLocalizedMessagesId.SoftwareMonitorData, program => true, "Intel", "Order");
            SoftwareMonitorOrderAndDefaultData.Save();
            SaveNewFile(NewHealthCenterUiData, file => file.HealthCenterTasks, HealthCenterTaskDeleted, NonLocalizedMessagesId.HealthCenterData, task => true, "Intel", "Order");
            HealthCenterOrderAndDefaultData.Save();
        }

        /// <summary>
        /// Saves a page's new file when it holds entries. After a deletion on the page the new file
        /// holds every remaining entry the page lists (<paramref name="listed"/>), so these leave
        /// the older files of its kind (the name prefix, without the excluded names), in every
        /// language; a file left empty goes.
        /// </summary>
        private static void SaveNewFile<T, TEntry>(T data, Func<T, List<TEntry>> entries, bool deleted, NonLocalizedMessagesId prefixId, Predicate<TEntry> listed, params string[] excluded)
            where T : XmlFile<T>, new()
        {
            string prefix = LocalizedMessages.GetMessage(prefixId);
            if (deleted)
            {
                foreach (string file in Directory.GetFiles(GlobalApplicationInfo.ApplicationDataPath, prefix + "*.xml", SearchOption.AllDirectories))
                {
                    string name = Path.GetFileName(file);
                    if (name == Path.GetFileName(data.FullFileName) || excluded.Any(x => name.StartsWith(prefix + x, StringComparison.OrdinalIgnoreCase)))
                    {
                        continue;
                    }
                    T older = XmlFile<T>.Load(file, XmlFileSecurity.None);
                    if (entries(older).RemoveAll(listed) == 0)
                    {
                        continue;
                    }
                    if (entries(older).Count == 0)
                    {
                        File.Delete(file);
                    }
                    else
                    {
                        older.Save();
                    }
                }
            }
            if (entries(data).Count > 0)
            {
                data.Save();
            }
        }

        /// <summary>
        /// An image as the data folder keeps it: one of its files (copied there as
        /// "CA_&lt;seconds&gt;" when it lies elsewhere); null for a built-in image.
        /// </summary>
        private static BitmapImage InDataFolder(BitmapImage image)
        {
            if (image == null || image.UriSource == null || !image.UriSource.IsAbsoluteUri || !image.UriSource.IsFile)
            {
                return null;
            }
            string path = image.UriSource.LocalPath;
            if (Path.GetFullPath(path).StartsWith(Path.GetFullPath(GlobalApplicationInfo.ApplicationDataPath), StringComparison.OrdinalIgnoreCase))
            {
                return image;
            }
            var seconds = (DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds.ToString(CultureInfo.InvariantCulture);
            return CopyFileAndChangeName(path, GlobalApplicationInfo.ApplicationDataPath, "CA_" + seconds + Path.GetExtension(path));
        }

        /// <summary>
        /// Writes the translations typed on the localization details page: for each other chosen
        /// language, a copy of the settings and of the pages' new files (LocalizeXml) with the
        /// translated texts, in the language's sub-folder of the data folder.
        /// </summary>
        private void SaveTranslations()
        {
            var supplements = LocalizationDetailsViewModel.GetSupplementList();
            if (supplements == null || LocalizationViewModel.Languages == null)
            {
                return;
            }
            foreach (string lang in LocalizationViewModel.Languages.Where(l => l.IsChecked && l.ShortCodeName != LocalizationViewModel.CurrentLanguage.ShortCodeName).Select(l => l.ShortCodeName))
            {
                Func<FeautreType, Guid, FieldType, string, string> text = (type, guid, field, value) =>
                {
                    LanguageToTranslate row = supplements.Where(s => s.Type == type && s.Guid == guid).SelectMany(s => s.SupplementFieldsList)
                        .Where(f => f.Ftype == field && f.Languages != null).SelectMany(f => f.Languages).FirstOrDefault(l => l.ShortCodeName == lang);
                    return row == null || StringUtils.IsTrimmedStringNullOrEmpty(row.FieldData) ? value : row.FieldData;
                };
                if (IsOemWizard)
                {
                    UiSettingsData ui = new LocalizeXml(lang, UiSettingsData).TmpUiSettingsData;
                    ui.ProductName = text(FeautreType.ProductName, Guid.Empty, FieldType.ProductName, ui.ProductName);
                    ui.LicenseAgreement = text(FeautreType.Eula, Guid.Empty, FieldType.EulaText, ui.LicenseAgreement);
                    TranslateContactDetails(ui.ContactDetails, text);
                    SaveLocalized(ui, lang);
                }
                if (IsSbaWizard)
                {
                    ResellerUiSettingsData reseller = new LocalizeXml(lang, ResellerUiSettingsData).TmpResellerUiSettingsData;
                    TranslateContactDetails(reseller.ContactDetails, text);
                    SaveLocalized(reseller, lang);
                }
                UiApplicationsData apps = new LocalizeXml(lang, UiCustomApplicationsData).CostumAppUiSettingsData;
                foreach (var app in apps.Applications)
                {
                    FeautreType type = app.IsBackUp ? FeautreType.BackupRestore : FeautreType.CustomApp;
                    app.ApplicationName = text(type, app.Guid, FieldType.CustomAppName, app.ApplicationName);
                    app.Description = text(type, app.Guid, FieldType.CustomAppDescription, app.Description);
                    app.DescriptionLinkText = text(type, app.Guid, FieldType.CustomAppDescriptionLinkText, app.DescriptionLinkText);
                    app.DescriptionLink = text(type, app.Guid, FieldType.CustomAppDescriptionLink, app.DescriptionLink);
                }
                SoftwareMonitorXmlData software = new LocalizeXml(lang, NewSoftwareMonitorData).SoftwareMonitorUiSettingsData;
                software.SoftwareData.ForEach(program => program.ApplicationName = text(FeautreType.SoftwareMonitor, program.Guid, FieldType.SoftwareMonitorServiceName, program.ApplicationName));
                HealthCenterUiData health = new LocalizeXml(lang, NewHealthCenterUiData).PcHealthUiSettingsData;
                health.HealthCenterTasks.ForEach(task => task.Name = text(FeautreType.HealthCenter, task.Guid, FieldType.HealthCenterName, task.Name));
                if (apps.Applications.Count > 0)
                {
                    SaveLocalized(apps, lang);
                }
                if (software.SoftwareData.Count > 0)
                {
                    SaveLocalized(software, lang);
                }
                if (health.HealthCenterTasks.Count > 0)
                {
                    SaveLocalized(health, lang);
                }
            }
        }

        private static void TranslateContactDetails(Common.Configuration.ContactDetails details, Func<FeautreType, Guid, FieldType, string, string> text)
        {
            details.CompanyName = text(FeautreType.ContactDetails, Guid.Empty, FieldType.CompanyName, details.CompanyName);
            details.SupportPhoneNumber = text(FeautreType.ContactDetails, Guid.Empty, FieldType.SupportNumber, details.SupportPhoneNumber);
            details.SupportEmail = text(FeautreType.ContactDetails, Guid.Empty, FieldType.SupportEmail, details.SupportEmail);
            details.CompanyWebsite = text(FeautreType.ContactDetails, Guid.Empty, FieldType.CompanyWebpage, details.CompanyWebsite);
            details.CompanyMailingAddress = text(FeautreType.ContactDetails, Guid.Empty, FieldType.CompanyMailingAddress, details.CompanyMailingAddress);
        }

        /// <summary>A file of another language lies in the language's sub-folder, under the same name.</summary>
        private static void SaveLocalized<T>(XmlFile<T> data, string lang) where T : XmlFile<T>, new()
        {
            data.FullFileName = Path.Combine(Path.Combine(Path.GetDirectoryName(data.FullFileName) ?? string.Empty, lang), Path.GetFileName(data.FullFileName));
            data.Save();
        }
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
