/*
 * Declares six exception types that mark distinct failure conditions, so callers can tell them
 * apart by catch clause rather than by message text. None adds fields or logic: every constructor
 * only forwards its arguments to the base class. The message, inner exception and serialized state
 * are therefore handled entirely by the framework exception each type derives from.
 */
using System;
using System.Runtime.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    /// <summary>
    /// Each exception keeps the standard four constructors so that it can be serialized across
    /// process boundaries. All of them derive from InvalidOperationException, so existing catch
    /// blocks for that type still catch them.
    /// </summary>
    public class ServiceIsNotRunningException : InvalidOperationException
    {
        /// <summary>
        /// With no arguments, the base class supplies its own default message.
        /// </summary>
        public ServiceIsNotRunningException()
        {
        }

        public ServiceIsNotRunningException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so its original stack trace is not lost
        /// when it is wrapped.
        /// </summary>
        public ServiceIsNotRunningException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// This is the deserialization constructor: the formatter calls this signature to rebuild
        /// the exception, and the base restores the message and inner exception from info.
        /// </summary>
        protected ServiceIsNotRunningException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class ServerTooBusyException : InvalidOperationException
    {
        public ServerTooBusyException()
        {
        }

        public ServerTooBusyException(string message)
            : base(message)
        {
        }

        public ServerTooBusyException(string message, Exception exception)
            : base(message, exception)
        {
        }

        protected ServerTooBusyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class UnconfiguredException : InvalidOperationException
    {
        public UnconfiguredException()
        {
        }

        public UnconfiguredException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Passing null for exception leaves InnerException null.
        /// </summary>
        public UnconfiguredException(string message, Exception exception)
            : base(message, exception)
        {
        }

        protected UnconfiguredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// This type has the same constructor set as the types above and differs only in its name,
    /// which is what catch clauses match on.
    /// </summary>
    public class AppDoesntExistException : InvalidOperationException
    {
        public AppDoesntExistException()
        {
        }

        public AppDoesntExistException(string message)
            : base(message)
        {
        }

        public AppDoesntExistException(string message, Exception exception)
            : base(message, exception)
        {
        }

        protected AppDoesntExistException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    public class AppAlreadyExistsException : InvalidOperationException
    {
        public AppAlreadyExistsException()
        {
        }

        public AppAlreadyExistsException(string message)
            : base(message)
        {
        }

        public AppAlreadyExistsException(string message, Exception exception)
            : base(message, exception)
        {
        }

        protected AppAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// This one derives from UnauthorizedAccessException instead, so handlers for access denial
    /// also catch a user's refusal.
    /// </summary>
    public class UserDeclinedException : UnauthorizedAccessException
    {
        /// <summary>
        /// Because this type is an UnauthorizedAccessException, a catch for
        /// InvalidOperationException will not catch it.
        /// </summary>
        public UserDeclinedException()
        {
        }

        public UserDeclinedException(string message)
            : base(message)
        {
        }

        public UserDeclinedException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Follows the same deserialization pattern as the other types, chained to
        /// UnauthorizedAccessException's constructor.
        /// </summary>
        protected UserDeclinedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
