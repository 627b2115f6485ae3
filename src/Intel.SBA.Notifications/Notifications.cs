/*
 * Runs as a single-instance background process that turns product event-log messages into Windows
 * toast notifications. Main takes a named mutex, starts logging and builds a Notifications object,
 * whose constructor starts a MessageEventWatcherImpl that calls WatcherEventArrived for each
 * event. That handler filters the event and passes it to Toast for display. Meanwhile Main blocks
 * in a loop on a per-user named pipe, reading two-line messages (sender, then command). The loop
 * ends when an exit request comes from one UI process while the other is not running, or at once
 * if construction set Error.
 */
#define TestSafeCode

using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.Security.Authenticode;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.UI.Notifications;

namespace Intel.SBA.Notifications
{
    /// <summary>
    /// Intel(r) SBA Desktop Notifications
    /// </summary>
    class Notifications : IDisposable
    {
        /// <summary>
        /// Lets Dispose(bool) release the watcher at most once, whether it is reached through
        /// Dispose or the finalizer.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// The watcher object to handle all event callbacks for event log
        /// </summary>
        private MessageEventWatcherImpl _watcher;

        /// <summary>
        /// The object used to filter out messages
        /// </summary>
        private readonly NotificationMessagesFilter _messagesFilter;

        /// <summary>
        /// Maps event IDs to notification and app types for WatcherEventArrived. It is created
        /// before the watcher starts, so it exists before any event can arrive.
        /// </summary>
        private readonly ToastCommon _notificationInfo;

        /// <summary>
        /// True when the constructor caught an exception. Main reads it once, before the loop, and
        /// skips the pipe loop when it is set.
        /// </summary>
        public bool Error { get; private set; }


        /// <summary>
        /// Single instance mutex flag.
        /// </summary>
        static readonly Mutex SingleInstanceMutex = new Mutex(true, pipes.TOAST_APPLICATION_IDENIFIER);

        /// <summary>
        /// Main method
        /// </summary>
        public static void Main()
        {
            // TestSafeCode is Conditional on the symbol defined at the top of this file. This call
            // is compiled only while that define stays, and it runs before anything else in Main.
            TestSafeCode();

            
            // Prevent multiple instances of this process.
            if (SingleInstanceMutex.WaitOne(TimeSpan.Zero, true))
            {
                // Only the process that gets the mutex reaches this point. A second instance finds
                // the mutex held and returns at once.
                var appname = LocalizedMessages.GetMessage(NonLocalizedMessagesId.TOAST_APPLICATION_NAME);
                if (string.IsNullOrEmpty(appname))
                {
                    // Fallback log name for when the message lookup gives null or an empty string.
                    appname = "IntelSBA_Toast";
                }
                SbaLogger.Instance.Init(appname);

              

              Toast.CreateShortcut();

                // Building the object starts the event watcher, so toasts can appear from here on,
                // independently of the pipe loop below.
                var notifications = new Notifications();
                var exit = notifications.Error;

                while (!exit)
                {
                    string fromProcess;
                    string message;
                    // Each call blocks until one client connects and closes. A message with the
                    // wrong number of lines returns false, and the loop simply waits again.
                    bool haveData = GetMessageFromNamedPipe(out fromProcess, out message);

                    if (haveData)
                    {
                        SbaLogger.Instance.Verbose($"Received a message from '{fromProcess}': '{message}'");

                        if (pipes.EXIT_TOAST == message)
                        {
                            SbaLogger.Instance.Verbose($"'{fromProcess}' requested to exit");
                            // The sender check is a substring match. If the dashboard sends an
                            // exit request while the carousel is still running, neither branch
                            // sets exit and the loop goes on, so the process stays alive while any
                            // UI remains.
                            if (fromProcess.Contains(pipes.CAROUSEL_PROCESS))
                            {
                                if (!pipes.IsProcessRunning(pipes.DASHBOARD_PROCESS))
                                {
                                    exit = true;
                                }
                            }
                            if (fromProcess.Contains(pipes.DASHBOARD_PROCESS))
                            {
                                if (!pipes.IsProcessRunning(pipes.CAROUSEL_PROCESS))
                                {
                                    exit = true;
                                }
                            }

                        }
                    }

                }
                // Reached only when the loop ends on an exit request, not when Error skipped the
                // loop.
                SbaLogger.Instance.Verbose("Toast Notification is exiting gracefully");
            }
        }
        /// <summary>
        /// Tests whether the process and supplied extra modules are signed with a valid certificate.
        /// Loads the architecture specific library directly to get around 32/64 bit issues.
        /// </summary>
        [System.Diagnostics.Conditional("TestSafeCode")]
        private static void TestSafeCode()
        {
            // The callback ignores both strings and ends the process with exit code 0.
            Action<string, string> errorAction = (m, c) =>
                {
                    Environment.Exit(0);
                };
            SafeCode.TestSafeCode(new List<string>(), errorAction);
        }

