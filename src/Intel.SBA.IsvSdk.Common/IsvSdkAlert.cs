using System;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Isv alert data
    /// </summary>
    public class IsvSdkAlert
    {
        /// <summary>
        /// Returns or sets alert's timestamp
        /// </summary>
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Returns or sets application Id that produced the alert
        /// </summary>
        public Guid ApplicationId { get; set; }
        /// <summary>
        /// Returns or sets application name that produced the alert
        /// </summary>
        public string ApplicationName { get; set; }
        /// <summary>
        /// Returns or sets alert's event Id
        /// </summary>
        public int EventId { get; set; }
        /// <summary>
        /// Returns or sets alert's event sub Id
        /// </summary>
        public string EventSubId { get; set; }
        /// <summary>
        /// Returns or sets if ISV product should be ignored
        /// </summary>
        public bool Ignore { get; set; }
        /// <summary>
        /// Returns or sets alert's event title
        /// </summary>
        public string EventTitle { get; set; }
        /// <summary>
        /// Returns or sets alert's message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Returns or sets alert's event severity level
        /// </summary>
        public MessageSeverityLevel EventSeverityLevel { get; set; }
        /// <summary>
        /// Returns or sets alert's application severity level
        /// </summary>
        public MessageSeverityLevel ApplicationSeverityLevel { get; set; }
        /// <summary>
        /// Returns or sets alert's repair flag
        /// </summary>
        public bool NeedRepair { get; set; }
        /// <summary>
        /// Returns or sets alert's repair action
        /// </summary>
        public string RepairAction { get; set; }
    }
}
