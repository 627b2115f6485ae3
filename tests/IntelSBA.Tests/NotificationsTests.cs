using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.UI;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.Utils;
using Windows.UI.Notifications;
using Xunit;

namespace IntelSBA.Tests
{
    [CollectionDefinition("Notifications", DisableParallelization = true)]
    public class NotificationsCollection
    {
    }

    /// <summary>
    /// The notifications helper (009). Its start exits at the signature check, so the tests begin
    /// behind it: they build the helper's Notifications object, which watches the event log, and
    /// write to the log as the service does. Toasts go through the toast stand-in.
    /// </summary>
    [Collection("Notifications")]
    public class NotificationsTests : IDisposable
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Intel.SBA.Notifications.exe");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sba-ntf-" + Guid.NewGuid().ToString("N"));
        private readonly BlockingCollection<Tuple<ToastNotification, string>> _toasts = new BlockingCollection<Tuple<ToastNotification, string>>();
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private readonly List<Process> _uis = new List<Process>();
        private IDisposable _notifications;

        public NotificationsTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_folder, "eventlog"));
            Console.SetOut(_output);
            ToastNotifier.Shown += OnShown;
        }

        public void Dispose()
        {
            ToastNotifier.Shown -= OnShown;
            Console.SetOut(_console);
            _notifications?.Dispose();
            _uis.ForEach(ui => { ui.Kill(); ui.WaitForExit(); });
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            Directory.Delete(_folder, true);
        }

        private void OnShown(ToastNotification toast)
        {
            _toasts.Add(Tuple.Create(toast, _output.ToString().TrimEnd().Split('\n').Last()));
        }

        /// <summary>Starts the helper's Notifications object, as Main does behind the check.</summary>
        private void StartNotifications()
        {
            var type = typeof(ToastNotifier).Assembly.GetType("Intel.SBA.Notifications.Notifications");
            _notifications = (IDisposable)Activator.CreateInstance(type, true);
            Assert.False((bool)type.GetProperty("Error").GetValue(_notifications));
        }

        /// <summary>A running process with the carousel's name (a copy of sleep).</summary>
        private void StartCarousel()
        {
            string program = Path.Combine(_folder, pipes.CAROUSEL_PROCESS);
            File.Copy("/bin/sleep", program);
            _uis.Add(Process.Start(program, "600"));
            Thread.Sleep(200);
        }

        /// <summary>The service's message, written to the event log as the service writes it.</summary>
        private static Guid Post(MessagesId id, SeverityLevel level, string title = "Update", string text = "A new version is ready")
        {
            var message = new SbaMessage
            {
                Timestamp = DateTime.Now, ApplicationId = Guid.NewGuid(), ApplicationName = GlobalApplicationInfo.ProductName,
                EventId = (int)id, EventSeverityLevel = level, EventTitle = title, Message = text
            };
            EventLog.WriteEntry(MessageEventWatcherImpl.EVENT_SOURCE, Serializer.SerializeObject(message), EventLogEntryType.Information, (int)id);
            return message.ApplicationId;
        }

        /// <summary>Waits until the helper has logged that the message arrived.</summary>
        private static void WaitUntilHandled(Guid applicationId)
        {
            for (int i = 0; i < 200 && !(File.Exists(SbaLogger.Instance.LogFile) && File.ReadAllText(SbaLogger.Instance.LogFile).Contains(applicationId.ToString())); i++)
            {
                Thread.Sleep(100);
            }
        }

        private Tuple<ToastNotification, string> NextToast()
        {
            Tuple<ToastNotification, string> toast;
            Assert.True(_toasts.TryTake(out toast, 20000), "no toast was shown");
            return toast;
        }

        /// <summary>The lines a click sends over the carousel's pipe, or null when nothing connects.</summary>
        private static List<string> ClickAndReceive(ToastNotification toast)
        {
            using (var server = new NamedPipeServerStream(pipes.CAROUSEL_PIPE_NAME, PipeDirection.InOut))
            {
                Task connected = server.WaitForConnectionAsync();
                toast.Activate();
                if (!connected.Wait(1000))
                {
                    return null;
                }
                var lines = new List<string>();
                using (var reader = new StreamReader(server))
                {
                    while (!reader.EndOfStream)
                    {
                        lines.Add(reader.ReadLine());
                    }
                }
                return lines;
            }
        }

        [Fact]
        public void StartExitsWithCodeZeroAtTheSignatureCheck()
        {
            var start = new ProcessStartInfo("mono", "\"" + Exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(_folder, "eventlog");
            using (var helper = Process.Start(start))
            {
                string output = helper.StandardOutput.ReadToEnd() + helper.StandardError.ReadToEnd();
                Assert.True(helper.WaitForExit(30000));
                Assert.Equal(0, helper.ExitCode);
                Assert.Equal("", output);
            }
        }

        [Fact]
        public void ServiceMessageBecomesToastWhileAUiRuns()
        {
            StartNotifications();
            WaitUntilHandled(Post(MessagesId.SW_UPDATE_AVAILABLE, SeverityLevel.Information, "Early", "No UI"));
            StartCarousel();
            Post(MessagesId.SW_UPDATE_AVAILABLE, SeverityLevel.Ignore, "Ignored");
            Post(MessagesId.NoLocalization, SeverityLevel.Information);
            Post(MessagesId.SW_UPDATE_AVAILABLE, SeverityLevel.Information);
            Post(MessagesId.Export, SeverityLevel.Success, "Export", "Done");

            // Without a UI, filtered (Ignore) and None (NoLocalization): no toast.
            Assert.Equal("Toast [IntelSBA.Toast]: Update:A new version is ready (launch 'settings')", NextToast().Item2);
            string general = string.Format(Intel.SBA.Common.UI.Properties.Resources.ToastGeneralMessage_toastTablet, GlobalApplicationInfo.ProductName);
            Assert.Equal("Toast [IntelSBA.Toast]: " + general + " (launch '')", NextToast().Item2);
        }

        [Fact]
        public void ClickAsksTheCarouselToStartTheApplication()
        {
            StartNotifications();
            StartCarousel();
            Post(MessagesId.SW_UPDATE_AVAILABLE, SeverityLevel.Error);
            Post(MessagesId.IntegrationModeOn, SeverityLevel.Information);
            ToastNotification alert = NextToast().Item1, general = NextToast().Item1;

            Assert.Equal(new[] { "-startapplication", "settings" }, ClickAndReceive(alert));
            Assert.Equal(new[] { "-startapplication", "alertcenter" }, ClickAndReceive(general));

            // An alert view already open (its mutex held): the click does nothing.
            using (var viewOpen = new ManualResetEventSlim())
            using (var viewClosed = new ManualResetEventSlim())
            {
                var view = new Thread(() =>
                {
                    using (var mutex = new Mutex(true, pipes.ALERTVIEW_ID))
                    {
                        viewOpen.Set();
                        viewClosed.Wait();
                        mutex.ReleaseMutex();
                    }
                });
                view.Start();
                viewOpen.Wait();
                Assert.Null(ClickAndReceive(alert));
                viewClosed.Set();
                view.Join();
            }

            // No UI running: the click does nothing.
            _uis.ForEach(ui => { ui.Kill(); ui.WaitForExit(); });
            _uis.Clear();
            Assert.Null(ClickAndReceive(alert));
        }

        [Fact]
        public void DismissedAndFailedToastsAreLogged()
        {
            StartNotifications();
            StartCarousel();
            Post(MessagesId.ErrorExport, SeverityLevel.Error, "Export", "Failed");
            ToastNotification toast = NextToast().Item1;
            long logged = File.Exists(SbaLogger.Instance.LogFile) ? new FileInfo(SbaLogger.Instance.LogFile).Length : 0;

            toast.Dismiss();
            toast.Fail(new InvalidOperationException("no shortcut"));

            string log;
            using (var file = File.OpenRead(SbaLogger.Instance.LogFile))
            using (var reader = new StreamReader(file))
            {
                file.Seek(logged, SeekOrigin.Begin);
                log = reader.ReadToEnd();
            }
            Assert.Contains("VERBOSE Toast Dismissed:", log);
            Assert.Contains("ERROR Toast failed: 'no shortcut'", log);
        }
    }
}
