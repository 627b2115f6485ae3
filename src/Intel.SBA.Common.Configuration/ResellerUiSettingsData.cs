using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Intel.SBA.Utils;

namespace Intel.SBA.Common.Configuration
{
    /// <summary>
    /// The reseller's additions to the product's screens (ResellerUiSettings.xml).
    /// </summary>
    public class ResellerUiSettingsData : XmlFile<ResellerUiSettingsData>
    {
        public ResellerUiSettingsData()
        {
            Languages = new List<string>();
        }

        protected override string DefaultFileName
        {
            get { return LocalizedMessages.GetMessage(NonLocalizedMessagesId.ResellerUiFleName); }
        }

        public bool AppUpStoreDisplayed { get; set; }

        public ContactDetails ContactDetails { get; set; }

        /// <summary>The UI languages chosen for the product.</summary>
        public List<string> Languages { get; set; }

        /// <summary>True when the reseller set nothing.</summary>
        public bool IsEmpty { get; set; }

        /// <summary>Set by the service: the file's signature holds.</summary>
        public bool? IsSigned { get; set; }

        /// <summary>Set by the service: the settings may be shown.</summary>
        public bool? IsTrusted { get; set; }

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
    }
}
