using System;
using System.Windows;

namespace Intel.SBA.Common.UI.Controls
{
    /// <summary>
    /// The wizard's message boxes, owned by the main window and titled with its title. Answers go
    /// to the callback before the call returns.
    /// </summary>
    public static class MessageBoxView
    {
        public static void WizardError(string message)
        {
            Show(message, null, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        public static void WizardWarn(string message)
        {
            Show(message, null, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
        }

        public static void WizardInform(string message)
        {
            Show(message, null, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        /// <summary>OK / Cancel; the callback gets true for OK.</summary>
        public static void WizardConfirm(string message, Action<bool?> answered)
        {
            answered(Show(message, null, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.OK);
        }

        /// <summary>A warning with OK / Cancel; the callback gets true for OK.</summary>
        public static void WizardWarnConfirm(string message, Action<bool?> answered)
        {
            answered(Show(message, null, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.OK);
        }

        /// <summary>Yes / No with its own title; the callback gets true for Yes.</summary>
        public static void Ask(string title, string message, Action<bool?> answered, bool defaultYes)
        {
            answered(Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question, defaultYes ? MessageBoxResult.Yes : MessageBoxResult.No) == MessageBoxResult.Yes);
        }

        private static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            Window owner = Application.Current == null ? null : Application.Current.MainWindow;
            if (title == null)
            {
                title = owner == null ? string.Empty : owner.Title;
            }
            return owner == null
                ? MessageBox.Show(message, title, buttons, image, defaultResult)
                : MessageBox.Show(owner, message, title, buttons, image, defaultResult);
        }
    }
}
