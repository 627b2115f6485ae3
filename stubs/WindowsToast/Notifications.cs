// Stand-in for the Windows Runtime's Windows.UI.Notifications (its contracts package is not served here):
// the members the notifier's Toast.cs calls. Showing a toast writes its text and launch value to standard
// output and raises ToastNotifier.Shown; Activate, Dismiss and Fail raise a shown toast's events, as a
// click, a dismissal or a failure on Windows would. Compiled into 009 only.
using System;
using System.Linq;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    public enum ToastTemplateType
    {
        ToastText01
    }

    public static class ToastNotificationManager
    {
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            var content = new XmlDocument();
            content.Document.LoadXml("<toast><visual><binding template=\"" + type + "\"><text id=\"1\"></text></binding></visual></toast>");
            return content;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }

    public sealed class ToastNotifier
    {
        private readonly string _applicationId;

        internal ToastNotifier(string applicationId)
        {
            _applicationId = applicationId;
        }

        /// <summary>Raised with each toast shown.</summary>
        public static event Action<ToastNotification> Shown;

        public void Show(ToastNotification notification)
        {
            var document = notification.Content.Document;
            var texts = document.GetElementsByTagName("text").Cast<System.Xml.XmlNode>().Select(t => t.InnerText);
            Console.WriteLine("Toast [{0}]: {1} (launch '{2}')", _applicationId, string.Join(" | ", texts),
                document.DocumentElement.GetAttribute("launch"));
            Action<ToastNotification> handler = Shown;
            if (handler != null)
            {
                handler(notification);
            }
        }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }

        public event TypedEventHandler<ToastNotification, object> Activated;
        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;
        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        /// <summary>The user clicks the toast.</summary>
        public void Activate()
        {
            TypedEventHandler<ToastNotification, object> handler = Activated;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        /// <summary>The user or the system dismisses the toast.</summary>
        public void Dismiss()
        {
            TypedEventHandler<ToastNotification, ToastDismissedEventArgs> handler = Dismissed;
            if (handler != null)
            {
                handler(this, new ToastDismissedEventArgs());
            }
        }

        /// <summary>Windows fails to show the toast.</summary>
        public void Fail(Exception errorCode)
        {
            TypedEventHandler<ToastNotification, ToastFailedEventArgs> handler = Failed;
            if (handler != null)
            {
                handler(this, new ToastFailedEventArgs(errorCode));
            }
        }
    }

    public sealed class ToastDismissedEventArgs
    {
    }

    public sealed class ToastFailedEventArgs
    {
        internal ToastFailedEventArgs(Exception errorCode)
        {
            ErrorCode = errorCode;
        }

        public Exception ErrorCode { get; private set; }
    }
}
