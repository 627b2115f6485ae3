/*
 * Keeps the OEM's screen settings as an XML file that XmlFile reads and writes. Load builds the
 * path from ApplicationDataPath plus DefaultFileName, deserializes the public properties and sets
 * FullFileName. Each image is stored only as its name in an …OriginalString property; the
 * BitmapImage properties stay out of the XML and go through ThemeImage. A relative name is
 * resolved against FullFileName's folder, so the images resolve correctly only once FullFileName
 * is set.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Intel.SBA.Utils;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// The look and texts of the product's screens as the OEM sets them (UiSettings.xml).
    /// </summary>
    public class UiSettingsData : XmlFile<UiSettingsData>
    {
        public UiSettingsData()
        {
            // Starts empty, so a new object, such as the one Load returns for a missing file,
            // never has a null list.
            Languages = new List<string>();
        }

        protected override string DefaultFileName
        {
            // Taken from the message table rather than the class name; IsSbaCustomized looks for
            // this same name in each language folder.
            get { return LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataFileName); }
        }

        public string ProductName { get; set; }

        /// <summary>The path of the end-user licence text, or null for the product's own.</summary>
        public string LicenseAgreement { get; set; }

        public AccentColor AccentColor { get; set; }

        /// <summary>
        /// XmlSerializer writes this by name, "Light" or "Dark".
        /// </summary>
        public BackgroundColorTheme BackgroundColor { get; set; }

        public bool AppUpStoreDisplayed { get; set; }

        public ContactDetails ContactDetails { get; set; }

        /// <summary>The UI languages chosen for the product.</summary>
        public List<string> Languages { get; set; }

        /// <summary>Set by the service: the file's signature holds.</summary>
        public bool? IsSigned { get; set; }

        /// <summary>Set by the service: the settings may be shown.</summary>
        public bool? IsTrusted { get; set; }

        [XmlIgnore]
        public BitmapImage DesktopIcon
        {
            // Each read builds a new image; the name "icons\desk.png" in
            // Theme\fr-FR\UiSettings.xml gives Theme\fr-FR\icons\desk.png, and an empty name gives
            // null.
            get { return ThemeImage.Load(DesktopIconOriginalString, FullFileName); }
            // An image without a UriSource, or null, clears the name, so the icon is dropped when
            // the file is saved.
            set { DesktopIconOriginalString = ThemeImage.Name(value); }
        }

        public string DesktopIconOriginalString { get; set; }

        [XmlIgnore]
        public BitmapImage OemLogo
        {
            get { return ThemeImage.Load(OemLogoOriginalString, FullFileName); }
            set { OemLogoOriginalString = ThemeImage.Name(value); }
        }

        public string OemLogoOriginalString { get; set; }

        [XmlIgnore]
        public BitmapImage ResellerLogo
        {
            get { return ThemeImage.Load(ResellerLogoOriginalString, FullFileName); }
            set { ResellerLogoOriginalString = ThemeImage.Name(value); }
        }

        public string ResellerLogoOriginalString { get; set; }

        [XmlIgnore]
        public BitmapImage TrayIconError
        {
            get { return ThemeImage.Load(TrayIconErrorOriginalString, FullFileName); }
            set { TrayIconErrorOriginalString = ThemeImage.Name(value); }
        }

        public string TrayIconErrorOriginalString { get; set; }

        [XmlIgnore]
        public BitmapImage TrayIconSuccess
        {
            get { return ThemeImage.Load(TrayIconSuccessOriginalString, FullFileName); }
            set { TrayIconSuccessOriginalString = ThemeImage.Name(value); }
        }

        public string TrayIconSuccessOriginalString { get; set; }

        [XmlIgnore]
        public BitmapImage TrayIconWarning
        {
            get { return ThemeImage.Load(TrayIconWarningOriginalString, FullFileName); }
            set { TrayIconWarningOriginalString = ThemeImage.Name(value); }
        }

        public string TrayIconWarningOriginalString { get; set; }
    }
}
