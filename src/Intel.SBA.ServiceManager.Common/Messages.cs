/*
 * Keeps the latest message for each application and event id in a list that is guarded by a lock.
 * Messages that carry a UI alert are also written to the event log. Every add goes through Keep,
 * which replaces an earlier message with the same application and event id. The message is kept
 * before the event log write is tried, so a failed write only logs the error and the message stays
 * stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Intel.SBA.Common.Configuration;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Tools
{
    /// <summary>
    /// Keeps the applications' messages (one per application and event) while the service runs.
    /// A message with a UI alert and a text is also written to the event log as the notifier reads
    /// it (see <see cref="MessageEventWatcherImpl"/>): log "Application", source "IntelSBA", event id
    /// = EventId, category = the alert's destination (0: none), the SbaMessage as XML for text.
    /// </summary>
    [Export(typeof(IMessages))]
    public class Messages : IMessages
    {
        private readonly List<SbaMessage> _messages = new List<SbaMessage>();

        public void AddMessageWithProductNameAsTitle(MessagesId message, MessagesId title, SeverityLevel applicationSeverityLevel, SeverityLevel eventSeverityLevel)
        {
            // The literal 0 stands for no destination and becomes event log category 0.
            AddMessageWithProductNameAsTitle(0, message, title, applicationSeverityLevel, eventSeverityLevel);
        }

        public void AddMessageWithProductNameAsTitle(AlertDestination destination, MessagesId message, MessagesId title, SeverityLevel applicationSeverityLevel, SeverityLevel eventSeverityLevel)
        {
            // The title is the product name when title is NoLocalization; otherwise it is the
            // localized text of title.
            var sbaMessage = new SbaMessage
            {
                Timestamp = DateTime.Now,
                ApplicationId = Common.ServiceManager.ApplicationId,
                ApplicationName = GlobalApplicationInfo.ProductName,
                EventId = (int)message,
                EventTitle = title == MessagesId.NoLocalization ? GlobalApplicationInfo.ProductName : LocalizedMessages.GetMessage(title),
                Message = LocalizedMessages.GetMessage(message),
                ApplicationSeverityLevel = applicationSeverityLevel,
                EventSeverityLevel = eventSeverityLevel
            };
            Keep(sbaMessage);
            // A NoLocalization message is still kept but is not written to the event log, so no
            // watcher event follows.
            if (message != MessagesId.NoLocalization)
            {
                WriteToEventLog(sbaMessage, (short)destination);
            }
        }

        public void AddMessageWithNoUiAlert(Guid applicationId, string applicationName, MessagesId message, SeverityLevel applicationSeverityLevel)
        {
            // No title or event severity is set here and nothing is written to the event log; the
            // message is only kept.
            Keep(new SbaMessage
            {
                Timestamp = DateTime.Now,
                ApplicationId = applicationId,
                ApplicationName = applicationName,
                EventId = (int)message,
                Message = LocalizedMessages.GetMessage(message),
                ApplicationSeverityLevel = applicationSeverityLevel
            });
        }

        public void AddMessageWithNoUiAlert(SbaMessage message)
        {
            Keep(message);
        }

        public void SaveMessage(SbaMessage message, bool ignore)
        {
            // Ignoring drops every kept message with the same application and event id, and the
            // given message is not kept.
            if (ignore)
            {
                ClearAllMessagesOfType(message.ApplicationId, (MessagesId)message.EventId);
            }
            else
            {
                Keep(message);
            }
        }

        public void ClearAllMessagesOfType(Guid applicationId, MessagesId message)
        {
            lock (_messages)
            {
                _messages.RemoveAll(m => m.ApplicationId == applicationId && m.EventId == (int)message);
            }
        }

        public void Unconfigure()
        {
            lock (_messages)
            {
                _messages.Clear();
            }
        }

        private void Keep(SbaMessage message)
        {
            lock (_messages)
            {
                // At most one message is kept per application and event id; adding event 5 for the
                // same application twice leaves only the second message.
                _messages.RemoveAll(m => m.ApplicationId == message.ApplicationId && m.EventId == message.EventId);
                _messages.Add(message);
            }
        }

        private static void WriteToEventLog(SbaMessage message, short category)
        {
            try
            {
                // Creating the source needs rights that the process may lack; that failure, like
                // any other here, only reaches the product log.
                if (!EventLog.SourceExists(MessageEventWatcherImpl.EVENT_SOURCE))
                {
                    EventLog.CreateEventSource(MessageEventWatcherImpl.EVENT_SOURCE, MessageEventWatcherImpl.LOG_NAME);
                }
                // Error and Critical event severities become error entries, and every other level
                // becomes an information entry.
                var type = message.EventSeverityLevel == SeverityLevel.Error || message.EventSeverityLevel == SeverityLevel.Critical
                    ? EventLogEntryType.Error
                    : EventLogEntryType.Information;
                // EventLog.WriteEntry throws for an event id outside 0 to 65535, and the catch
                // below turns that into a log line.
                EventLog.WriteEntry(MessageEventWatcherImpl.EVENT_SOURCE, Serializer.SerializeObject(message), type, message.EventId, category);
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to write the message to the event log");
            }
        }
    }
}
