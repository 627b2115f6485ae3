using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.Utils;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.UI.Notifications;
using Size = System.Windows.Size;
using ToastTemplateType = Windows.UI.Notifications.ToastTemplateType;

namespace Intel.SBA.Notifications
{
    /// <summary>
    /// Creates a Toast Notification
    /// </summary>
    class Toast
    {
        /// <summary>
        /// This template has a single text element, which ShowToastMessage fills.
        /// </summary>
        const ToastTemplateType TOAST_TEMPLATE = ToastTemplateType.ToastText01;

        private static string AppID = ToastCommon.APP_ID;

        /// <summary>
        /// Callback for when the Toast is activated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToastActivated(ToastNotification sender, object e)
        {
            // The value stays empty if reading the content fails. Empty means the toast carried no
            // parameter.
            string launch = "";
            try
            {
                XmlDocument toastXml = sender.Content;
                XmlElement toastElement = toastXml.GetElementsByTagName("toast").FirstOrDefault() as XmlElement;
                if (toastElement != null) launch = toastElement.GetAttribute("launch");
                SbaLogger.Instance.Verbose($"Toast Activated with parameters: '{launch}'");
            }
            catch (Exception)
            {
                SbaLogger.Instance.Verbose($"Toast Activated with no parameters");
            }


            if ("" != launch)
            {
                SbaLogger.Instance.Verbose($"There are parameters to toast so parse the string to know what to do.");
                Console.WriteLine(launch);
            }
            // Detachable platforms open the dashboard's alert screen. All other platforms go
            // through the carousel.
            if (PlatformFeatureManager.Instance.MyPlatform == Platform.DETACHABLE)
            {
                //show SB UI
                if (pipes.IsProcessRunning(pipes.DASHBOARD_PROCESS))
                {
                    pipes.SendNamedPipe(pipes.DASHBOARD_PIPE_NAME, pipes.ALERT_SCREEN);
                }
                else
                {
                    var homedir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    if (homedir != null)
                    {
                        // The dashboard executable is expected in a sibling Dashboard folder next
                        // to this assembly's directory.
                        string ui = Path.Combine(homedir, @"..\Dashboard", pipes.DASHBOARD_PROCESS + ".exe");
                        LaunchUi(ui, pipes.ALERT_SCREEN);
                    }
                    else
                    {
                        SbaLogger.Instance.Verbose(
                            $"ERROR: Need to bring up the {pipes.DASHBOARD_PROCESS + ".exe"} but it is not available.");
                    }
                }
            }
            else
            {
                if (pipes.IsProcessRunning(pipes.CAROUSEL_PROCESS))
                {
                    // check to see if a window is already open. We do that by checking for the mutex.
                    var mutex = new System.Threading.Mutex(false, pipes.ALERTVIEW_ID);
                    // This is a probe. If the mutex can be taken, no alert view holds it. It is
                    // released at once so the view it starts can acquire it.
                    if (mutex.WaitOne(TimeSpan.Zero, true))
                    {
                        mutex.ReleaseMutex();
                        mutex.Close();
                        // Clicks without a launch value open the alert center. Otherwise the
                        // launch value names the application to start.
                        var parms = "alertcenter";
                        if (launch != "")
                        {
                            parms = launch;
                        }
                        var args = new List<string>();
                        args.Add("-startapplication");
                        args.Add(parms);

                        pipes.SendNamedPipe(pipes.CAROUSEL_PIPE_NAME, args);
                    }
                    else
                    {
                        // there is already a window being displayed
                        mutex.Close();
                    }
                }
                // else click does nothing
            }
        }

        private static void LaunchUi(string ui, string argument)
        {
            if (File.Exists(ui))
            {
                try
                {
                    var si = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = ui,
                        Arguments = argument
                    };

                    System.Diagnostics.Process.Start(si);
                }
                catch (Exception e)
                {
                    SbaLogger.Instance.Error(e);
                }

            }
            else
            {
                // Only a missing file shows a dialog. Failures from Process.Start are only logged.
                MessageBox.Show($"Error: The following file does not exist and cannot display the alert center. '{ui}' ",
                    @"File not found", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        /// <summary>
        /// Callback for when the Toast is dismissed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs e)
        {
            var message = $"'{String.Format("NOW")}'";

            SbaLogger.Instance.Verbose($"Toast Dismissed: {message}");
        }

        /// <summary>
        /// Callback for when the Toast creation failed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ToastFailed(ToastNotification sender, ToastFailedEventArgs e)
        {
            SbaLogger.Instance.Error(string.Format("Toast failed: '{0}'", e.ErrorCode.Message));
        }

        /// <summary>
        /// Displays a Toast Notification
        /// </summary>
        /// <param name="sbaMessage">Message to display.</param>
        /// <param name="param">Data for the mouse-click handler</param>
        public void ShowToastMessage(SbaMessage sbaMessage, string param)
        {

            // The body is the title, plus ":" and the message when the message is not blank. For
            // example, "Backup" and "Done" become "Backup:Done".
            string toastBody = sbaMessage.EventTitle;
            if (!string.IsNullOrWhiteSpace(sbaMessage.Message))
            {
                toastBody += ":";
                toastBody += sbaMessage.Message;
            }
            ShowToastMessage(toastBody, param, sbaMessage.EventSeverityLevel);

        }
        /// <summary>
        /// tests to see if the shortcut to the application exists.
        /// </summary>
        /// <returns></returns>
        public static bool ShortcutExists()
        {
            return true;
        }
        /// <summary>
        /// creates a shortcut to the application suitable for creating toasts
        /// </summary>
        /// <returns></returns>
        public static bool CreateShortcut()
        {
            return Toast.ShortcutExists();
        }

        /// <summary>
        /// Displays a Toast Notification
        /// </summary>
        /// <param name="textBody">Message to display.</param>
        /// <param name="param">Data for the mouse-click handler</param>
        /// <param name="eventSeverityLevel"></param>
        public void ShowToastMessage(String textBody, String param, SeverityLevel eventSeverityLevel)
        {
            XmlDocument toastXml = ToastNotificationManager.GetTemplateContent(TOAST_TEMPLATE);

            // Fill in the text elements
            XmlNodeList toastTextElements = toastXml.GetElementsByTagName("text");
            // The body is inserted as a text node, so markup characters in it are not parsed as
            // XML.
            toastTextElements[0].AppendChild(toastXml.CreateTextNode(textBody));

            // Add the callback argument
            XmlNodeList toastElements = toastXml.GetElementsByTagName("toast");
            XmlElement toastElement = (XmlElement)toastElements[0];
            // ToastActivated reads this attribute back when the toast is clicked. An empty param
            // leads to the default click behaviour.
            toastElement.SetAttribute("launch", param);

            // Create the toast and attach event listeners
            ToastNotification toast = new ToastNotification(toastXml);
            // Activated is bound to an instance method, so the delegate keeps this Toast object
            // alive with the notification.
            toast.Activated += ToastActivated;
            toast.Dismissed += ToastDismissed;
            toast.Failed += ToastFailed;

            SbaLogger.Instance.Verbose($"Toast-Body:'{textBody}'");
            CreateShortcut();
            // The notifier is created for the shared ToastCommon.APP_ID, which ties these toasts
            // to that application identity.
            ToastNotificationManager.CreateToastNotifier(ToastCommon.APP_ID).Show(toast);

        }

    }
}
