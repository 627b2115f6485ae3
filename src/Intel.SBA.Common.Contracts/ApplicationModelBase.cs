using System;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Intel.SBA.Common.Configuration;
using Intel.SBA.IsvSdk.Common;

namespace Intel.SBA.Common.Contracts
{
    /// <summary>
    /// An application tile of the product: what it starts, how it is described, who added it.
    /// Images are kept by name (…OriginalString, relative to the data folder or absolute).
    /// </summary>
    public class ApplicationModelBase
    {
        public ApplicationModelBase()
        {
        }

        public ApplicationModelBase(ApplicationModelBase application)
        {
            ApplicationName = application.ApplicationName;
            Guid = application.Guid;
            LaunchCommand = application.LaunchCommand;
            LaunchCommandArguments = application.LaunchCommandArguments;
            Description = application.Description;
            DescriptionLinkText = application.DescriptionLinkText;
            DescriptionLink = application.DescriptionLink;
            LargeImageOriginalString = application.LargeImageOriginalString;
            DescriptionImageOriginalString = application.DescriptionImageOriginalString;
            IsResellerApp = application.IsResellerApp;
            IsPreBundle = application.IsPreBundle;
            IsBackUp = application.IsBackUp;
            FileCertInfoObject = application.FileCertInfoObject;
        }

        public string ApplicationName { get; set; }
        public Guid Guid { get; set; }
        public string LaunchCommand { get; set; }
        public string LaunchCommandArguments { get; set; }
        public string Description { get; set; }
        public string DescriptionLinkText { get; set; }

        /// <summary>The web page of the description's link, as kept in the file.</summary>
        public string DescriptionLink { get; set; }

        [XmlIgnore]
        public Uri DescriptionLinkUri
        {
            get { return string.IsNullOrEmpty(DescriptionLink) ? null : new Uri(DescriptionLink, UriKind.RelativeOrAbsolute); }
            set { DescriptionLink = value == null ? null : value.OriginalString; }
        }

        [XmlIgnore]
        public BitmapImage LargeImage
        {
            get { return ThemeImage.Load(LargeImageOriginalString, null); }
            set { LargeImageOriginalString = ThemeImage.Name(value); }
        }

        public string LargeImageOriginalString { get; set; }

        [XmlIgnore]
        public BitmapImage DescriptionImage
        {
            get { return ThemeImage.Load(DescriptionImageOriginalString, null); }
            set { DescriptionImageOriginalString = ThemeImage.Name(value); }
        }

        public string DescriptionImageOriginalString { get; set; }

        /// <summary>Added by a reseller (not by the OEM).</summary>
        public bool IsResellerApp { get; set; }

        /// <summary>Installed with the product.</summary>
        public bool IsPreBundle { get; set; }

        /// <summary>Replaces the product's data backup and restore tool.</summary>
        public bool IsBackUp { get; set; }

        /// <summary>The signature of LaunchCommand when the application was added.</summary>
        public FileCertInfo FileCertInfoObject { get; set; }
    }
}
