using System;
using System.Diagnostics;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>
    /// Watches the event log for the messages the service writes there and raises
    /// <see cref="EventArrived"/> with each one.
    /// The service writes every message as one entry: log <see cref="LOG_NAME"/>, source
    /// <see cref="EVENT_SOURCE"/>, event id = <see cref="SbaMessage.EventId"/>, and as its text the
    /// <see cref="SbaMessage"/> in XML (<see cref="Serializer.SerializeObject"/>). Entries of other
    /// sources are not read.
    /// </summary>
    public class MessageEventWatcherImpl : IDisposable
    {
        public const string LOG_NAME = "Application";
        public const string EVENT_SOURCE = "IntelSBA";

        private readonly EventLog _eventLog;

        public event Action<SbaMessage> EventArrived;

        public MessageEventWatcherImpl()
        {
            _eventLog = new EventLog(LOG_NAME);
            _eventLog.EntryWritten += EntryWritten;
        }

        /// <summary>
        /// Starts raising <see cref="EventArrived"/> for the entries written from now on.
        /// </summary>
        public void Start()
        {
            _eventLog.EnableRaisingEvents = true;
        }

        private void EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            if (e.Entry.Source != EVENT_SOURCE)
            {
                return;
            }
            SbaMessage message;
            try
            {
                message = (SbaMessage)Serializer.DeserializeObject(e.Entry.Message, typeof(SbaMessage));
            }
            catch (InvalidOperationException ex)
            {
                SbaLogger.Instance.Warning(ex);
                return;
            }
            Action<SbaMessage> handler = EventArrived;
            if (handler != null)
            {
                handler(message);
            }
        }

        public void Dispose()
        {
            _eventLog.EnableRaisingEvents = false;
            _eventLog.Dispose();
        }
    }
}
