using System;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.Utils;
using Microsoft.Win32;

namespace Intel.SBA.ServiceManager.Common
{
    /// <summary>The stored state of a lock-out: wrong attempts in a row, and the time a lock began.</summary>
    public class SessionLockoutData
    {
        public int WrongAttempts { get; set; }

        public DateTime LockedSince { get; set; }
    }

    /// <summary>
    /// Locks a secret (the service password, the remediation answer) after too many wrong
    /// attempts in a row: while locked every check is refused, the right value too.
    /// </summary>
    public class SessionLocker
    {
        private const int MaxWrongAttempts = 5;
        private static readonly TimeSpan LockoutTime = TimeSpan.FromMinutes(15);

        private readonly SessionLockoutData _data;
        private readonly Action _save;
        private readonly MessagesId _lockedMessage;
        private readonly MessagesId _wrongAttemptMessage;
        private readonly IMessages _messages;

        public SessionLocker(SessionLockoutData data, Action save, MessagesId lockedMessage, MessagesId wrongAttemptMessage, IMessages messages)
        {
            _data = data;
            _save = save;
            _lockedMessage = lockedMessage;
            _wrongAttemptMessage = wrongAttemptMessage;
            _messages = messages;
        }

        /// <summary>
        /// Starts a check: ends a lock whose time is over, and refuses the check while locked
        /// (an empty input, which only asks, is refused too).
        /// </summary>
        public void ResetSessionTimeStamp(bool isEmptyInput)
        {
            if (_data.WrongAttempts < MaxWrongAttempts)
            {
                return;
            }
            if (DateTime.Now - _data.LockedSince >= LockoutTime)
            {
                CloseSession();
                return;
            }
            throw new UnauthorizedAccessException(LocalizedMessages.GetMessage(_lockedMessage));
        }

        /// <summary>The right value was given: the count starts again.</summary>
        public void CloseSession()
        {
            if (_data.WrongAttempts == 0)
            {
                return;
            }
            _data.WrongAttempts = 0;
            _save();
        }

        /// <summary>A wrong value was given (an empty one does not count).</summary>
        public void HandleInvalidFieldValue(bool isEmptyInput)
        {
            if (isEmptyInput)
            {
                return;
            }
            _data.WrongAttempts++;
            bool locked = _data.WrongAttempts >= MaxWrongAttempts;
            if (locked)
            {
                _data.LockedSince = DateTime.Now;
            }
            _save();
            _messages.AddMessageWithProductNameAsTitle(locked ? _lockedMessage : _wrongAttemptMessage, MessagesId.NoLocalization, SeverityLevel.Happy, locked ? SeverityLevel.Critical : SeverityLevel.Error);
        }

        /// <summary>The user logged off: the attempts of the session are forgotten, a running lock stays.</summary>
        public void SystemEventsSystemSessionEnded(object sender, SessionEndedEventArgs e)
        {
            if (_data.WrongAttempts < MaxWrongAttempts)
            {
                CloseSession();
            }
        }
    }
}
