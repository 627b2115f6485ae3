/*
 * Tests that build the service as SbaService does, run it, and check what it leaves behind in the
 * registry, in the folder named by SBA_STUB_STATE, in the update feed file and in the event log.
 * The constructor wipes and recreates Root, points the data path and three environment variables
 * into it and seeds registry values. Start, Stop and Restart wrap the service's own start and
 * stop, and Restart shows that state survives a fresh instance. Service and Part reach the same
 * composition the running service uses, so both are valid only between Start and Stop. Field reads
 * private fields by reflection, and LoggedMessages turns event log entries back into SbaMessage
 * objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.ServiceProcess;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.ConfigurationData;
using Intel.SBA.IsvSdk.Common;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.ServiceManager.Service;
using Intel.SBA.Utils;
using Microsoft.Win32;
using Xunit;
using Manager = Intel.SBA.ServiceManager.Service.ServiceManager;

// The service, the wizard and the notifier share process-wide state (data folder, registry, event
// log type), so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntelSBA.Tests
{
    /// <summary>
    /// The service as its start (SbaService) composes and runs it, on the firmware stand-in, with
    /// its data, tasks and event log in a fresh folder per test.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// The name is fixed rather than made per test, which works only because the assembly runs
        /// its tests one after another; each constructor deletes and recreates it.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "sba-service-tests");
        private const string Password = "Passw0rd!";
        /// <summary>
        /// Captured when the instance is created, before the constructor overwrites it, so Dispose
        /// can put the previous data path back.
        /// </summary>
        private readonly string _oldDataPath = GlobalApplicationInfo.ApplicationDataPath;
        /// <summary>
        /// Null until Start and again after Stop, which lets Dispose call Stop even when the test
        /// already stopped the service.
        /// </summary>
        private SbaService _service;

        public ServiceTests()
        {
            // Removing the whole folder drops the data, firmware state, feed and event log of the
            // previous test, so every test begins with an unconfigured service.
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Root);
            // The trailing separator matters because file names are appended straight onto this
            // path, as AutoUpdatePolicyFileIsHonoured does with "AutoUpdateData.xml".
            GlobalApplicationInfo.ApplicationDataPath = Root + Path.DirectorySeparatorChar;
            // The feed path is only named here; no file exists at it until a test writes a version
            // into it.
            Environment.SetEnvironmentVariable("SBA_STUB_STATE", Path.Combine(Root, "stubs"));
            Environment.SetEnvironmentVariable("SBA_UPDATE_FEED", Path.Combine(Root, "feed"));
            // With the "local:" prefix, Mono keeps the event log as files under the given folder,
            // and LoggedMessages reads entries back from there.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Root, "eventlog"));
            // COMPLETE is the default; tests that need IMAGE_STATE_UNDEPLOYABLE set it before
            // Start or Restart.
            SetImageState("IMAGE_STATE_COMPLETE");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                key.SetValue("CurrentMajorVersionNumber", 10, RegistryValueKind.DWord);
            }
            // The Run key is created empty, and Close releases the handle CreateSubKey returns, so
            // the startup entry test can open the key after enrollment.
            Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
            // Clears protocol handler registrations left by an earlier test, so
            // StartRegistersTheProtocolHandlerAndDetectionKeys sees only what its own start
            // writes.
            DiscoveryZoneHandler.RemoveDZHandlers();
        }

        public void Dispose()
        {
            // Stopping comes first so the service ends before the data path it uses is restored;
            // the culture is reset so a German culture switched on by one test does not carry
            // over.
            Stop();
            LocalizedMessages.Culture = null;
            GlobalApplicationInfo.ApplicationDataPath = _oldDataPath;
            // Only the event log variable is cleared; SBA_STUB_STATE and SBA_UPDATE_FEED stay set
            // until the next constructor overwrites them.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
        }

        private Manager Service
        {
            // The cast to the concrete ServiceManager gives access to members and private fields
            // not on IServiceManager; this throws if _service is null.
            get { return (Manager)_service.Parts.GetExportedValue<IServiceManager>(); }
        }

        private T Part<T>()
        {
            // Returns the export from the running service's own container, so the test observes
            // and changes the same instance the service works with.
            return _service.Parts.GetExportedValue<T>();
        }

        private static SecureString Secure(string text)
        {
            // Copies the text one character at a time; an empty string gives an empty
            // SecureString.
            var secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        private static void SetImageState(string state)
        {
            // The service's choices about tasks and about trusting UI settings follow this value,
            // as TasksRemindTheUserOrStartTheServiceUntilItIsConfigured and the UI settings test
            // show.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\State"))
            {
                key.SetValue("ImageState", state);
            }
        }

        private void Start()
        {
            // A new SbaService on each start means a Restart builds a fresh composition that must
            // reload everything from disk and the registry.
            _service = new SbaService();
            _service.StartService();
        }

        private void Stop()
        {
            if (_service != null)
            {
                // Mono's Application.Exit (in Stop) ends only the calling thread's loop: the clock
                // watcher's form is closed on its own thread, and a new one starts only after it ended
                // (Mono's X11 driver crashes with many at once).
                var clockWatcher = Field<System.Threading.Thread>(Service, "_timeWatcherThread");
                // Waits at most 500 × 20 ms = 10 s for the clock watcher to open its form, and
                // stops early once any form is open or the thread has already ended.
                for (int wait = 0; wait < 500 && clockWatcher.IsAlive && System.Windows.Forms.Application.OpenForms.Count == 0; wait++)
                {
                    System.Threading.Thread.Sleep(20);
                }
                // ToList takes a copy because closing a form changes OpenForms during the loop,
                // and Invoke runs Close on the thread that owns each form.
                foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                {
                    form.Invoke((Action)form.Close);
                }
                _service.StopService();
                // Cleared before the join, so a Stop from Dispose after a failed join does not
                // stop the same service twice.
                _service = null;
                // The watcher thread must end within 10 s, or the test fails; this keeps the next
                // test from starting a second watcher while one is still running.
                Assert.True(clockWatcher.Join(TimeSpan.FromSeconds(10)));
            }
        }

        private void Restart()
        {
            // Each Restart pays for the clock-watcher wait in Stop, so tests restart only where
            // they check that state was persisted.
            Stop();
            Start();
        }

        private void StartConfigured()
        {
            Start();
            // Every enrollment in this file sets IsUserIntegratedWithIec to false first.
            Service.IsUserIntegratedWithIec = false;
            // Several tests rely on these exact values: the password, the question "Pet?", the
            // answer "Rex" and the name "PC1" returned as the host.
            Service.EnrollService(null, Secure(Password), "Pet?", Secure("Rex"), true, false, "PC1");
        }

        private static string StubFile(params string[] path)
        {
            // With no arguments this returns the stubs folder itself, which S1 creates before the
            // service first runs.
            return Path.Combine(new[] { Root, "stubs" }.Concat(path).ToArray());
        }

        private static System.Collections.Generic.IEnumerable<SbaMessage> LoggedMessages()
        {
            // The query runs lazily, so each enumeration reads the entries present at that moment,
            // and only entries from EVENT_SOURCE are deserialized.
            return new EventLog(MessageEventWatcherImpl.LOG_NAME).Entries.Cast<EventLogEntry>()
                .Where(e => e.Source == MessageEventWatcherImpl.EVENT_SOURCE)
                .Select(e => (SbaMessage)Serializer.DeserializeObject(e.Message, typeof(SbaMessage)));
        }

        private static T Field<T>(object owner, string name)
        {
            // Looks on the object's runtime type only, so a private field declared in a base class
            // is not found; for a static field the owner argument is ignored.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
        }

        [Fact] // S1
        public void StartMakesEveryPieceRunAndTheServiceReady()
        {
            Directory.CreateDirectory(StubFile());
            File.WriteAllText(StubFile("firmware.xml"), "<FirmwareState><HeciVersion>8.1.0.1</HeciVersion></FirmwareState>");
            Start();
            Assert.Equal(1, RegistryInterface.SbaRegistryKey.GetValue("ShouldUpdateSWkit"));
            // Sorting the type names makes the check independent of the order in which the pieces
            // were composed.
            Assert.Equal(new[] { "PowerManagement", "ServiceManager" }, Field<System.Collections.Generic.List<ServicePiece>>(_service, "_pieces").Select(p => p.GetType().Name).OrderBy(n => n));
            Service.ValidateServiceReady();
            Stop();
            // The Tasks folder under the stubs path is checked after Stop, so it must remain once
            // the service has stopped.
            Assert.True(Directory.Exists(Path.Combine(Root, "stubs", "Tasks")));
        }

        [Fact] // not-ready service
        public void ComposedButNotStartedServiceIsNotReady()
        {
            using (var parts = SbaService.Compose())
            {
                // A container built by Compose without StartService must refuse readiness.
                Assert.Throws<ServiceNotReadyException>(() => ((Manager)parts.GetExportedValue<IServiceManager>()).ValidateServiceReady());
            }
        }

        [Fact] // S2
        public void EnrollConfiguresTheFirmwareAndKeepsTheCredentials()
        {
            StartConfigured();
            Assert.True(Service.FwConfigured);
            // The restart before these checks shows that the password, name, role and question
            // were stored rather than held only in memory.
            Restart();
            Assert.True(Service.ServiceConfigured);
            Assert.True(Service.IsServicePasswordOK(Secure(Password)));
            Assert.Equal("PC1", Service.GetComputerName());
            Assert.True(Service.IsManager());
            Assert.Equal("Pet?", Service.GetRemediationQuestion());
        }

        [Fact] // S2: the startup entry names its program in quotes (the install folder holds spaces)
        public void EnrollWritesTheStartupEntryWithItsProgramQuoted()
        {
            StartConfigured();
            using (RegistryKey run = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                // The pattern requires the launcher path in its own quotes, then the program path
                // and "-minimized" together in a second pair of quotes, then 60.
                Assert.Matches("^\"[^\"]+SBALaunchDelay\\.exe\" \"[^\"]+IntelSmallBusinessAdvantage\\.exe -minimized\" 60$", (string)run.GetValue("IntelSBA"));
            }
        }

        [Fact] // S3
        public void UnconfigureReleasesTheFirmwareAndForgetsTheData()
        {
            StartConfigured();
            Service.UnconfigureService(Secure(Password));
            Assert.False(Service.FwConfigured);
            Restart();
            Assert.False(Service.ServiceConfigured);
            // After an unconfigure the service accepts a new enrollment, and it can be
            // unconfigured again with that enrollment's password.
            Service.EnrollService(null, Secure("N3w-pass"), "Car?", Secure("Mini"), true, false, "PC2");
            Service.UnconfigureService(Secure("N3w-pass"));
            Service.EnrollService(null, Secure(Password), "Pet?", Secure("Rex"), true, false, "PC3");
            Restart();
            // After two further enrollments and a restart, only the last computer name, PC3, is
            // kept.
            Assert.Equal("PC3", Service.GetComputerName());
        }

        [Fact] // S4
        public void PasswordAndRemediationAnswerCanBeChangedAndReset()
        {
            StartConfigured();
            // The new password comes first and the current one second, as the next assertion
            // shows.
            Service.ChangeServicePassword(Secure("N3w-pass"), Secure(Password), true, "PC2");
            Assert.False(Service.IsServicePasswordOK(Secure(Password)));
            Service.ResetRemediationInfo(Secure("N3w-pass"), "Car?", Secure("Mini"));
            Assert.True(Service.IsRemediationAnswerOk(Secure("Mini")));
            // Once the answer has been reset to "Mini", only "Mini" can reset the password; the
            // old answer "Rex" is refused.
            Service.ResetServicePassword(Secure("Th1rd-pass"), Secure("Mini"));
            Assert.True(Service.IsServicePasswordOK(Secure("Th1rd-pass")));
            Assert.Throws<UnauthorizedAccessException>(() => Service.ResetServicePassword(Secure("x"), Secure("Rex")));
        }

        [Fact] // wrong password and lock-out
        public void FiveWrongPasswordsLockTheRightOneOut()
        {
            StartConfigured();
            for (int i = 0; i < 5; i++)
            {
                // Each wrong guess returns false without throwing; only after the fifth does even
                // the right password throw.
                Assert.False(Service.IsServicePasswordOK(Secure("wrong")));
            }
            Assert.Throws<UnauthorizedAccessException>(() => Service.IsServicePasswordOK(Secure(Password)));
            Restart();
            // The lock-out is still in force after a restart and applies to ValidateAccess as
            // well.
            Assert.Throws<UnauthorizedAccessException>(() => Service.ValidateAccess(Secure(Password), true, true, true));
        }

        [Fact] // S4: a reset counts wrong answers as the answer check does
        public void FiveWrongRemediationAnswersLockTheResetOut()
        {
            StartConfigured();
            for (int i = 0; i < 5; i++)
            {
                // Wrong answers to the reset throw each time and are counted toward the same
                // lock-out.
                Assert.Throws<UnauthorizedAccessException>(() => Service.ResetServicePassword(Secure("N3w-pass"), Secure("wrong")));
            }
            Assert.Throws<UnauthorizedAccessException>(() => Service.ResetServicePassword(Secure("N3w-pass"), Secure("Rex")));
            // The refused resets leave the original password valid.
            Assert.True(Service.IsServicePasswordOK(Secure(Password)));
        }

        [Fact] // S5 and unconfigured service
        public void AccessNeedsAConfiguredServiceAndItsPassword()
        {
            Start();
            AccessViolationCause cause;
            // Before enrollment the right password is still refused, and the reported cause is
            // ServiceConfigured, not Password.
            Assert.False(Service.TryValidateAccess(Secure(Password), true, true, true, out cause));
            Assert.Equal(AccessViolationCause.ServiceConfigured, cause);
            // Even with no password to check, an unconfigured service throws from ValidateAccess
            // and GetRemediationQuestion.
            Assert.Throws<ServiceNotConfiguredException>(() => Service.ValidateAccess(null, false, false, true));
            Assert.Throws<ServiceNotConfiguredException>(() => Service.GetRemediationQuestion());
            Service.IsUserIntegratedWithIec = false;
            Service.EnrollService(null, Secure(Password), "Pet?", Secure("Rex"), true, false, "PC1");
            Assert.False(Service.TryValidateAccess(Secure("wrong"), true, true, true, out cause));
            Assert.Equal(AccessViolationCause.Password, cause);
            Assert.True(Service.TryValidateAccess(Secure(Password), true, true, true, out cause));
        }

        [Fact] // S6
        public void IntegrationHandsTheFirmwareAccountToTheConsoleAndTakesItBack()
        {
            StartConfigured();
            Service.SetIntegrationMode(IntegrationMode.ON);
            // Turning integration ON stores a deadline, in ticks, that lies in the future.
            Assert.True(Part<EnrollmentData>().VproInteropData.IntegrationTimeout > DateTime.Now.Ticks);
            Assert.Throws<UnauthorizedAccessException>(() => Service.SetIntegrationAccount("SBAAMTUser", Secure("wrong")));
            // Only the firmware account's real password, obtained through the service password, is
            // accepted for the integration account.
            Service.SetIntegrationAccount("SBAAMTUser", Service.GetFwUserPassword(Secure(Password)));
            Service.SetIntegrationMode(IntegrationMode.ON_SET);
            IntegrationMode mode;
            Service.GetIntegrationMode(out mode);
            Assert.Equal(IntegrationMode.ON_SET, mode);
            // Moving to ON_SET clears the stored deadline to 0.
            Assert.Equal(0, Part<EnrollmentData>().VproInteropData.IntegrationTimeout);
        }

        [Fact] // S7 and S12: the exit decisions
        public void FirmwareQueriesAndTheExitDecisions()
        {
            Start();
            Assert.True(Service.IsSbaMachine());
            Assert.True(Service.IsVProMachine());
            Assert.False(Service.FwConfigured);
            var unconfiguredExit = Field<System.Timers.Timer>(Service, "_isConfiguredTimer");
            // An unconfigured start arms a 5-minute timer, which enrollment removes by setting the
            // field to null.
            Assert.True(unconfiguredExit.Enabled);
            Assert.Equal(TimeSpan.FromMinutes(5).TotalMilliseconds, unconfiguredExit.Interval);
            Service.IsUserIntegratedWithIec = false;
            Service.EnrollService(null, Secure(Password), "Pet?", Secure("Rex"), true, false, "PC1");
            Assert.Null(Field<System.Timers.Timer>(Service, "_isConfiguredTimer"));
            Stop();
            // Replace changes the file only if the service wrote <SbaMachine>true</SbaMachine>
            // into it; otherwise the final assertion fails.
            File.WriteAllText(StubFile("firmware.xml"), File.ReadAllText(StubFile("firmware.xml")).Replace("<SbaMachine>true</SbaMachine>", "<SbaMachine>false</SbaMachine>"));
            using (var parts = SbaService.Compose())
            {
                Assert.False(((Manager)parts.GetExportedValue<IServiceManager>()).IsSbaMachine());
            }
        }

        [Fact] // S8: from behind the licence gate on
        public void UpdateCheckAsksTheUpdateServiceOnceTheLicenceIsAccepted()
        {
            Start();
            bool available;
            // The first check returns true and stores AutoUpdateEnableByAcceptingLicense; the
            // second returns false while no feed file exists.
            Assert.True(Service.CheckForAvailableUpdate(out available));
            Assert.True(Part<UpdateData>().AutoUpdateEnableByAcceptingLicense);
            Assert.False(Service.CheckForAvailableUpdate(out available));
            File.WriteAllText(Path.Combine(Root, "feed"), "99.0.0.0");
            Assert.True(Service.CheckForAvailableUpdate(out available));
            Assert.True(available && Service.IsUpdateAvailable());
            Assert.True(File.Exists(Path.Combine(Root, "TangoCreek.xml")));
            Assert.Equal(typeof(SbaService).Assembly.GetName().Version.ToString(), TangoCreekXmlFile.Instance.Version);
        }

        [Fact] // S8: a start with the licence accepted arms the 15-day check
        public void StartWithTheLicenceAcceptedArmsThePeriodicUpdateCheck()
        {
            Start();
            bool available;
            Service.CheckForAvailableUpdate(out available);
            File.WriteAllText(Path.Combine(Root, "feed"), "1.0.0.0");
            Assert.True(Service.CheckForAvailableUpdate(out available));
            Restart();
            // Mono's Timer keeps its period in period_ms (-1 while never armed).
            Assert.Equal((long)TimeSpan.FromDays(15).TotalMilliseconds, Field<long>(Field<System.Threading.Timer>(Service, "_timer"), "period_ms"));
        }

        [Fact] // S9
        public void ApplicationStatusAndIgnoredAlerts()
        {
            Start();
            var guid = Guid.NewGuid();
            // Adding the program straight to the carousel data, with Error severity, is enough for
            // it to appear in the status XML.
            Part<IsvCarouselData>().CarouselApplications.Add(new IsvUIApplication { Guid = guid.ToString(), ApplicationName = "Backup", SeverityLevel = (int)SeverityLevel.Error });
            string status = Service.GetApplicationsStatus();
            Assert.Contains("<ApplicationName>Backup</ApplicationName><ApplicationStatus>Error</ApplicationStatus>", status);
            Assert.Contains("Version=\"1.0.0", status);
            // Ignoring a Happy message returns 0 and records Happy as the application's state.
            Assert.Equal(0, Service.IgnoreMessage(new SbaMessage { ApplicationId = guid, EventId = 7, ApplicationSeverityLevel = SeverityLevel.Happy }, true));
            Assert.Contains(new System.Collections.Generic.KeyValuePair<Guid, SeverityLevel>(guid, SeverityLevel.Happy), Service.ApplicationState());
            // A repair for an unknown application returns 0.
            Assert.Equal(0, Service.Repair(Guid.NewGuid(), MessagesId.NoPowerPackageFound, null));
        }

        [Fact] // S10
        public void CultureSwitchIsKept()
        {
            Start();
            Service.SwitchServiceCulture("de-DE");
            Assert.Equal("de-DE", LocalizedMessages.Culture.Name);
            Stop();
            // Clearing the culture between stop and start means de-DE after the start must come
            // from stored state.
            LocalizedMessages.Culture = null;
            Start();
            Assert.Equal("de-DE", LocalizedMessages.Culture.Name);
        }

        [Fact] // S11
        public void ClockChangeSynchronizesTheFirmwareTime()
        {
            StartConfigured();
            string before = File.ReadAllText(StubFile("firmware.xml"));
            // The 20 ms pause lets the time written by the sync differ from the time already in
            // firmware.xml.
            System.Threading.Thread.Sleep(20);
            // Each IOnTimeChange export is called directly rather than changing the system clock.
            foreach (IOnTimeChange part in _service.Parts.GetExportedValues<IOnTimeChange>())
            {
                part.OnTimeChange(this, EventArgs.Empty);
            }
            Assert.NotEqual(before, File.ReadAllText(StubFile("firmware.xml")));
        }

        [Fact] // S13
        public void ProfileExportsSignedAndImportsOnlyWithThePassword()
        {
            StartConfigured();
            var manager = (ExportImportManager)Part<IExportImportManager>();
            byte[] profile;
            manager.ExportProfile(Secure("crypt"), out profile);
            int check;
            string host;
            bool isManager;
            manager.CheckProfile(Secure("crypt"), profile, out check, out host, out isManager);
            // The status is a set of flags, so only the signature bit is masked out and compared.
            Assert.Equal(ExpImpProfileStatus.SignatureVerifiedSuccessfully, (ExpImpProfileStatus)check & ExpImpProfileStatus.SignatureVerifiedSuccessfully);
            Assert.Equal("PC1", host);
            // A wrong profile password is refused before the service password is checked.
            Assert.Throws<UnauthorizedAccessException>(() => manager.ImportProfile(Secure("wrong"), Secure(Password), profile, false, true));
            // AccessViolationCause.Password: a wrong service password no longer authorizes the import.
            Assert.Throws<UnauthorizedAccessException>(() => manager.ImportProfile(Secure("crypt"), Secure("wrong"), profile, false, true));
            manager.ImportProfile(Secure("crypt"), Secure(Password), profile, false, true);
            // A successful import sets ImportedVersion to 1.
            Assert.Equal(1, Part<ExportImportData>().ImportedVersion);
            Service.UnconfigureService(Secure(Password));
            Restart();
            ((ExportImportManager)Part<IExportImportManager>()).ImportProfile(Secure("crypt"), null, profile, false, true);
            // After both imports, exactly two EnrollmentSuccessful messages are in the event log.
            Assert.Equal(2, LoggedMessages().Count(m => m.EventId == (int)MessagesId.EnrollmentSuccessful));
        }

        [Fact] // the messages reach the event log as the notifier reads them (SeverityLevel.Information)
        public void ExportSuccessMessageIsAnInformationInTheEventLog()
        {
            StartConfigured();
            byte[] profile;
            ((ExportImportManager)Part<IExportImportManager>()).ExportProfile(Secure("crypt"), out profile);
            // Single requires exactly one Export message in the log.
            SbaMessage export = LoggedMessages().Single(m => m.EventId == (int)MessagesId.Export);
            Assert.Equal(SeverityLevel.Information, export.EventSeverityLevel);
            Assert.Equal(MessageSeverityLevel.Information, (MessageSeverityLevel)export.ApplicationSeverityLevel);
        }

        [Fact] // S15
        public void UiSettingsPerLanguageKeepATrustedEntryAgainstAnUnsignedOne()
        {
            // The per-language file lives under the data folder in a subfolder named after the
            // culture.
            string file = Path.Combine(Root, "en-US", LocalizedMessages.GetMessage(NonLocalizedMessagesId.UiSettingsDataFileName));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<UiSettingsData><ProductName>Acme</ProductName></UiSettingsData>");
            // The first start runs with IMAGE_STATE_UNDEPLOYABLE, and the file's "Acme" entry is
            // kept and marked trusted.
            SetImageState("IMAGE_STATE_UNDEPLOYABLE");
            Start();
            var settings = Part<IUiSettingsConfigurationManager>();
            Assert.Contains("Acme", settings.GetUiSettingsData("en-US"));
            File.WriteAllText(file, "<UiSettingsData><ProductName>Other</ProductName></UiSettingsData>");
            SetImageState("IMAGE_STATE_COMPLETE");
            Restart();
            settings = Part<IUiSettingsConfigurationManager>();
            // After the file is changed and the service restarts with IMAGE_STATE_COMPLETE, the
            // kept "Acme" entry still wins over the new "Other".
            Assert.Contains("Acme", settings.GetUiSettingsData("en-US"));
            Assert.Contains("<IsTrusted>true</IsTrusted>", settings.GetUiSettingsData("en-US"));
            // A language with no settings throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => settings.GetUiSettingsData("xx-XX"));
        }

        [Fact] // ConfigurationFileLoadStatus.Ok: a policy file that loads is honoured
        public void AutoUpdatePolicyFileIsHonoured()
        {
            File.WriteAllText(Path.Combine(Root, LocalizedMessages.GetMessage(NonLocalizedMessagesId.AutoUpdateDataFileName)), "<AutoUpdateData><DisableAutoUpdate>true</DisableAutoUpdate></AutoUpdateData>");
            // Clearing the cached instance and setting FileName force Load to read this test's
            // folder; the assertion holds only if the name from AutoUpdateDataFileName is
            // AutoUpdateData.xml.
            typeof(AutoUpdateData).GetField("_autoUpdateData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(AutoUpdateData).GetField("FileName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, GlobalApplicationInfo.ApplicationDataPath + "AutoUpdateData.xml");
            Assert.True(AutoUpdateData.Load().DisableAutoUpdate);
            // The cache is cleared again so later code does not get this test's policy.
            typeof(AutoUpdateData).GetField("_autoUpdateData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact] // S16
        public void StartRegistersTheProtocolHandlerAndDetectionKeys()
        {
            Start();
            using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(@"intelsba\shell\open\command"))
            {
                // The open command must end with the URL argument in quotes.
                Assert.EndsWith("\"%1\"", (string)command.GetValue(string.Empty));
            }
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\IEC\Detect\SBA"));
            DiscoveryZoneHandler.RemoveDZHandlers();
            // RemoveDZHandlers clears what the start registered.
            Assert.False(DiscoveryZoneHandler.ProtocolHandlerRegistered);
        }

        [Fact] // S14
        public void PowerManagementShortensSleepAndRestoresItOnResumeAndUnconfigure()
        {
            Start();
            var power = (PowerManagement)Part<IPowerManagement>();
            PowerSchemeSettings original = WindowsPowerManagement.GetCurrentPowerSchemeSetting();
            // A 600 s suspend request sets the current scheme's sleep time on battery to 600.
            Assert.True(power.Suspend(600, false));
            Assert.Equal(600u, WindowsPowerManagement.GetCurrentPowerSchemeSetting().SleepAfterOnDC);
            foreach (var status in new[] { PowerBroadcastStatus.Suspend, PowerBroadcastStatus.ResumeSuspend })
            {
                // A suspend followed by a resume must both be handled, and afterwards the mains
                // sleep time is back to its original value.
                Assert.True(power.OnPowerEvent(status));
            }
            Assert.Equal(original.SleepAfterOnAC, WindowsPowerManagement.GetCurrentPowerSchemeSetting().SleepAfterOnAC);
            power.Suspend(300, false);
            ((IUnconfigure)power).Unconfigure();
            Assert.Equal(original.SleepAfterOnDC, WindowsPowerManagement.GetCurrentPowerSchemeSetting().SleepAfterOnDC);
            Assert.Null(Part<WindowsPowerManagementData>().PowerSchemeSettings);
        }

        [Fact] // S17
        public void UpgradeIsNoticedOnceAndRenamesTheAlarmClocks()
        {
            StartConfigured();
            // Finds the product's key as the first key under Software\Intel that holds a
            // ServiceConfigured value, so the code needs no product key name.
            string productKey = Registry.LocalMachine.OpenSubKey("Software\\Intel").GetSubKeyNames()
                .Select(name => "Software\\Intel\\" + name).First(name => Registry.LocalMachine.OpenSubKey(name).GetValue("ServiceConfigured") != null);
            Stop();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(productKey, true))
            {
                // The version is written while the service is stopped, so the next start reads it
                // as an upgrade.
                key.SetValue("UpgradedFromVersion", "1.0.0.0");
            }
            Start();
            Assert.Equal(new System.Version(1, 0, 0, 0), Manager.UpgradedFromVersion);
            // The start consumes the value: it is kept in the static UpgradedFromVersion and
            // removed from the registry, so a later start does not see it again.
            Assert.Null(Registry.LocalMachine.OpenSubKey(productKey).GetValue("UpgradedFromVersion"));
            Assert.Contains("<AlarmClockNamesVersion>", File.ReadAllText(StubFile("firmware.xml")));
            Stop();
            // Stop clears the static, so later tests do not see an upgrade.
            Assert.Null(Manager.UpgradedFromVersion);
        }

        [Fact] // S18
        public void TasksRemindTheUserOrStartTheServiceUntilItIsConfigured()
        {
            // The task files live under Tasks in the stubs folder, one folder per product name.
            string tasks = StubFile("Tasks", GlobalApplicationInfo.ProductName);
            SetImageState("IMAGE_STATE_UNDEPLOYABLE");
            Start();
            // With IMAGE_STATE_UNDEPLOYABLE the start creates a task that starts the service.
            Assert.Contains("<Arguments>start SbaService</Arguments>", File.ReadAllText(Path.Combine(tasks, "Start SBA")));
            SetImageState("IMAGE_STATE_COMPLETE");
            Restart();
            // With IMAGE_STATE_COMPLETE that task is removed, and a Notifier task takes its place
            // until enrollment removes it too.
            Assert.False(File.Exists(Path.Combine(tasks, "Start SBA")));
            Assert.Contains("SBA_Notifier.exe", File.ReadAllText(Path.Combine(tasks, "Notifier")));
            Service.IsUserIntegratedWithIec = false;
            Service.EnrollService(null, Secure(Password), "Pet?", Secure("Rex"), true, false, "PC1");
            Assert.False(File.Exists(Path.Combine(tasks, "Notifier")));
        }
    }
}
