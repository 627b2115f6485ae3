using System;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Common.Contracts
{
    /// <summary>
    /// The messages (alerts) of the service's applications: kept by the service, and shown to the
    /// user through the event log unless they carry no UI alert.
    /// </summary>
    public interface IMessages
    {
        void AddMessageWithProductNameAsTitle(MessagesId message, MessagesId title, SeverityLevel applicationSeverityLevel, SeverityLevel eventSeverityLevel);

        void AddMessageWithProductNameAsTitle(AlertDestination destination, MessagesId message, MessagesId title, SeverityLevel applicationSeverityLevel, SeverityLevel eventSeverityLevel);

        void AddMessageWithNoUiAlert(Guid applicationId, string applicationName, MessagesId message, SeverityLevel applicationSeverityLevel);

        void AddMessageWithNoUiAlert(SbaMessage message);

        /// <summary>Keeps the message, or drops it when the user ignores it.</summary>
        void SaveMessage(SbaMessage message, bool ignore);

        void ClearAllMessagesOfType(Guid applicationId, MessagesId message);

        /// <summary>Forgets every message.</summary>
        void Unconfigure();
    }
}
