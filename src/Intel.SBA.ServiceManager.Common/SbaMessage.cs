using System;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// A message of an application to the user (an alert), as the service keeps and sends it.
    /// </summary>
    public class SbaMessage
    {
        public DateTime Timestamp { get; set; }
        public Guid ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public int EventId { get; set; }
        public string EventSubId { get; set; }
        public string EventTitle { get; set; }
        public string Message { get; set; }
        public SeverityLevel EventSeverityLevel { get; set; }
        public SeverityLevel ApplicationSeverityLevel { get; set; }
    }
}
