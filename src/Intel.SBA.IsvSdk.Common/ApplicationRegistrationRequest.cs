/*
 * Groups health-center, software-monitor and UI-application data into one XML-serializable
 * request, with the UI part written under a Carousel element.
 */
using System;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// The Registration class for application
    /// </summary>
    [Serializable]
    public class ApplicationRegistrationRequest
    {
        [XmlElement("IsvHealthCenterData")]
        public IsvHealthCenterData IsvHealthCenterData { get; set; }

        [XmlElement("IsvSwMonitorData")]
        public IsvSwMonitorData IsvSwMonitorData { get; set; }

        [XmlElement("Carousel")]
        public IsvUIApplication UIApp { get; set; }

        /// <summary>
        /// All three parts start as empty objects, so they are never null and each is serialized.
        /// </summary>
        public ApplicationRegistrationRequest()
        {
            IsvHealthCenterData = new IsvHealthCenterData();
            IsvSwMonitorData = new IsvSwMonitorData();
            UIApp = new IsvUIApplication();
        }
    }
}
