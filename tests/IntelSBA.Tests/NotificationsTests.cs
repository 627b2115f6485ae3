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
using Intel.SBA.ServiceManager.Tools;
using Intel.SBA.Utils;
using Windows.UI.Notifications;
using Xunit;

namespace IntelSBA.Tests
{
    /// <summary>
    /// These tests must not run alongside other collections, because they change Console.Out, an
    /// environment variable and a static event for the whole process.
    /// </summary>
    [CollectionDefinition("Notifications", DisableParallelization = true)]
    public class NotificationsCollection
    {
    }

    /// <summary>
    /// The notifications helper (009). Its start exits at the signature check, so the tests begin
    /// behind it: they build the helper's Notifications object, which watches the event log, and post
    /// messages through the service's own Messages, which writes them there. Toasts go through the
    /// toast stand-in; a copy of sleep named like the carousel stands for a running suite UI.
    /// </summary>
    [Collection("Notifications")]
    public class NotificationsTests : IDisposable
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Intel.SBA.Notifications.exe");
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder, event log store
        /// and carousel copy.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sba-ntf-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A blocking collection lets NextToast wait for a toast raised from whichever thread the
        /// helper shows it on.
        /// </summary>
        private readonly BlockingCollection<Tuple<ToastNotification, string>> _toasts = new BlockingCollection<Tuple<ToastNotification, string>>();
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private readonly List<Process> _uis = new List<Process>();
        private readonly Messages _service = new Messages();
        /// <summary>
        /// Set only by StartNotifications, so Dispose has to allow null.
        /// </summary>
        private IDisposable _notifications;

        public NotificationsTests()
        {
            Directory.CreateDirectory(_folder);
            // Points Mono's EventLog at a file store in the folder. It is set before the helper is
            // built, so the watcher and both writers share one store.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_folder, "eventlog"));
            Console.SetOut(_output);
            ToastNotifier.Shown += OnShown;
        }