        /// <summary>
        /// Only Main constructs this class. Exceptions are caught rather than rethrown so that Main
        /// can read Error instead. An access-denied failure gets its own log message.
        /// </summary>
        Notifications()
        {
            try
            {
                _notificationInfo = new ToastCommon();
                Error = false;
                _messagesFilter = new NotificationMessagesFilter();
                _watcher = new MessageEventWatcherImpl();
                // The handler is attached before Start, so events raised once watching begins
                // reach it.
                _watcher.EventArrived += WatcherEventArrived;
                _watcher.Start();
            }
            catch (UnauthorizedAccessException ex)
            {
                Error = true;
                SbaLogger.Instance.Error(ex, string.Format(LocalizedMessages.GetUnlocalizedMessage(MessagesId.LOG_ACCESS_DENIED), GlobalApplicationInfo.NonLocalizedProductName));
            }
            catch (Exception ex)
            {
                Error = true;
                SbaLogger.Instance.Error(ex, string.Format(LocalizedMessages.GetUnlocalizedMessage(MessagesId.FAILED_WATCH_EVENT_LOG), GlobalApplicationInfo.NonLocalizedProductName));
            }
        }

        /// <summary>
        /// Creates the named pipe and waits to receive data.
        /// </summary>
        private static bool GetMessageFromNamedPipe(out string from, out string message)
        {
            var pipeName = pipes.TOAST_PIPE_NAME;
            // The pipe name is suffixed with the current user's SID, so each user listens on a
            // separate pipe. A sender must append the same SID to reach this user's process.
            var myIdentity = WindowsIdentity.GetCurrent();
            var sid = myIdentity.User;
            // Only the SID is needed, so the identity can be disposed right away.
            myIdentity.Dispose();
            var usersSid = new SecurityIdentifier("S-1-5-32-545");


            // https://msdn.microsoft.com/en-us/library/windows/desktop/aa365600(v=vs.85).aspx
            // Grant the local users group read and write; no need for createpipe, control and owner access.
            // currently the pipe connections is established between admin from store and the user processes, hence the above access added
            var accessRule = new PipeAccessRule(usersSid,
                                                        PipeAccessRights.ReadData | PipeAccessRights.WriteData |
                                                        PipeAccessRights.ReadAttributes |
                                                        PipeAccessRights.WriteAttributes |
                                                        PipeAccessRights.ReadExtendedAttributes |
                                                        PipeAccessRights.WriteExtendedAttributes |
                                                        PipeAccessRights.ReadPermissions, AccessControlType.Allow);

            // The descriptor holds just this one allow rule.
            var security = new PipeSecurity();
            security.AddAccessRule(accessRule);


            // A new server instance is created for every message and disposed after one client.
            // The settings are one instance, message mode, and 1024-byte buffers. With one instance
            // the pipe must be new, so an instance another user opened first is refused, not joined.
            using (var pipeIn = new NamedPipeServerStream(pipeName + sid, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.None, 1024, 1024, security))
            {
                SbaLogger.Instance.Verbose("Toast is all set up and waiting for a connection...");
                // Waits with no timeout, so the message loop in Main stays parked here between
                // messages.
                pipeIn.WaitForConnection();

                bool fHaveData;
                using (var sr = new StreamReader(pipeIn))
                {
                    var lines = new List<string>();

                    // Reads until the client closes its end of the pipe. Each line the client
                    // wrote becomes one entry.
                    while (!sr.EndOfStream)
                    {
                        lines.Add(sr.ReadLine());
                    }

                    // Exactly two lines are accepted: the sender, then the message. For example,
                    // ["A", "B"] gives from "A" and message "B". One line or three lines give
                    // false, with both outputs set to empty strings.
                    if (2 == lines.Count)
                    {
                        fHaveData = true;
                        from = lines[0];
                        message = lines[1];
                    }
                    else
                    {
                        fHaveData = false;
                        from = "";
                        message = "";
                    }
                }
                return fHaveData;
            }
        }


