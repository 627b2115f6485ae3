using System.Collections.Generic;
using Intel.SBA.Utils;

namespace Intel.SBA.Common.UI
{
    /// <summary>
    /// What kind of toast a message of the service makes, and which application a click on it opens.
    /// </summary>
    public class ToastCommon
    {
        /// <summary>
        /// The application user model id of the toasts (the Start-menu shortcut of the notifications helper carries it).
        /// </summary>
        public const string APP_ID = "IntelSBA.Toast";

        public enum NotificationType
        {
            /// <summary>No toast.</summary>
            None,
            /// <summary>A toast with the message's own title and text.</summary>
            Alert,
            /// <summary>A toast with the general text.</summary>
            General
        }

        /// <summary>
        /// Messages that ask the user to act in the settings; the others get the general text.
        /// </summary>
        private static readonly HashSet<MessagesId> Alerts = new HashSet<MessagesId>
        {
            MessagesId.SW_UPDATE_AVAILABLE, MessagesId.CheckForUpdateFails, MessagesId.NoPowerPackageFound,
            MessagesId.ServicePasswordHasBeenLocked, MessagesId.RemedAnswerHasBeenLocked,
            MessagesId.ErrorExport, MessagesId.ErrorImport
        };

        /// <summary>The carousel application that shows the settings.</summary>
        private const string SettingsApplication = "settings";

        public NotificationType GetNotificationType(MessagesId messageId)
        {
            // The service posts NoLocalization, a message without text, to clear a state.
            if (messageId == MessagesId.NoLocalization)
            {
                return NotificationType.None;
            }
            return Alerts.Contains(messageId) ? NotificationType.Alert : NotificationType.General;
        }

        /// <summary>
        /// The application a click on the message's toast opens; empty for the alert center.
        /// </summary>
        public string GetAppType(MessagesId messageId)
        {
            return Alerts.Contains(messageId) ? SettingsApplication : "";
        }
    }
}