        public void Dispose()
        {
            // Undoes the constructor, then stops the helper and the processes. The folder is
            // deleted last, once nothing runs from it.
            ToastNotifier.Shown -= OnShown;
            Console.SetOut(_console);
            _notifications?.Dispose();
            StopUis();
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>Keeps each toast shown with the line the stand-in printed for it.</summary>
        private void OnShown(ToastNotification toast)
        {
            _toasts.Add(Tuple.Create(toast, _output.ToString().TrimEnd().Split('\n').Last()));
        }

        /// <summary>Builds the helper's Notifications object, as Main does behind the check.</summary>
        private void StartNotifications()
        {
            var type = typeof(ToastNotifier).Assembly.GetType("Intel.SBA.Notifications.Notifications");
            _notifications = (IDisposable)Activator.CreateInstance(type, true);
            Assert.False((bool)type.GetProperty("Error").GetValue(_notifications));
        }

        private void StartCarousel()
        {
            // The copy is named pipes.CAROUSEL_PROCESS so a lookup by that name finds it. Sleeping
            // 600 seconds outlives any test, and StopUis kills it; the 200 ms pause lets it start
            // first.
            string program = Path.Combine(_folder, pipes.CAROUSEL_PROCESS);
            File.Copy("/bin/sleep", program);
            _uis.Add(Process.Start(program, "600"));
            Thread.Sleep(200);
        }

        private void StopUis()
        {
            // WaitForExit after Kill ensures the process is gone before the folder is deleted.
            _uis.ForEach(ui => { ui.Kill(); ui.WaitForExit(); });
            _uis.Clear();
        }

        private static long LogLength()
        {
            // Returns zero when the log does not exist yet, so a later LogSince(0) reads the whole
            // file.
            return File.Exists(SbaLogger.Instance.LogFile) ? new FileInfo(SbaLogger.Instance.LogFile).Length : 0;
        }

        private static string LogSince(long offset)
        {
            if (!File.Exists(SbaLogger.Instance.LogFile))
            {
                return "";
            }
            using (var file = File.OpenRead(SbaLogger.Instance.LogFile))
            using (var reader = new StreamReader(file))
            {
                // Seeking the stream works because the reader has not buffered anything yet. The
                // offset is in bytes, as LogLength gives it.
                file.Seek(offset, SeekOrigin.Begin);
                return reader.ReadToEnd();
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
            // The server listens before Activate so the helper can connect during the click. If
            // nothing connects within a second the result is null; otherwise lines are read until
            // the client closes the pipe.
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
            // Runs the real entry point under mono with its own event log store. The test expects
            // exit code 0 within 30 seconds and nothing on either stream.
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
            long logged = LogLength();
            _service.AddMessageWithProductNameAsTitle(MessagesId.ErrorExport, MessagesId.ErrorTitle, SeverityLevel.Error, SeverityLevel.Information);
            // Polls up to 200 times at 100 ms, about 20 seconds, until the log shows this message
            // handled. That way it is processed while no UI runs, rather than racing
            // StartCarousel.
            for (int i = 0; i < 200 && !LogSince(logged).Contains($"EventId:'{(int)MessagesId.ErrorExport}'"); i++)
            {
                Thread.Sleep(100);
            }
            StartCarousel();
            _service.AddMessageWithProductNameAsTitle(MessagesId.NoPowerPackageFound, MessagesId.NoLocalization, SeverityLevel.Ignore, SeverityLevel.Ignore);
            _service.AddMessageWithProductNameAsTitle(MessagesId.ServicePasswordChanged, MessagesId.NoLocalization, SeverityLevel.Happy, SeverityLevel.Happy);
            // The service never writes NoLocalization to the log; another writer might, in its format.
            var none = new SbaMessage { ApplicationName = "SBA", EventId = (int)MessagesId.NoLocalization };
            // Written straight to the log under the watcher's source, as a serialized SbaMessage
            // with its event id as the entry id.
            EventLog.WriteEntry(MessageEventWatcherImpl.EVENT_SOURCE, Serializer.SerializeObject(none), EventLogEntryType.Information, none.EventId);
            // Toasts queue in posting order, so a toast from any message above would be taken by
            // the first NextToast and fail its assertion.
            _service.AddMessageWithProductNameAsTitle(MessagesId.SW_UPDATE_AVAILABLE, MessagesId.NoLocalization, SeverityLevel.Information, SeverityLevel.Information);
            _service.AddMessageWithProductNameAsTitle(MessagesId.Export, MessagesId.SuccessTitle, SeverityLevel.Information, SeverityLevel.Information);

            // No toast without a UI, nor for the filtered (Ignore, Happy) or the None (NoLocalization) message.
            Assert.Equal("Toast [IntelSBA.Toast]: SBA:A software update is available. (launch 'settings')", NextToast().Item2);
            // The general toast's text is a UI resource formatted with the product name, and it
            // carries an empty launch value.
            string general = string.Format(Intel.SBA.Common.UI.Properties.Resources.ToastGeneralMessage_toastTablet, GlobalApplicationInfo.ProductName);
            Assert.Equal("Toast [IntelSBA.Toast]: " + general + " (launch '')", NextToast().Item2);
        }

        [Fact]
        public void ClickAsksTheCarouselToStartTheApplication()
        {
            StartNotifications();
            StartCarousel();
            _service.AddMessageWithProductNameAsTitle(MessagesId.SW_UPDATE_AVAILABLE, MessagesId.NoLocalization, SeverityLevel.Information, SeverityLevel.Information);
            _service.AddMessageWithProductNameAsTitle(MessagesId.Export, MessagesId.SuccessTitle, SeverityLevel.Information, SeverityLevel.Information);
            ToastNotification alert = NextToast().Item1, general = NextToast().Item1;

            // Clicking the update toast asks for settings; clicking the general toast asks for the
            // alert center.
            Assert.Equal(new[] { "-startapplication", "settings" }, ClickAndReceive(alert));
            Assert.Equal(new[] { "-startapplication", "alertcenter" }, ClickAndReceive(general));

            // An alert view already open (its mutex held): the click does nothing.
            using (var viewOpen = new ManualResetEventSlim())
            using (var viewClosed = new ManualResetEventSlim())
            {
                // The mutex is owned on another thread because Activate runs the click handler on
                // the calling thread, and a mutex can be reacquired by the thread that owns it.
                // The two events keep the view open until the click has been tried.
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
            StopUis();
            Assert.Null(ClickAndReceive(alert));
        }

        [Fact]
        public void DismissedAndFailedToastsAreLogged()
        {
            StartNotifications();
            StartCarousel();
            _service.AddMessageWithProductNameAsTitle(MessagesId.ErrorExport, MessagesId.ErrorTitle, SeverityLevel.Error, SeverityLevel.Information);
            ToastNotification toast = NextToast().Item1;
            // Taken after the toast is shown, so only lines from the dismissal and the failure are
            // compared.
            long logged = LogLength();

            toast.Dismiss();
            toast.Fail(new InvalidOperationException("no shortcut"));

            string log = LogSince(logged);
            Assert.Contains("VERBOSE Toast Dismissed:", log);
            Assert.Contains("ERROR Toast failed: 'no shortcut'", log);
        }
    }
}
