using System;
using Intel.SBA.ServiceManager.Common;

namespace Intel.SBA.Common.UI
{
    /// <summary>
    /// Lets through the messages worth a toast. Ignore marks a message that is not to be shown, and
    /// Happy one that confirms what the user just did in a UI, which shows it already.
    /// </summary>
    public class NotificationMessagesFilter
    {
        public bool DoesMessagePassFilter(Guid applicationId, int eventId, SeverityLevel eventSeverityLevel)
        {
            return eventSeverityLevel != SeverityLevel.Ignore && eventSeverityLevel != SeverityLevel.Happy;
        }
    }
}
