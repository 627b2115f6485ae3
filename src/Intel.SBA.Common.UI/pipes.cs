using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using Intel.SBA.Utils;

namespace Intel.SBA.Common.UI
{
    /// <summary>
    /// Names of the suite's UI processes, their named pipes and mutexes, and the pipe client they
    /// talk to each other with: a message is one line per item, sent over one connection.
    /// </summary>
    public static class pipes
    {
        /// <summary>Single-instance mutex of the notifications helper.</summary>
        public const string TOAST_APPLICATION_IDENIFIER = "IntelSBA_Toast_SingleInstance";
        /// <summary>Pipe of the notifications helper; its server appends the user's SID.</summary>
        public const string TOAST_PIPE_NAME = "IntelSBA_ToastPipe_";
        /// <summary>Asks the notifications helper to exit.</summary>
        public const string EXIT_TOAST = "-exit";
        public const string CAROUSEL_PROCESS = "IntelSBA_Carousel";
        public const string CAROUSEL_PIPE_NAME = "IntelSBA_CarouselPipe";
        public const string DASHBOARD_PROCESS = "IntelSBA_Dashboard";
        public const string DASHBOARD_PIPE_NAME = "IntelSBA_DashboardPipe";
        /// <summary>Opens the dashboard's alert screen (pipe message and command-line argument).</summary>
        public const string ALERT_SCREEN = "-alertscreen";
        /// <summary>Mutex held while an alert view is open.</summary>
        public const string ALERTVIEW_ID = "IntelSBA_AlertView";

        /// <summary>How long a client waits for the server end of a pipe.</summary>
        private const int ConnectTimeoutMs = 2000;

        public static bool IsProcessRunning(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        public static void SendNamedPipe(string pipeName, string message)
        {
            SendNamedPipe(pipeName, new List<string> { message });
        }

        /// <summary>
        /// Sends the lines to the pipe's server and closes the connection, which ends the message.
        /// A server that does not answer within the timeout is logged and the lines are dropped.
        /// </summary>
        public static void SendNamedPipe(string pipeName, List<string> lines)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    pipe.Connect(ConnectTimeoutMs);
                    using (var writer = new StreamWriter(pipe))
                    {
                        foreach (var line in lines)
                        {
                            writer.WriteLine(line);
                        }
                    }
                }
            }
            catch (TimeoutException e)
            {
                SbaLogger.Instance.Warning($"Could not send to pipe '{pipeName}': {e.Message}");
            }
            catch (IOException e)
            {
                SbaLogger.Instance.Warning($"Could not send to pipe '{pipeName}': {e.Message}");
            }
        }
    }
}
