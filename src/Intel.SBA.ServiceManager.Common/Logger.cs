/*
 * Passes each ILogger call on to SbaLogger.Instance, mapping the levels that SbaLogger has no
 * method for onto levels it does have.
 */
using System;
using System.ComponentModel.Composition;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.Utils;

namespace Intel.SBA.ServiceManager.Tools
{
    /// <summary>The service's log, written to the product log (<see cref="SbaLogger"/>).</summary>
    [Export(typeof(ILogger))]
    public class Logger : ILogger
    {
        private readonly SbaLogger _log = SbaLogger.Instance;

        public void Critical(string message)
        {
            // Critical has no level of its own, so it is logged as an error with CRITICAL in
            // front.
            _log.Error("CRITICAL " + message);
        }

        public void Critical(Exception exception)
        {
            _log.Error(exception, "CRITICAL");
        }

        public void Error(string message)
        {
            _log.Error(message);
        }

        public void Error(Exception exception)
        {
            _log.Error(exception);
        }

        public void Error(Exception exception, string message)
        {
            _log.Error(exception, message);
        }

        public void Warning(string message)
        {
            _log.Warning(message);
        }

        public void Info(string message)
        {
            _log.Info(message);
        }

        public void Verbose(object message)
        {
            // Convert.ToString turns a null message into an empty string, so logging null does not
            // throw here.
            _log.Verbose(Convert.ToString(message));
        }

        public void SupportInfo(string message)
        {
            _log.SupportInfo(message);
        }

        public void SupportInfo(Exception exception, string message)
        {
            // The exception's text, from ToString, is put on a new line after the message.
            _log.SupportInfo(message + Environment.NewLine + exception);
        }

        public void Log(LoggingLevel level, string message)
        {
            // Every level other than SupportInfo, Verbose included, is logged as verbose.
            if (level == LoggingLevel.SupportInfo)
            {
                SupportInfo(message);
            }
            else
            {
                Verbose(message);
            }
        }
    }
}