        /// <summary>
        /// Event handler to watch for windows events.
        /// This event is fired when the application gets an event log.
        /// </summary>
        /// <param name="sbaMessage">The sba message.</param>
        private void WatcherEventArrived(SbaMessage sbaMessage)
        {
            // This is evaluated for every event before filtering, so the process checks run even
            // for messages that are later dropped.
            bool uiRunning =
                pipes.IsProcessRunning(pipes.DASHBOARD_PROCESS) || pipes.IsProcessRunning(pipes.CAROUSEL_PROCESS);

            var notificationType = _notificationInfo.GetNotificationType((MessagesId)sbaMessage.EventId);
            // Only alerts look up the app type by their own event ID. Every other notification
            // type looks it up with ID 0.
            var appType = _notificationInfo.GetAppType((MessagesId)(ToastCommon.NotificationType.Alert == notificationType ? sbaMessage.EventId : 0));

            SbaLogger.Instance.Verbose(
                $"ShowToastMessage-AppId:'{sbaMessage.ApplicationId}', EventId:'{sbaMessage.EventId}', SeverityLevel:'{sbaMessage.EventSeverityLevel}'");

            // A toast is shown only if the message passes the filter, has a non-empty application
            // name, has a type other than None, and some UI process is running. If any check
            // fails, nothing happens.
            if (_messagesFilter.DoesMessagePassFilter(sbaMessage.ApplicationId, sbaMessage.EventId, sbaMessage.EventSeverityLevel))
            {
                if (sbaMessage.ApplicationName.Length > 0 && notificationType != ToastCommon.NotificationType.None)
                {
                    if (uiRunning)
                    {
                        // A new Toast is created for each message shown.
                        var toast = new Toast();

                        if (ToastCommon.NotificationType.Alert == notificationType)
                        {
                            toast.ShowToastMessage(sbaMessage, appType);
                        }
                        else
                        {
                            // General notifications do not show the event text. The body is the
                            // localized template with {0} replaced by the product name.
                            var template = Intel.SBA.Common.UI.Properties.Resources.ToastGeneralMessage_toastTablet;
                            var productName = GlobalApplicationInfo.ProductName;
                            var toastBody = string.Format(template, productName);
                            toast.ShowToastMessage(toastBody, appType, sbaMessage.EventSeverityLevel);
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Setting the field to null in finally drops the reference even if the watcher's
                // Dispose throws.
                if (_watcher != null)
                {
                    try
                    {
                        _watcher.Dispose();
                    }
                    finally
                    {
                        _watcher = null;
                    }
                }
            }
            _isDisposed = true;
        }

        ~Notifications()
        {
            // The finalizer passes false, so it never touches the watcher and only sets the
            // disposed flag.
            Dispose(false);
        }
    }
}
