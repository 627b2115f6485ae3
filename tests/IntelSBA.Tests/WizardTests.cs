/*
 * Tests the configuration wizard's non-UI code against real files in a temporary folder. The
 * constructor creates the folder and makes it the process-wide application data path, and Dispose
 * restores the previous path and deletes the folder. The tests save settings and app lists and
 * load them back, and read the wizard's string resources through reflection. They also build icon
 * files in memory with the Icon helper and check the group data that IconFile produces, check an
 * unsigned file against Authenticode, and create translation rows by reflection. The data path is
 * static shared state, so the tests run in a collection with parallelization disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Security.Authenticode;
using Intel.SBA.UI.ConfigurationWizard.Properties;
using Intel.SBA.UI.ConfigurationWizard.ViewModels.SetupComplete;
using Intel.SBA.Utils;
using Xunit;

namespace IntelSBA.Tests
{
    /// <summary>
    /// Tests in this collection never run in parallel, because each one swaps the static
    /// GlobalApplicationInfo.ApplicationDataPath and concurrent tests would read each other's
    /// folder.
    /// </summary>
    [CollectionDefinition("Wizard", DisableParallelization = true)]
    public class WizardCollection
    {
    }

    /// <summary>
    /// The configuration wizard (007) where it runs without WPF: its settings files, its
    /// resources, the icon it puts into the installer, its signature checks and page rules. Each
    /// test works in its own data folder (GlobalApplicationInfo.ApplicationDataPath).
    /// </summary>
    [Collection("Wizard")]
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// The path ends with a separator because the tests build file paths as _folder + name
        /// rather than with Path.Combine. The GUID gives each test instance its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "wiz-" + Guid.NewGuid()) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the path in force
        /// before the test replaces it. Dispose uses it to restore that path.
        /// </summary>
        private readonly string _oldFolder = GlobalApplicationInfo.ApplicationDataPath;

        public WizardTests()
        {
            // The folder must exist before any code under test saves into it.
            Directory.CreateDirectory(_folder);
            GlobalApplicationInfo.ApplicationDataPath = _folder;
        }

        public void Dispose()
        {
            GlobalApplicationInfo.ApplicationDataPath = _oldFolder;
            // The delete is recursive, so the fr-FR subfolder and the icon and program files
            // written by the tests go with the folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// File names and folder prefixes come from the message table, so the tests use the same
        /// names as the code under test.
        /// </summary>
        private static string Message(NonLocalizedMessagesId id)
        {
            return LocalizedMessages.GetMessage(id);
        }

        [Fact]
        public void SettingsSavedByTheWizardAreTheOnesThePagesLoad()
        {
            // Saved under the wizard's file id, in the default file and in a translation.
            var saved = new UiSettingsData
            {
                FullFileName = _folder + Message(NonLocalizedMessagesId.UiSettingsDataXmlFileName),
                ProductName = "Acme Assist",
                BackgroundColor = BackgroundColorTheme.Dark,
                AccentColor = new AccentColor { R = 10, G = 20, B = 30 },
                ContactDetails = new ContactDetails { CompanyName = "Acme", SupportEmail = "help@acme.example" },
                Languages = new List<string> { "fr-FR" }
            };
            // The first save writes the default file at the root of the data folder.
            saved.Save();
            // The same object is then saved into the fr-FR subfolder with only ProductName
            // changed, so the two files can be told apart by that one value.
            saved.FullFileName = Path.Combine(_folder + "fr-FR", Message(NonLocalizedMessagesId.UiSettingsDataXmlFileName));
            saved.ProductName = "Acme Assistant";
            saved.Save();

            // The pages' base loads the default file (the service's file id) as here.
            XmlFile<UiSettingsData>.LoadDefault = true;
            bool failure;
            // With LoadDefault set, Load reads the root file, so it must return the first product
            // name and not the translated one.
            UiSettingsData loaded = UiSettingsData.Load(out failure);
            Assert.False(failure);
            // Load looks for the file under one message id while the test saved under another;
            // this assertion shows both ids resolve to the same name.
            Assert.Equal(Message(NonLocalizedMessagesId.UiSettingsDataFileName), Message(NonLocalizedMessagesId.UiSettingsDataXmlFileName));
            Assert.Equal(ConfigurationFileLoadStatus.Ok, loaded.FileLoadStatus);
            Assert.Equal("Acme Assist", loaded.ProductName);
            Assert.Equal(BackgroundColorTheme.Dark, loaded.BackgroundColor);
            // Colour channels are compared as byte arrays, element by element.
            Assert.Equal(new byte[] { 10, 20, 30 }, new[] { loaded.AccentColor.R, loaded.AccentColor.G, loaded.AccentColor.B });
            Assert.Equal("help@acme.example", loaded.ContactDetails.SupportEmail);
            Assert.Equal(new[] { "fr-FR" }, loaded.Languages);
            // Given the root path and a lang, LoadSpecificLocal reads the copy in that language's
            // subfolder, which here holds the second product name.
            Assert.Equal("Acme Assistant", XmlFile<UiSettingsData>.LoadSpecificLocal(_folder + Message(NonLocalizedMessagesId.UiSettingsDataXmlFileName), lang: "fr-FR").ProductName);

            // A file that is not there gives an empty object that saves where it was sought.
            ResellerUiSettingsData missing = XmlFile<ResellerUiSettingsData>.LoadSpecificLocal(_folder + Message(NonLocalizedMessagesId.ResellerUiSettingsDataXmlFileName), lang: "de-DE");
            // A missing file is reported through FileLoadStatus rather than an exception.
            Assert.Equal(ConfigurationFileLoadStatus.FileNotExist, missing.FileLoadStatus);
            Assert.Null(missing.ContactDetails);
            // Its languages are an empty list, as a new UiSettingsData's: the Localization page counts them.
            Assert.Empty(missing.Languages.Concat(new UiSettingsData().Languages));
        }

        [Fact]
        public void UnsignedProductAppListIsRefusedAndTheWizardListKept()
        {
            // The prefix is also the apps page's folder plus file name, as the last assertion
            // checks. The wizard's list gets the "CW.xml" suffix and the product list plain
            // ".xml".
            string prefix = Message(NonLocalizedMessagesId.UiApplications) + Message(NonLocalizedMessagesId.Product);
            // Both lists are saved without a signature.
            new UiApplicationsData { FullFileName = _folder + prefix + "CW.xml", Applications = { new ApplicationModelBase { ApplicationName = "Kept", Guid = Guid.NewGuid() } } }.Save();
            new UiApplicationsData { FullFileName = _folder + prefix + ".xml", Applications = { new ApplicationModelBase { ApplicationName = "Unsigned", Guid = Guid.NewGuid() } } }.Save();

            // ProductionMode refuses the unsigned file by throwing.
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => UiApplicationsData.Load(_folder + prefix + ".xml", XmlFileSecurity.ProductionMode));
            // Signed mode returns an object and reports the bad signature in its status.
            Assert.Equal(ConfigurationFileLoadStatus.SignatureNotValid, UiApplicationsData.Load(_folder + prefix + ".xml", XmlFileSecurity.Signed).FileLoadStatus);
            // As the pages' base reads the product list: the unsigned file gives nothing to replace the wizard's list.
            Assert.Null(CertifiedXml.LoadOrConfirmUnsigned(() => UiApplicationsData.Load(_folder + prefix + ".xml", XmlFileSecurity.ProductionMode)));
            // With XmlFileSecurity.None the wizard's own list loads unchanged.
            Assert.Equal(new[] { "Kept" }, UiApplicationsData.Load(_folder + prefix + "CW.xml", XmlFileSecurity.None).Applications.Select(app => app.ApplicationName));
            // The apps page reads its saved selection back from the file that the wizard saves.
            Assert.Equal(prefix + "CW.xml", Message(NonLocalizedMessagesId.UiFolderName) + Message(NonLocalizedMessagesId.IntelApplicationsFileName) + "CW.xml");
        }

        [Fact]
        public void EveryResourceHasATextAndThePageNamesDiffer()
        {
            // The public static string properties of the generated resource class are the resource
            // keys.
            PropertyInfo[] keys = typeof(Resources_Wizard).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)).ToArray();
            // The lower bound makes the test fail if the reflection finds almost no keys.
            Assert.True(keys.Length > 380);
            // The key's name is the assertion message, so a failure names the empty resource.
            Assert.All(keys, key => Assert.False(string.IsNullOrWhiteSpace((string)key.GetValue(null)), key.Name));

            string[] pages =
            {
                Resources_Wizard.WelcomeViewModel_WELCOME, Resources_Wizard.BackgroundColorViewModel_BACKGROUND_COLOR, Resources_Wizard.ProductNameViewModel_PRODUCT_NAME,
                Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT, Resources_Wizard.ProductIconViewModell_PRODUCT_ICON, Resources_Wizard.CompanyLogoViewModel_COMPANY_LOGOS,
                Resources_Wizard.AccentColorViewModel_ACCENT_COLOR, Resources_Wizard.BackupRestoreViewModel_DATA_BACKUP_AND_RESTORE, Resources_Wizard.PcHealthApplicationNameUpperCase,
                Resources_Wizard.SoftwareMonitorViewModel_SOFTWARE_MONITOR, Resources_Wizard.AppsViewModel_INTEL_SBA_APPS, Resources_Wizard.CustomAppsViewModell_CUSTOM_APPS,
                Resources_Wizard.OrderingAppsViewModel_ORDERING_OF_APPS, Resources_Wizard.ContactDetailsViewModel_CONTACT_DETAILS, Resources_Wizard.Scale_Installer,
                Resources_Wizard.LocalizationViewModel_LocalizationViewModel_LOCALIZATION, Resources_Wizard.LocalizationDetailsViewModel_LOCALIZATION_DETAILS,
                Resources_Wizard.CertificateViewModel_CERTIFICATE, Resources_Wizard.SetupCompleteViewModel_SETUP_COMPLETE
            };
            // Nineteen page titles are listed, so a distinct count of 19 means no two pages share
            // a title.
            Assert.Equal(19, pages.Distinct().Count());
            // The translation page labels the product name as the product name page is called.
            Assert.Equal(Resources_Wizard.ProductNameViewModel_PRODUCT_NAME, Resources_Wizard.LocalizationDetailsViewModel_UpdateProductNameStringToLocalize_PRODUCT_NAME);
        }

        [Fact]
        public void IconFileReadsTheIconsAndMakesTheGroupEntryOfTheInstaller()
        {
            string ico = _folder + "product.ico";
            // The icon holds one 16 px image at 32 bits per pixel.
            File.WriteAllBytes(ico, Icon(16, 32));

            var icon = new IconFile();
            icon.Load(ico);
            byte[] group = icon.GetIconGroupData();

            Assert.Equal(1, icon.IconsCount);
            // 146 = 6-byte header + 10 entries × 14 bytes: a single image is padded out to ten
            // entries.
            Assert.Equal(146, group.Length);
            // Header: reserved 0, type 1 (icon), image count 1.
            Assert.Equal(new byte[] { 0, 0, 1, 0, 1, 0 }, group.Take(6));
            // Entry: width, height, colours, reserved, planes, bit count, size, id; padded to ten with the first.
            Assert.Equal(16, group[6]);
            // The first entry starts at 6; planes is at 6+4, bit count at 6+6, byte size at 6+8
            // and resource id at 6+12.
            Assert.Equal(1, BitConverter.ToUInt16(group, 10));
            Assert.Equal(32, BitConverter.ToUInt16(group, 12));
            // The size field must match the stored image bytes that the indexer returns.
            Assert.Equal((uint)icon[0].Length, BitConverter.ToUInt32(group, 14));
            Assert.Equal(1, BitConverter.ToUInt16(group, 18));
            // The padding entries repeat the first entry, so the tenth entry (offset 6+14×9)
            // equals the first.
            Assert.Equal(group.Skip(6).Take(14), group.Skip(6 + 14 * 9).Take(14));

            // More than ten images: an entry for each, the last naming icon 12.
            File.WriteAllBytes(ico, Icon(16, 32, 12));
            icon = new IconFile();
            icon.Load(ico);
            group = icon.GetIconGroupData();
            // With twelve images there is no padding: 6 + 14×12 = 174 bytes.
            Assert.Equal(6 + 14 * 12, group.Length);
            Assert.Equal(12, BitConverter.ToUInt16(group, 4));
            // The last entry starts at 6+14×11 = 160, and its id at +12 must be 12, so ids run
            // from 1.
            Assert.Equal(12, BitConverter.ToUInt16(group, 6 + 14 * 11 + 12));

            // A 256 px image stored as PNG (its signature and header chunks): planes and bit count from its entry.
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D, 0x49, 0x48, 0x44, 0x52, 0, 0, 1, 0, 0, 0, 1, 0, 8, 6, 0, 0, 0,
                0x5C, 0x72, 0xA8, 0x66, 0, 0, 0, 0, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
            // A size byte of 0 means 256 px. Passing the image skips the helper's bitmap header,
            // so planes and bit count can come only from the directory entry.
            File.WriteAllBytes(ico, Icon(0, 32, 1, png));
            icon = new IconFile();
            icon.Load(ico);
            group = icon.GetIconGroupData();
            Assert.Equal(new[] { 1, 32 }, new[] { BitConverter.ToUInt16(group, 10), BitConverter.ToUInt16(group, 12) }.Select(v => (int)v));

            // A header with type 2 has no entries to read and is rejected.
            File.WriteAllBytes(ico, new byte[] { 0, 0, 2, 0, 1, 0 });
            // Assert.Throws needs the exact type Exception, and the message must be the wizard's
            // resource text.
            Assert.Equal(Resources_Wizard.Bad_Icon_Dir_Format, Assert.Throws<Exception>(() => new IconFile().Load(ico)).Message);
        }

        /// <summary>
        /// Builds an ICO file: a 6-byte header, one 16-byte entry per image, then the image bytes
        /// repeated count times. The size is a byte, so 0 stands for 256.
        /// </summary>
        private static byte[] Icon(byte size, ushort bitCount, int count = 1, byte[] image = null)
        {
            // With no image given, it builds a 40-byte bitmap header followed by size×size×4 pixel
            // bytes; for 16 px that is 40 + 1024 = 1064 bytes.
            if (image == null)
            {
                image = new byte[40 + size * size * 4];
                BitConverter.GetBytes(40).CopyTo(image, 0);
                BitConverter.GetBytes((int)size).CopyTo(image, 4);
                // The height field is twice the width, as icon bitmaps store the image and its
                // mask together.
                BitConverter.GetBytes(size * 2).CopyTo(image, 8);
                BitConverter.GetBytes((ushort)1).CopyTo(image, 12);
                BitConverter.GetBytes(bitCount).CopyTo(image, 14);
            }
            var file = new List<byte> { 0, 0, 1, 0, (byte)count, 0 };
            for (int i = 0; i < count; i++)
            {
                // Width, height, colour count 0, reserved 0, and planes 1 as a little-endian
                // ushort.
                file.AddRange(new byte[] { size, size, 0, 0, 1, 0 });
                file.AddRange(BitConverter.GetBytes(bitCount));
                file.AddRange(BitConverter.GetBytes((uint)image.Length));
                // Image i starts after the header and all entries; with one 1064-byte image the
                // offset is 6 + 16 = 22.
                file.AddRange(BitConverter.GetBytes((uint)(6 + 16 * count + image.Length * i)));
            }
            for (int i = 0; i < count; i++)
            {
                file.AddRange(image);
            }
            return file.ToArray();
        }

        [Fact]
        public void AnUnsignedProgramIsNotTrusted()
        {
            string program = _folder + "tool.exe";
            // The test's own assembly is copied and checked for trust; the assertions below expect
            // the copy to carry no signature.
            File.Copy(typeof(WizardTests).Assembly.Location, program);

            Assert.False(Authenticode.VerifyFileTrust(program, true));
            var signature = Authenticode.GetFileSignature(program);
            // FileExist separates an unsigned file from one that was not found.
            Assert.True(signature.FileExist);
            Assert.False(signature.IsSign);
        }

        [Fact]
        public void TranslationRowsAreReadBackAsTheFieldsTheyTranslate()
        {
            // The row type a label gives must be the one the translation page reads back.
            Assembly wizard = typeof(Resources_Wizard).Assembly;
            // The row type is looked up by full name, so renaming it leaves row null and the test
            // fails.
            Type row = wizard.GetType("Intel.SBA.UI.ConfigurationWizard.ViewModels.Localization.LocalizationExpanderItemViewModel");
            // Each row is built from a label, a text and an empty Guid. Its Ftype shows that the
            // field type is derived from the label text alone.
            Func<string, FieldType> typeOf = label => (FieldType)row.GetProperty("Ftype").GetValue(Activator.CreateInstance(row, label, "x", Guid.Empty));
            Assert.Equal(FieldType.SupportNumber, typeOf(Resources_Wizard.ContactDetailsView_SUPPORT_PHONE_NUMBERS));
            Assert.Equal(FieldType.CompanyWebpage, typeOf(Resources_Wizard.ContactDetailsView_COMPANY_WEBSITE));
            Assert.Equal(FieldType.SoftwareMonitorServiceName, typeOf(Resources_Wizard.LocalizationDetailsViewModel_UpdateSoftwareMonitorStringsToLocalize_PROCESS__SERVICE_NAME));
            Assert.Equal(FieldType.HealthCenterName, typeOf(Resources_Wizard.HealthCenterView_HEALTH_CENTER_TASKS));
            Assert.Equal(FieldType.CustomAppDescriptionLink, typeOf(Resources_Wizard.LocalizationDetailsViewModel_UpdateCustomAppsStringsToLocalize_Link_to_web_page));
            Assert.Equal(FieldType.EulaText, typeOf(Resources_Wizard.LicenseAgreementViewModel_LICENSE_AGREEMENT));
        }
    }
}
