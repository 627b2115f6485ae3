using System;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Carousel entry describing how the UI shows and launches a vendor application.
    /// </summary>
    [Serializable]
    public class IsvUIApplication
    {
        /// <summary>
        /// Gets or sets the name of the isv application.
        /// </summary>
        /// <value>
        /// The name of the isv application.
        /// </value>
        public String ApplicationName { get; set; }
        /// <summary>
        /// Gets or sets the full launch command for isv application.
        /// </summary>
        /// <value>
        /// The launch command.
        /// </value>
        public String LaunchCommand { get; set; }
        /// <summary>
        /// Gets or sets the launch arguments.
        /// </summary>
        /// <value>
        /// The launch command.
        /// </value>
        public String LaunchCommandArguments { get; set; }
        /// <summary>
        /// Gets or sets the large image for the application.
        /// <remarks>For use on "Health Center Application Detail Control</remarks>
        /// </summary>
        public String LargeImage { get; set; }
        /// <summary>
        /// Gets or sets the description for this isv app.
        /// </summary>
        /// <remarks>For HA UI. For HC UI, used when sending isv status.</remarks>
        /// <value>
        /// The description.
        /// </value>
        public String Description { get; set; }
        /// <summary>
        /// Gets or sets the description image.
        /// </summary>
        /// <value>
        /// The description image.
        /// </value>
        public String DescriptionImage { get; set; }
        /// <summary>
        /// Gets or sets the link text.
        /// </summary>
        /// <value>
        /// The link text.
        /// </value>
        public String DescriptionLinkText { get; set; }
        /// <summary>
        /// Gets or sets the link URI.
        /// </summary>
        /// <value>
        /// The link URI.
        /// </value>
        [XmlElement("DescriptionLinkUri")]
        public String DescriptionLinkUri { get; set; }

        /// <summary>
        /// Gets or sets the guid.
        /// </summary>
        /// <value>
        /// The guid.
        /// </value>
        public String Guid { get; set; }

        /// <summary>
        /// Gets or sets the severity level.
        /// </summary>
        /// <value>
        /// The severity level.
        /// </value>
        public Int32 SeverityLevel { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IsvUIApplication"/> is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if empty; otherwise, <c>false</c>.
        /// </value>
        public Boolean Empty
        {
            // The entry counts as empty only when name, description image, launch command and link
            // URI are all null or empty. The other fields are ignored.
            get
            {
                return String.IsNullOrEmpty(ApplicationName) && String.IsNullOrEmpty(DescriptionImage) &&
                       String.IsNullOrEmpty(LaunchCommand) && String.IsNullOrEmpty(DescriptionLinkUri);
            }
        }
    }
}
