/*
 * Enrolls and manages this machine's service account, firmware account, persisted settings and
 * background tasks, and exports itself under six MEF contracts. Credentials and flags live in the
 * shared EnrollmentData and UpdateData objects, and IServiceData.Save writes them out after each
 * change. All firmware work goes through one static ISbaFwManager, and any non-Success Status
 * becomes an FwException. Start runs the startup sequence and creates the check-for-update timer
 * and the time-watcher thread, which later methods rely on. Integration mode moves through a
 * validated OFF/ON/ON_SET/SHUTDOWN_ON_UNINTEGRATION state machine bounded by a restart-surviving
 * timeout. Password-protected operations go through TryValidateAccess and the two SessionLockers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Timers;
using Intel.SBA.Common;
using Intel.SBA.Common.Configuration;
using Intel.SBA.Common.Contracts;
using Intel.SBA.Common.Unsafe;
using Intel.SBA.ConfigurationData;
using Intel.SBA.ServiceManager.Common;
using Intel.SBA.ServiceManager.Common.Contracts;
using Intel.SBA.UsbBlocker.Common;
using Intel.SBA.Utils;
using Microsoft.Win32;
using System.Xml;
using IntelSba;
using Intel.SBA.SbaCcf;
using Intel.SBA.IsvSdk.Common;
using CommonServiceManager = Intel.SBA.ServiceManager.Common.ServiceManager;

namespace Intel.SBA.ServiceManager.Service
{
    [Export(typeof(IServiceManager))]
    [Export(typeof(IExporterImporter))]
    [Export(typeof(IServiceCredentials))]
    [Export(typeof(IServiceAccess))]
    [Export(typeof(IOnTimeChange))]
    [Export(typeof(ServicePiece))]
    sealed class ServiceManager : ServicePiece, IServiceManager, IServiceCredentials, IOnTimeChange, IServiceAccess, IDisposable, IExporterImporter
    {
        #region Fields

        /// <summary>
        /// Every firmware query and change in this class goes through this one instance. Each call
        /// returns a Status, and callers either throw FwException with that status cast to uint or
        /// log it and carry on.
        /// </summary>
        private static readonly ISbaFwManager SbaFwManager = SbaFwManagerFactory.Instance;
        /// <summary>
        /// Length of both randomly generated firmware passwords in ConfigureFw: the service user's,
        /// when none is stored, and the fresh "admin" password made on every call.
        /// </summary>
        private const int DefaultFwPasswordLength = 16;
        /// <summary>
        /// SyncFwTime passes this count and _fwRetryTimeout to FwOperationRetryer, so one time sync
        /// makes up to 5 attempts bounded by the 20 second timeout.
        /// </summary>
        private const int FwNumOfRetries = 5;
        private readonly TimeSpan _fwRetryTimeout = TimeSpan.FromSeconds(20);
        private const int CheckForUpdateRetries = 3;
        /// <summary>
        /// Static handle of the current update session. CheckForAvailableUpdate cleans up any
        /// previous handle before opening a new one, and Stop cleans up whatever is left, so at
        /// most one session is kept open.
        /// </summary>
        private static IntPtr _sessionId = IntPtr.Zero;
        /// <summary>
        /// Update timer periods: after a successful check the next one is 15 days away, and after a
        /// failed check the timer retries every day until a check succeeds.
        /// </summary>
        private readonly TimeSpan _checkForUpdateTimeout = TimeSpan.FromDays(15);
        private readonly TimeSpan _checkForUpdateTimeoutInCaseOfFailure = TimeSpan.FromDays(1);

        /// <summary>
        /// SynchRoot serializes the update timer callback. SynchRootForCheckForUpdate serializes
        /// CheckForAvailableUpdate, which can also be called directly, so a timer-driven check
        /// takes SynchRoot first and then this lock.
        /// </summary>
        private static readonly object SynchRoot = new object();
        private static readonly object SynchRootForCheckForUpdate = new object();
        /// <summary>
        /// SetIntegrationMode(ON) arms a one-shot timer for this long. If no ON_SET,
        /// SHUTDOWN_ON_UNINTEGRATION or OFF arrives within 10 minutes, OnIntegrationTimerElapsed
        /// drops the mode back to OFF.
        /// </summary>
        private static readonly TimeSpan IntegrationInterval = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Gives the message posted at the end of each successful SetIntegrationMode. ValidateMode
        /// rejects any mode outside these four keys before the lookup is reached.
        /// </summary>
        private static readonly Dictionary<IntegrationMode, MessagesId> IntegrationMessages = new Dictionary<IntegrationMode, MessagesId>
        {
            {IntegrationMode.OFF, MessagesId.IntegrationModeOff},
            {IntegrationMode.ON, MessagesId.IntegrationModeOn},
            {IntegrationMode.ON_SET, MessagesId.IntegrationModeOnSet},
            {IntegrationMode.SHUTDOWN_ON_UNINTEGRATION, MessagesId.IntegrationModeShutdownOnUnintegration}
        };

        /// <summary>
        /// Guards creation and removal of _integrationTimer and the whole body of
        /// SetIntegrationMode. Monitor locks are reentrant, so SetIntegrationMode can call
        /// SetIntegrationTimer, which takes the same lock, on the same thread.
        /// </summary>
        private readonly object _syncIntegrationTimer = new object();

        /// <summary>
        /// Five minutes in milliseconds (300000). An unconfigured service shuts itself down after
        /// this long unless UpdateTimer restarts the countdown.
        /// </summary>
        private static readonly double RunUnconfiguredInterval = TimeSpan.FromMinutes(5).TotalMilliseconds;
        private EnrollmentData _enrollmentData;
        private readonly UpdateData _updateData;
        /// <summary>
        /// Created unarmed in Start with CheckForUpdate as its callback. Every _timer.Change call
        /// in this class therefore assumes Start has already run.
        /// </summary>
        private System.Threading.Timer _timer;
        /// <summary>
        /// Set by StartCheckUpgrade from a registry value and cleared by EndCheckUpgrade. While it
        /// is non-null, PerformSettingUpgrade in Start migrates settings from that earlier version.
        /// </summary>
        public static System.Version UpgradedFromVersion = null;
        /// <summary>
        /// One locker for the service password and one for the remediation answer. Each wraps
        /// session data held in EnrollmentData and a callback that saves service data, so lock
        /// state is written out with the rest of the configuration.
        /// </summary>
        private SessionLocker _pwdSessionLocker;
        private SessionLocker _remedAnswerSessionLocker;
        private readonly IMessages _messages;
        private readonly IEnumerable<Lazy<IApplication>> _applications;
        private readonly IEnumerable<Lazy<IIsvApplication>> _isvApplications;
        private IEnumerable<Lazy<IUnconfigure>> _unconfigure;
        /// <summary>
        /// Two directory levels above the executing module. For a module at X\Service\a.dll this
        /// yields X, and the UI, Service and notifier paths below are built under it.
        /// </summary>
        private static readonly string BaseExecutablePath = Path.GetDirectoryName(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName));
        private readonly IServiceData _serviceData;
        private readonly IApplicationConfigurationManager _applicationConfigurationManager;
        private readonly IUiSettingsConfigurationManager _uiSettingsConfigurationManager;
        private readonly IResellerUiSettingsConfigurationManager _resellerUiSettingsConfigurationManager;
        private readonly IIsvManager _isvManager;
        private readonly ILogger _logger;
        private readonly object _syncIsConfiguredTimer = new object();
        private readonly IEnumerable<Lazy<IOnTimeChange>> _onTimeChangeComponents;
        /// <summary>
        /// Cleared at the start of Start and set only through SetServiceReady. ValidateServiceReady
        /// throws ServiceNotReadyException while it is false.
        /// </summary>
        private bool _isServiceReady;
        private bool isUserIntegratedWithIec;
        /// <summary>
        /// Chosen by the IsUserIntegratedWithIec setter. Every enrollment path and CheckMeStatus's
        /// reconfiguration post this id as their success message.
        /// </summary>
        private MessagesId enrollmentSuccessMessage;
        private System.Timers.Timer _integrationTimer;
        private bool _disposed;
        private Thread _timeWatcherThread;
        private System.Timers.Timer _isConfiguredTimer;
        /// <summary>
        /// Created in Start before the time-watcher thread starts, because CallAllOnTimeChange
        /// locks on it from that thread.
        /// </summary>
        private object _timeWatcherThreadLock;
        /// <summary>
        /// Holds DateTime.MinValue until the first processed event, so the first time change always
        /// passes the 4000 ms debounce in CallAllOnTimeChange.
        /// </summary>
        private DateTime _lastOnTimeChanged;
        private const double TimeBetweenFirings = 4000;
        private Thread _checkSbtMachineThread;

        #endregion

        #region Ctor.

        [ImportingConstructor]
        public ServiceManager(EnrollmentData enrollmentData,
                              UpdateData updateData,
                              IMessages messages,
                              [ImportMany] IEnumerable<Lazy<IApplication>> applications,
                              [ImportMany] IEnumerable<Lazy<IIsvApplication>> isvApplications,
                              [ImportMany] IEnumerable<Lazy<IUnconfigure>> unconfigure,
                              [ImportMany(AllowRecomposition = true)] IEnumerable<Lazy<IOnTimeChange>> onTimeChangeComponents,
                              IServiceData serviceData,
                              ILogger logger,
                              IIsvManager isvManager,
                              IApplicationConfigurationManager applicationConfigurationManager,
                              IUiSettingsConfigurationManager uiSettingsConfigurationManager,
                              IResellerUiSettingsConfigurationManager resellerUiSettingsConfigurationManager)
        {
            _enrollmentData = enrollmentData;
            _updateData = updateData;
            _applications = applications;
            _isvApplications = isvApplications;
            _unconfigure = unconfigure;
            _messages = messages;
            _serviceData = serviceData;
            _isvManager = isvManager;
            _logger = logger;
            _applicationConfigurationManager = applicationConfigurationManager;
            _uiSettingsConfigurationManager = uiSettingsConfigurationManager;
            _resellerUiSettingsConfigurationManager = resellerUiSettingsConfigurationManager;

            _onTimeChangeComponents = onTimeChangeComponents;

            // The save callback lets each locker persist its wrong-attempt and lock state through
            // the same service data file. The two MessagesId values choose the alerts it raises
            // for a lock and for a wrong attempt.
            _pwdSessionLocker = new SessionLocker(_enrollmentData.PasswordSessionData,
                                                  () => _serviceData.Save(),
                                                  MessagesId.ServicePasswordHasBeenLocked,
                                                  MessagesId.ServicePasswordWrongAttempt,
                                                  messages);
            _remedAnswerSessionLocker = new SessionLocker(_enrollmentData.RemediationAnswerSessionData,
                                                  () => _serviceData.Save(),
                                                  MessagesId.RemedAnswerHasBeenLocked,
                                                  MessagesId.RemedAnswerWrongAttempt,
                                                  messages);

            // A missing or corrupted file posts NoConfigurationFileFound as a visible alert. Any
            // other load status records the same id without a UI alert.
            if (serviceData.FileLoadStatus == ConfigurationFileLoadStatus.FileNotExist ||
                serviceData.FileLoadStatus == ConfigurationFileLoadStatus.FileCorrupted)
            {
                messages.AddMessageWithProductNameAsTitle(MessagesId.NoConfigurationFileFound, MessagesId.NoLocalization, SeverityLevel.Ignore, SeverityLevel.Happy);
            }
            else
            {
                // no UI alert for First failed to load configuration file to reject false alerts created by Repair function
                messages.AddMessageWithNoUiAlert(CommonServiceManager.ApplicationId, GlobalApplicationInfo.ProductName, MessagesId.NoConfigurationFileFound, SeverityLevel.Happy);
            }
            // IntegrationTimeout holds an absolute deadline in ticks, so the remaining time is the
            // deadline minus now. For example, ON set at 10:00 gives a 10:10 deadline, and a
            // restart at 10:04 re-arms the timer for 6 minutes. With mode ON but a timeout of 0,
            // the interval is negative and SetIntegrationTimer reverts to OFF at once.
            if (_enrollmentData.VproInteropData.IntegrationTimeout > 0 || enrollmentData.VproInteropData.IntegrationMode == IntegrationMode.ON)
            {
                // We'd been in the middle of integration when the service restarted
                SetIntegrationTimer(new TimeSpan(_enrollmentData.VproInteropData.IntegrationTimeout - DateTime.Now.Ticks));
            }
        }
        #endregion Ctor.


        #region implementation of IServiceManager
        public bool IsUserIntegratedWithIec
        {
            get { return isUserIntegratedWithIec; }
            // The flag only chooses which success message a later enrollment or firmware
            // reconfiguration posts. It is not persisted here.
            set
            {
                isUserIntegratedWithIec = value;
                if (value)
                {
                    enrollmentSuccessMessage = MessagesId.EnrollmentForIntegrationSuccessful;
                }
                else
                {
                    enrollmentSuccessMessage = MessagesId.EnrollmentSuccessful;
                }
            }
        }

        /// <summary>
        /// Gets whether the service has been configured or not
        /// </summary>
        public bool ServiceConfigured
        {
            // Backed by EnrollmentData, so the flag is written whenever service data is saved and
            // cleared by EnrollmentData.Clear.
            get { return _enrollmentData.ServiceConfigured; }
            private set { _enrollmentData.ServiceConfigured = value; }
        }

        /// <summary>
        /// Determines whether the machine has been configured for Service
        /// </summary>
        public bool FwConfigured
        {
            // Queries the firmware on every read and is not cached. A failed query throws
            // FwException, so a plain property read in SetIntegrationMode or CheckMeStatus can
            // throw.
            get
            {
                bool fwConfiguredInMe;
                Status status = SbaFwManager.IsFwConfigured(out fwConfiguredInMe);
                if (status != Status.Success)
                {
                    throw new FwException((uint)status);
                }
                return fwConfiguredInMe;
            }
        }

        /// <summary>
        /// Enrolls service in SBA AMT by defining passwords, security question and answer, email and if the user is a manager
        /// </summary>
        /// <param name="serviceFwUserPassword">a password for MEBx and AMT user to set (if null SBA will generate it)</param>
        /// <param name="servicePassword">a password for SBA to set</param>
        /// <param name="remediationQuestion">a security question</param>
        /// <param name="remediationAnswer">a security answer</param>
        /// <param name="isManager">indicates if the user is a manager</param>
        /// <param name="forceFwConfiguration">indicates if to force SBA to configure AMT if it is already configured</param>
        /// <param name="computerName">the computer set by the user on platform without ServerName EC (null if platform sends ServerName in MSS)</param>
        /// <exception cref="System.InvalidOperationException">When service is already enrolled</exception>
        public void EnrollService(SecureString serviceFwUserPassword, SecureString servicePassword, string remediationQuestion, SecureString remediationAnswer, bool isManager, bool forceFwConfiguration, string computerName)
        {
            // Enrollment is refused while integration is ON and when the service is already
            // configured. Both checks run before any firmware or timer state is touched.
            if (IntegrationMode == IntegrationMode.ON)
            {
                _logger.Error("Cannot complete the operation because the fw is in integration state");
                throw new SBAException(MessagesId.ExpImpFailFWIntegration);
            }

            if (ServiceConfigured)
            {
                throw new InvalidOperationException(LocalizedMessages.GetMessage(MessagesId.EnrollServiceErrorAlreadyEnrolled));
            }

            // Stops the 5-minute unconfigured-shutdown timer first, so
            // ConfigurationIntervalElapsed cannot exit the process partway through a slow firmware
            // enrollment.
            StopIsConfiguredTimer();

            // A supplied firmware password means the firmware is expected to be configured already
            // with that account. Null means the firmware must be unconfigured, or forced to be, so
            // ConfigureFw can create the account.
            var desiredFwConfigState = (serviceFwUserPassword != null);
            VerifySbaMachineAndFwConfigurationState(desiredFwConfigState, forceFwConfiguration);
            Credentials upmCredentials = null;
            ServiceCredentials credentials;
            // There are three sources for the firmware credentials. ON_SET and
            // SHUTDOWN_ON_UNINTEGRATION reuse the stored account. No supplied password makes
            // ConfigureFw generate the user "SBAAMTUser" with a random password. Otherwise the
            // caller's password is paired with that fixed user name.
            if (IntegrationMode == IntegrationMode.ON_SET || IntegrationMode == IntegrationMode.SHUTDOWN_ON_UNINTEGRATION)
            {
                credentials = new ServiceCredentials(_enrollmentData.ServiceCredentials.FwCredentials, servicePassword, remediationQuestion, remediationAnswer, isManager, computerName);
            }
            else if (!desiredFwConfigState)
            {
                ConfigureFw(ref upmCredentials);
                credentials = new ServiceCredentials(upmCredentials, servicePassword, remediationQuestion, remediationAnswer, isManager, computerName);
            }
            else
            {
                credentials = new ServiceCredentials(new Credentials("SBAAMTUser", serviceFwUserPassword), servicePassword, remediationQuestion, remediationAnswer, isManager, computerName);
            }

            // Credentials and ServiceConfigured are set before the event thread starts, because
            // SendConfigurationEvent returns at once unless the service is configured.
            _enrollmentData.ServiceCredentials = credentials;
            ServiceConfigured = true;
            var thread = new Thread(SendConfigurationEvent);
            thread.Start();
            SetServiceToStartAutomatically();
            try
            {
                // A failed save is only logged. In memory the service stays enrolled, and the next
                // successful Save writes the state.
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }

            _messages.AddMessageWithProductNameAsTitle(
                enrollmentSuccessMessage,
                MessagesId.NoLocalization,
                SeverityLevel.Happy,
                SeverityLevel.Happy);

            // Each IUnconfigure component is told to configure. Enrollment data is already stored
            // by then, so an exception here leaves the service enrolled without running
            // ConfigureCcf.
            foreach (var unconfigure in _unconfigure)
            {
                unconfigure.Value.Configure();
            }

            ConfigureCcf();
        }

        private void SendConfigurationEvent()
        {
            // The condition reduces to: send only when configured and not yet sent. A zero result
            // marks the event sent and saves the flag. Any other result leaves the flag unset, so
            // SentFailedEvents retries on the next Start.
            if (_enrollmentData.ConfigureEventSent && ServiceConfigured ||
                !ServiceConfigured)
            {
                return;
            }

            var result = TangoCreekUtil.ConfigurationNotificationEvent();
            if (result == 0)
            {
                _enrollmentData.ConfigureEventSent = true;
                try
                {
                    _serviceData.Save();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, SupportInfo.SavingServiceDataFails);
                }
            }
        }

        /// <summary>
        /// Import path. Passing desired false with force true means a configured firmware is always
        /// unconfigured, and unless integration holds the account, ConfigureFw generates a new user
        /// and password rather than reusing anything from the imported SecData.
        /// </summary>
        private void EnrollService(SecData secData)
        {
            if (IntegrationMode == IntegrationMode.ON)
            {
                _logger.Error("Cannot complete the operation because the fw is in integration state");
                throw new SBAException(MessagesId.ExpImpFailFWIntegration);
            }

            if (ServiceConfigured)
            {
                throw new InvalidOperationException(LocalizedMessages.GetMessage(MessagesId.EnrollServiceErrorAlreadyEnrolled));
            }

            StopIsConfiguredTimer();

            const bool desiredFwConfigState = false; // it's a false- since we ensure the NEW AMT account is generated
            VerifySbaMachineAndFwConfigurationState(desiredFwConfigState, true);
            var credentials = new ServiceCredentials(secData);
            Credentials serviceFwCredentials = null;
            if (IntegrationMode == IntegrationMode.ON_SET || IntegrationMode == IntegrationMode.SHUTDOWN_ON_UNINTEGRATION)
            {
                credentials.FwCredentials = _enrollmentData.ServiceCredentials.FwCredentials;
            }
            else
            {
                ConfigureFw(ref serviceFwCredentials);
                credentials.FwCredentials = serviceFwCredentials;
            }
            _enrollmentData.ServiceCredentials = credentials;
            ServiceConfigured = true;
            var thread = new Thread(SendConfigurationEvent);
            thread.Start();
            try
            {
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }

            _messages.AddMessageWithProductNameAsTitle(
                enrollmentSuccessMessage,
                MessagesId.NoLocalization,
                SeverityLevel.Happy,
                SeverityLevel.Happy);

            foreach (var unconfigure in _unconfigure)
            {
                unconfigure.Value.Configure();
            }

            ConfigureCcf();

            SetServiceToStartAutomatically();
        }

        /// <summary>
        /// Registration failure or an exception is only logged, so enrollment and Start continue. A
        /// successful registration is recorded as a no-UI message tagged with the UI's application
        /// id.
        /// </summary>
        private void ConfigureCcf()
        {
            try
            {
                if (SbaCcfCfg.RegisterSbaIntoCcf())
                {
                    var sbaMessage = new SbaMessage();
                    sbaMessage.Timestamp = DateTime.Now;
                    sbaMessage.Message = "SbaCcfRegistered";
                    sbaMessage.ApplicationId = GlobalApplicationInfo.SbaUiGuid; // make sure ccf will distinguish the SBA app from the other apps in the registry
                    sbaMessage.ApplicationName = GlobalApplicationInfo.ProductName;
                    sbaMessage.EventId = (int)MessagesId.SbaCcfRegistered;
                    sbaMessage.ApplicationSeverityLevel = SeverityLevel.Information;
                    _messages.AddMessageWithNoUiAlert(sbaMessage);
                }
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e, "Failed to register SBA Into CCF");
            }
        }

        /// <summary>
        /// The four steps share one try block. If an earlier step throws, the later ones are
        /// skipped, for example the UI Run entry is not written when scheduling fails, and the
        /// error is logged as Critical.
        /// </summary>
        private void SetServiceToStartAutomatically()
        {
            try
            {
                SbaServiceController.SetServiceToStartAtDelayedStart();
                SetConfiguredRegistryKey();
                SetNotifierIfNeeded();
                StartUiAutomaticallyAferLogin();
            }
            catch (Exception ex)
            {
                _logger.Critical(ex);
                _logger.Critical("Failed to set service to start automatically");
            }
        }


        private void StartUiAutomaticallyAferLogin()
        {
            try
            {
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    // if we use SBALaunchDelay without 20sec delay then there is high posssibility that IEC is not installed yet.
                    string launchDelay = Path.Combine(BaseExecutablePath, "Service\\SBALaunchDelay.exe");
                    string sbaUiPath = Path.Combine(BaseExecutablePath, "UI\\IntelSmallBusinessAdvantage.exe");
                    // The value runs the launch-delay helper with the UI path and its -minimized
                    // switch quoted together as one argument, followed by the literal argument 60.
                    // If the Run key cannot be opened, the resulting exception is caught and
                    // logged.
                    registryKey.SetValue("IntelSBA", "\"" + launchDelay + "\" \"" + sbaUiPath + " -minimized\"" + " 60");
                }
            }
            catch (Exception ex)
            {
                _logger.Critical(ex);
                _logger.Critical("Failed to set ui to start automatically");
            }
        }


        private void StopSbaFromStartingAutomaticallyAferLogin()
        {
            try
            {
                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    // RegistryKey.DeleteValue throws when the "IntelSBA" value does not exist.
                    // That case and a missing Run key both end in the catch below.
                    registryKey.DeleteValue("IntelSBA");
                }
            }
            catch (Exception ex)
            {
                _logger.Critical(ex);
                _logger.Critical("Failed to set ui to start automatically");
            }
        }

        private void SetConfiguredRegistryKey()
        {
            try
            {
                // If the write handle is null, the key path is created and the handle fetched
                // again. The value is written as 1 or 0 from the current ServiceConfigured state.
                RegistryKey registryKey = RegistryInterface.SbaRegistryKeyForWrite;
                if (registryKey == null)
                {
                    Registry.LocalMachine.CreateSubKey(RegistryInterface.SbaKeyPath);
                    registryKey = RegistryInterface.SbaRegistryKeyForWrite;
                }
                registryKey.SetValue("ServiceConfigured", ServiceConfigured ? 1 : 0);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Configures the machine to work with Service
        /// </summary>
        /// <param name="serviceFwCredentials">The service upm user and password</param>
        /// <remarks>If the credentials are missing or incomplete, new ones with a random password are generated.</remarks>
        private void ConfigureFw(ref Credentials serviceFwCredentials)
        {
            // Incomplete stored credentials (null, empty user or null password) are replaced with
            // "SBAAMTUser" and a new random 16-character password. The caller sees the replacement
            // through the ref parameter.
            if (serviceFwCredentials == null || serviceFwCredentials.User.IsNullOrEmpty() || serviceFwCredentials.Password == null)
            {
                serviceFwCredentials = new Credentials("SBAAMTUser", SecurityUtilsUnsafe.GenerateRandomStrongPassword(DefaultFwPasswordLength));
            }
            // A new random "admin" credential is made on every call and passed only to this Enroll
            // call. This method does not store it.
            var amtAuth = new Credentials("admin", SecurityUtilsUnsafe.GenerateRandomStrongPassword(DefaultFwPasswordLength));

            var status = SbaFwManager.Enroll(amtAuth, serviceFwCredentials);
            if (status != Status.Success)
            {
                _logger.SupportInfo(string.Format(CultureInfo.InvariantCulture, SupportInfo.FWProvisionFails, status));
                throw new FwException((uint)status);
            }
        }

        /// <summary>
        /// Unconfigures the machine from Service
        /// </summary>
        private void UnconfigureFw()
        {
            // Leaving a configured firmware before reconfiguring relies on this call. After
            // success it always waits 6 seconds, so callers such as
            // VerifySbaMachineAndFwConfigurationState and SetIntegrationMode reach ConfigureFw
            // only after that pause.
            var status = SbaFwManager.UnConfigure();

            if (status != Status.Success)
            {
                throw new FwException((uint)status);
            }

            Thread.Sleep(6000);
        }

        private void VerifySbaMachineAndFwConfigurationState(bool desiredFwState, bool forceFwConfiguration)
        {
            // Runs first, and exits the whole process when the machine is not an SBA machine or
            // cannot be queried.
            IsSbaMachineOrDie();

            // In ON_SET and SHUTDOWN_ON_UNINTEGRATION the firmware account is kept, so
            // provisioning and configuration checks are skipped.
            if (IntegrationMode == IntegrationMode.ON_SET || IntegrationMode == IntegrationMode.SHUTDOWN_ON_UNINTEGRATION)
            {
                return;
            }

            ProvisioningMode ccmMode;
            var status = SbaFwManager.GetProvisioningMode(out ccmMode);

            if (status != Status.Success)
            {
                throw new FwException((uint)status);
            }

            if (ccmMode == ProvisioningMode.CCM_UNPROVISIONED)
            {
                throw new ProvisioningModeException(MessagesId.AMTNotProvisionedOldAMT);
            }

            bool actualFwState;
            status = SbaFwManager.IsFwConfigured(out actualFwState);
            if (status != Status.Success)
            {
                throw new FwException((uint)status);
            }

            // Matching states pass. Firmware configured but unwanted is unconfigured only when
            // forced, otherwise EnrollForceNeeded is thrown. Firmware wanted configured but found
            // unconfigured throws with EnrollServiceErrorComputerAlreadyConfigured.
            if (actualFwState != desiredFwState)
            {
                if (desiredFwState == false)
                {
                    if (forceFwConfiguration)
                    {
                        UnconfigureFw();
                    }
                    else
                    {
                        throw new InvalidOperationException(LocalizedMessages.GetMessage(MessagesId.EnrollForceNeeded));
                    }
                }
                else
                {
                    throw new InvalidOperationException(LocalizedMessages.GetMessage(MessagesId.EnrollServiceErrorComputerAlreadyConfigured));
                }
            }
        }

        /// <summary>
        /// Determines whether the machine is SBA machine
        /// </summary>
        /// <returns>true if SBA machine, false if not</returns>
        public bool IsSbaMachine()
        {
            bool isSbaMachine;
            var status = SbaFwManager.IsSbaMachine(out isSbaMachine);
            if (status != Status.Success)
            {
                throw new FwException((uint)status);
            }
            return isSbaMachine;
        }

        /// <summary>
        /// Determines whether the machine is vPro machine
        /// </summary>
        /// <returns>true if vPro machine, false if not</returns>
        public bool IsVProMachine()
        {
            var isVProMachine = false;
            var status = SbaFwManager.IsVProMachine(out isVProMachine);
            if (status != Status.Success)
            {
                throw new FwException((uint)status);
            }
            return isVProMachine;
        }

        public bool IsManager()
        {
            return _enrollmentData.ServiceCredentials.MySbaUser.IsManager;
        }

        public string GetComputerName()
        {
            return _enrollmentData.ServiceCredentials.MySbaUser.Name;
        }

        public bool IsServicePasswordOK(SecureString servicePassword)
        {
            bool isEmptyInput;
            bool isCorrect;
            // Locking on the locker makes the timestamp reset, the check and the attempt counting
            // one step for concurrent callers. ResetSessionTimeStamp runs before the configured
            // check, so even a call that throws ServiceNotConfiguredException touches the session.
            lock (_pwdSessionLocker)
            {
                isEmptyInput = servicePassword == null || servicePassword.Length == 0;
                _pwdSessionLocker.ResetSessionTimeStamp(isEmptyInput);

                if (!ServiceConfigured)
                {
                    throw new ServiceNotConfiguredException();
                }

                // A correct password closes the locker session. A wrong one, including empty input
                // flagged by isEmptyInput, goes to HandleInvalidFieldValue.
                isCorrect = _enrollmentData.ServiceCredentials.IsServicePasswordOK(ref servicePassword);
                if (isCorrect)
                {
                    _pwdSessionLocker.CloseSession();
                }
                else
                {
                    _pwdSessionLocker.HandleInvalidFieldValue(isEmptyInput);
                }
            }

            return isCorrect;
        }

        /// <summary>
        /// Requires the current password, admin rights and a configured service. The
        /// changed-password alert is posted only when the new password differs, so re-submitting
        /// the same password to change isManager or computerName raises no alert.
        /// </summary>
        public void ChangeServicePassword(SecureString newServicePassword, SecureString currentServicePassword, bool isManager, string computerName)
        {
            ValidateAccess(currentServicePassword, true, true, true);

            _enrollmentData.ServiceCredentials.ChangePassword(currentServicePassword, newServicePassword, isManager, computerName);

            try
            {
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }

            if (!SecurityUtilsUnsafe.SecureStringEqual(newServicePassword, currentServicePassword))
            {
                _messages.AddMessageWithProductNameAsTitle(MessagesId.ServicePasswordChanged, MessagesId.NoLocalization, SeverityLevel.Happy, SeverityLevel.Happy);
            }
        }

        private void ChangeSecurityData(SecData secData)
        {
            // Takes already-checked import data. ImportData calls this only when the service is
            // configured, and the alert goes to the Settings destination.
            _enrollmentData.ServiceCredentials.ChangeSecurityData(secData);

            try
            {
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }

            _messages.AddMessageWithProductNameAsTitle(AlertDestination.Settings, MessagesId.ServicePasswordChanged, MessagesId.NoLocalization, SeverityLevel.Happy, SeverityLevel.Happy);
        }

        /// <summary>
        /// This is the recovery path: the current password is not required, only admin rights, a
        /// configured service and a correct remediation answer. That answer check is rate-limited
        /// by the remediation locker.
        /// </summary>
        public void ResetServicePassword(SecureString newServicePassword, SecureString remediationAnswer)
        {
            ValidateAccess(null, false, true, true);

            if (!IsRemediationAnswerOk(remediationAnswer))
            {
                throw new UnauthorizedAccessException();
            }

            // The RSA material is regenerated from the new password right after it is set, so data
            // derived from the old password is replaced before saving.
            _enrollmentData.ServiceCredentials.ServicePassword = newServicePassword;
            _enrollmentData.ServiceCredentials.GenerateRSA(newServicePassword);

            try
            {
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }

            _messages.AddMessageWithProductNameAsTitle(MessagesId.ServicePasswordChanged, MessagesId.NoLocalization, SeverityLevel.Happy, SeverityLevel.Happy);
        }

        public void ResetRemediationInfo(SecureString servicePassword, string remediationQuestion, SecureString remediationAnswer)
        {
            ValidateAccess(servicePassword, true, true, true);
            _enrollmentData.ServiceCredentials.RemediationAnswer = remediationAnswer;
            _enrollmentData.ServiceCredentials.RemediationQuestion = remediationQuestion;

            try
            {
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }

            _messages.AddMessageWithProductNameAsTitle(MessagesId.RemedInfoChanged, MessagesId.NoLocalization, SeverityLevel.Happy, SeverityLevel.Happy);
        }

        public bool IsRemediationAnswerOk(SecureString remediationAnswer)
        {
            bool isEmptyInput;
            bool isCorrect;
            // ValidateAccess runs inside the lock, so a non-admin caller gets
            // UnauthorizedAccessException with the lock released by the lock statement and without
            // the answer being checked or counted.
            lock (_remedAnswerSessionLocker)
            {
                isEmptyInput = remediationAnswer == null || remediationAnswer.Length == 0;
                _remedAnswerSessionLocker.ResetSessionTimeStamp(isEmptyInput);
                if (!ServiceConfigured)
                {
                    throw new ServiceNotConfiguredException();
                }

                ValidateAccess(null, false, true, true);
                isCorrect = _enrollmentData.ServiceCredentials.CheckRemediationAnswer(remediationAnswer);
                if (isCorrect)
                {
                    _remedAnswerSessionLocker.CloseSession();
                }
                else
                {
                    _remedAnswerSessionLocker.HandleInvalidFieldValue(isEmptyInput);
                }
            }

            return isCorrect;
        }

        public void UnconfigureService(SecureString servicePassword)
        {
            ValidateAccess(servicePassword, true, true, true);

            // Teardown order: components first, then firmware, then stored data, messages,
            // scheduled tasks, the Run entry and DZ handlers. Firmware is unconfigured only in OFF
            // or ON and left as it is in ON_SET and SHUTDOWN_ON_UNINTEGRATION.
            foreach (var unconfigure in _unconfigure)
            {
                unconfigure.Value.Unconfigure();
            }

            if (IntegrationMode == IntegrationMode.OFF ||
                IntegrationMode == IntegrationMode.ON)
            {
                UnconfigureFw();
            }

            _enrollmentData.Clear();
            _messages.Unconfigure();
            UnScheduleSelf();
            UnScheduleNotifier();
            StopSbaFromStartingAutomaticallyAferLogin();
            DiscoveryZoneHandler.RemoveDZHandlers();
            // Set after EnrollmentData.Clear, so the cleared data ends with ServiceConfigured
            // false before _serviceData.Clear runs.
            ServiceConfigured = false;
            _serviceData.Clear();
        }


        public int IgnoreMessage(SbaMessage message, bool ignore)
        {
            // The ignore state is saved first, whoever owns the message.
            _messages.SaveMessage(message, ignore);

            if (message.ApplicationId == CommonServiceManager.ApplicationId)
            {
                var eventId = (MessagesId)message.EventId;
                switch (eventId)
                {
                    // Un-ignoring NoPowerPackageFound re-runs the power package check with
                    // showMessage false. Ignoring it posts a NoLocalization message in its place.
                    case MessagesId.NoPowerPackageFound:
                        {
                            if (ignore == false)
                            {
                                GetPowerPackage(false);
                            }
                            else
                            {
                                _messages.AddMessageWithProductNameAsTitle(MessagesId.NoLocalization, MessagesId.NoLocalization, SeverityLevel.Information, SeverityLevel.Happy);
                            }
                        }
                        break;

                }
            }
            else
            {
                // Messages from other applications go to the first matching built-in application,
                // and otherwise to the ISV manager. The method always returns 0.
                var app = _applications.FirstOrDefault(application => application.Value.ApplicationId == message.ApplicationId);
                if (app != null)
                {
                    app.Value.IgnoreMessage(message.ApplicationId.ToString(), message.ApplicationName, (int)message.ApplicationSeverityLevel, message.EventId, (int)message.EventSeverityLevel,
                        message.EventTitle, message.Message, message.EventSubId, ignore);
                }
                else
                {
                    //Might belong to the ISV SDK quickly attempt to pass it to the ISV SDK manager.
                    _isvManager.IgnoreMessage(message);
                }
            }
            if (ignore == true)
            {
                _logger.SupportInfo(SupportInfo.IgnoreMessageSuccess);
            }
            return 0;
        }

        public int Repair(Guid appId, MessagesId eventid, string eventSubId)
        {
            // An unknown appId is ignored, and 0 is returned either way.
            var app = _applications.FirstOrDefault(application => application.Value.ApplicationId == appId);
            if (app != null)
            {
                app.Value.Repair(eventid, eventSubId);
            }
            return 0;
        }

        public void ValidateIsvAccess(string applicationId, SecureString password)
        {
            AccessViolationCause accessViolationCause;
            // passwordRequired is false here, so the service password is not checked and
            // TryValidateAccess can only fail on admin rights or configuration. The supplied
            // password is then checked against the ISV application's own password.
            if (!TryValidateAccess(password, false, true, true, out accessViolationCause))
            {
                switch (accessViolationCause)
                {
                    case AccessViolationCause.Admin:
                        throw new UnauthorizedAccessException(LocalizedMessages.GetMessage(MessagesId.ServiceAccessDeniedAdmin));

                    case AccessViolationCause.ServiceConfigured:
                        throw new ServiceNotConfiguredException();
                }
            }

            if (!IsIsvApplicationExist(applicationId))
            {
                throw new AppDoesntExistException();
            }

            if (!IsvPasswordOk(applicationId, password))
            {
                throw new UnauthorizedAccessException(LocalizedMessages.GetMessage(MessagesId.ServiceAccessDeniedPassword));
            }
        }

        public void ValidateServiceReady()
        {
            if (!_isServiceReady)
            {
                throw new ServiceNotReadyException();
            }
        }

        private bool IsvPasswordOk(string applicationId, SecureString secureString)
        {
            return _enrollmentData.ServiceCredentials.IsIsvPasswordOK(applicationId, ref secureString);
        }

        private bool IsIsvApplicationExist(string applicationId)
        {
            return _enrollmentData.ServiceCredentials.IsIsvAppExists(applicationId);
        }

        /// <summary>
        /// Sets the IntegrationMode written in the VTPro tool
        /// </summary>
        /// <param name="integrationMode">The decision to be written in -ON,OFF,SHUTDOWN_ON_UNINTEGRATION, ON_SET</param>
        public void SetIntegrationMode(IntegrationMode integrationMode)
        {
            _logger.Verbose("Setting IntegrationMode to " + integrationMode);
            // The whole transition runs under _syncIntegrationTimer. The new mode is stored only
            // after ValidateMode and, for ON_SET, account verification succeed, and the alert is
            // posted after the lock is released.
            lock (_syncIntegrationTimer)
            {
                ValidateMode(integrationMode);
                if (integrationMode == IntegrationMode.ON)
                {
                    SetIntegrationTimer(IntegrationInterval);
                }
                else
                {
                    RemoveIntegrationTimer();
                }
                // Entering SHUTDOWN_ON_UNINTEGRATION replaces the firmware account with an empty
                // user and null password, a combination ConfigureFw and ValidateMode treat as
                // incomplete.
                if (integrationMode == IntegrationMode.SHUTDOWN_ON_UNINTEGRATION)
                {
                    if (_enrollmentData.ServiceCredentials != null && _enrollmentData.ServiceCredentials.FwCredentials != null)
                    {
                        // Don't allow building UPM password yet
                        _enrollmentData.ServiceCredentials.FwCredentials = new Credentials(string.Empty, null);
                    }
                }
                if (ServiceConfigured)
                {
                    if (integrationMode == IntegrationMode.OFF)
                    {

                        // Take back control;
                        _logger.Verbose("Taking back control on ME");
                        // Returning to OFF on a configured service nulls the stored account.
                        // ConfigureFw therefore generates a new "SBAAMTUser" password after any
                        // configured firmware is unconfigured, and the log line below shows "New
                        // user".
                        if (_enrollmentData.ServiceCredentials != null && _enrollmentData.ServiceCredentials.FwCredentials != null)
                        {
                            // Allow building UPM password
                            _enrollmentData.ServiceCredentials.FwCredentials = null;
                        }
                        if (FwConfigured)
                        {
                            _logger.Verbose("Unconfiguring ME to take control");
                            // Unconfigure if necessary
                            UnconfigureFw();
                        }

                        // Configure
                        var credentials = _enrollmentData.ServiceCredentials.FwCredentials;
                        _logger.Verbose("Configuring ME with " + (credentials != null && credentials.User != null ? credentials.User : "New user"));
                        ConfigureFw(ref credentials);
                        _enrollmentData.ServiceCredentials.FwCredentials = credentials;
                        _logger.Verbose("ME configured with " + (credentials != null && credentials.User != null ? credentials.User : "New user"));

                    }
                }
                // ON_SET must verify the stored account against the power package the platform
                // expects. Performance is expected when the platform reports that feature,
                // otherwise Standard. A failed verification throws before the mode is stored.
                if (integrationMode == IntegrationMode.ON_SET)
                {
                    var perfPackageExists = PlatformFeatureManager.Instance.HasFeature(PlatformFeature.PowerPackagePerformance);
                    var expectedPowerPackage = perfPackageExists ? PowerPackage.Performance : PowerPackage.Standard;
                    var status = SbaFwManager.VerifyAccount(_enrollmentData.ServiceCredentials.FwCredentials, expectedPowerPackage);
                    if (status != Status.Success)
                    {
                        _logger.Error("Cannot set integration account: " + status);
                        throw new UnauthorizedAccessException();
                    }
                }
                IntegrationMode = integrationMode;

                // After ON_SET or OFF on a configured service, firmware time is synced and every
                // built-in application is asked to recover.
                if (ServiceConfigured &&
                    (integrationMode == IntegrationMode.ON_SET || integrationMode == IntegrationMode.OFF))
                {
                    _logger.Verbose("Synching time in SetIntegrationMode()");
                    SyncFwTime();
                    foreach (var app in _applications)
                    {
                        _logger.Verbose("Recovering app " + app.Value);
                        app.Value.Recover();
                    }
                }
                try
                {
                    _serviceData.Save();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, SupportInfo.SavingServiceDataFails);
                }
            }
            _messages.AddMessageWithProductNameAsTitle(IntegrationMessages[integrationMode], MessagesId.NoLocalization, SeverityLevel.Happy, SeverityLevel.Happy);
        }

        public void GetIntegrationMode(out IntegrationMode integrationMode)
        {
            integrationMode = IntegrationMode;
        }

        /// <summary>
        /// Gets the realm required by AMT for pre-OS authentication
        /// </summary>
        /// <param name="realms">The realms AMT requires for authentication in pre-OS</param>
        public void GetRequiredRealms(out List<Realm> realms)
        {
            if (!ProcessUtils.IsUserAdmin)
            {
                throw new UnauthorizedAccessException();
            }

            if (IntegrationMode != IntegrationMode.ON)
            {
                throw new InvalidOperationException();
            }

            var status = SbaFwManager.GetRequiredRealms(out realms);

            if (status != Status.Success)
            {
                throw new FwException((uint)status);
            }
        }

        /// <summary>
        /// Sets the account SBA should impose the FW to logon to--after IEC won't find the one it wrote to the XML file
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <param name="password">The user password</param>
        public void SetIntegrationAccount(string userName, SecureString password)
        {
            // The account is verified against the expected power package before it replaces the
            // stored firmware credentials. A later ON_SET verifies it again.
            if (IntegrationMode != IntegrationMode.ON)
            {
                _logger.Error("SetIntegrationAccount allowed only when integrating");
                throw new InvalidOperationException();
            }
            var credentials = new Credentials(userName, password);
            var perfPackageExists = PlatformFeatureManager.Instance.HasFeature(PlatformFeature.PowerPackagePerformance);
            var expectedPowerPackage = perfPackageExists ? PowerPackage.Performance : PowerPackage.Standard;
            var status = SbaFwManager.VerifyAccount(credentials, expectedPowerPackage);
            if (status != Status.Success)
            {
                _logger.Error("Cannot set integration account: " + status);
                throw new UnauthorizedAccessException();
            }
            _enrollmentData.ServiceCredentials.FwCredentials = credentials;
            try
            {
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }
        }

        /// <summary>
        /// Stored in VproInteropData, so the mode is persisted with service data and read back by
        /// the constructor after a restart.
        /// </summary>
        public IntegrationMode IntegrationMode { get { return _enrollmentData.VproInteropData.IntegrationMode; } private set { _enrollmentData.VproInteropData.IntegrationMode = value; } }

        /// <summary>
        /// Only OFF and ON_SET pass. ON and SHUTDOWN_ON_UNINTEGRATION each throw SBAException with
        /// their own message id.
        /// </summary>
        public void ValidateIntegrationMode()
        {
            if (IntegrationMode == IntegrationMode.ON)
            {
                _logger.Error("Cannot complete the operation because the fw is in integration state");
                throw new SBAException(MessagesId.ExpImpFailFWIntegration);
            }
            if (IntegrationMode == IntegrationMode.SHUTDOWN_ON_UNINTEGRATION)
            {
                _logger.Error("Cannot complete the operation because the fw is in an incompatible state");
                throw new SBAException(MessagesId.ExpImpFailFWIncompatible);
            }
        }

        private void ValidateMode(IntegrationMode newMode)
        {
            // ON_SET additionally needs a complete firmware account: non-null, a non-empty user
            // and a non-null password.
            if (newMode == IntegrationMode.ON_SET)
            {
                var fwCredentials = _enrollmentData.ServiceCredentials.FwCredentials;
                if (fwCredentials == null || fwCredentials.User.IsNullOrEmpty() || fwCredentials.Password == null)
                {
                    _logger.Error("Fw credentials account cannot be null or empty on integrated mode");
                    throw new ArgumentException("IntegrationMode");
                }
            }
            // Allowed transitions: OFF from any other mode; ON from any mode but ON, and only on a
            // machine that is both SBA and vPro; ON_SET and SHUTDOWN_ON_UNINTEGRATION only from
            // ON. For example, OFF to ON_SET throws ArgumentException.
            switch (newMode)
            {
                case IntegrationMode.OFF:
                    if (IntegrationMode == IntegrationMode.OFF)
                    {
                        _logger.Error("Already not integrated");
                        throw new ArgumentException("IntegrationMode");
                    }
                    break;
                case IntegrationMode.ON:
                    if (IntegrationMode == IntegrationMode.ON)
                    {
                        _logger.Error("Already in integration");
                        throw new ArgumentException("IntegrationMode");
                    }
                    if (!IsSbaMachine() || !IsVProMachine())
                    {
                        _logger.Error("FW is either not SBA or not vPro");
                        throw new PlatformNotSupportedException(LocalizedMessages.GetMessage(MessagesId.NotAVProMachine));
                    }
                    break;
                case IntegrationMode.ON_SET:
                case IntegrationMode.SHUTDOWN_ON_UNINTEGRATION:
                    if (IntegrationMode != IntegrationMode.ON)
                    {
                        _logger.Error("Integration not started");
                        throw new ArgumentException("IntegrationMode");
                    }
                    break;
                default:
                    _logger.Error("Unknown integration mode");
                    throw new ArgumentException("IntegrationMode");
            }
        }

        private void SetIntegrationTimer(TimeSpan interval)
        {
            _logger.Verbose("Setting Integration Timer to " + interval);
            // A negative interval means the persisted deadline has passed, so integration is
            // abandoned without arming a timer. The deadline is stored as ticks and is persisted
            // only when a caller later saves service data.
            if (interval.CompareTo(TimeSpan.Zero) < 0)
            {
                _logger.Error("Integration timer already expired - abandoning integration");
                if (IntegrationMode != IntegrationMode.OFF)
                {
                    SetIntegrationMode(IntegrationMode.OFF);
                }
                return;
            }
            lock (_syncIntegrationTimer)
            {
                _integrationTimer = new System.Timers.Timer(interval.TotalMilliseconds);
                _integrationTimer.Elapsed += OnIntegrationTimerElapsed;
                _integrationTimer.AutoReset = false;
                _integrationTimer.Start();
                _enrollmentData.VproInteropData.IntegrationTimeout = (DateTime.Now + interval).Ticks;
                _logger.Verbose("Integration Timer was set to " + _enrollmentData.VproInteropData.IntegrationTimeout);
            }
        }

        private void RemoveIntegrationTimer()
        {
            lock (_syncIntegrationTimer)
            {
                if (_integrationTimer != null)
                {
                    _integrationTimer.Stop();
                    _integrationTimer.Elapsed -= OnIntegrationTimerElapsed;
                    _integrationTimer.Dispose();
                    _integrationTimer = null;
                }
                // A zero timeout tells the constructor there is no integration deadline to resume
                // after a restart.
                _enrollmentData.VproInteropData.IntegrationTimeout = 0;
            }
        }

        /// <summary>
        /// Runs once on a thread-pool thread because AutoReset is false. It takes
        /// _syncIntegrationTimer through SetIntegrationMode.
        /// </summary>
        private void OnIntegrationTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _logger.Error("Integration timer expired - abandoning integration");
            if (IntegrationMode != IntegrationMode.OFF)
            {
                SetIntegrationMode(IntegrationMode.OFF);
            }
        }
        /// <summary>
        /// Gets the remediation question.
        /// </summary>
        /// <returns></returns>
        public string GetRemediationQuestion()
        {
            // Only requires a configured service. No password or admin rights are needed to read
            // the question.
            if (!ServiceConfigured)
            {
                throw new ServiceNotConfiguredException();
            }

            return _enrollmentData.ServiceCredentials.RemediationQuestion;
        }

        public SecureString GetFwUserPassword(SecureString servicePassword)
        {
            // Returns the stored firmware password only after a full password, admin and
            // configured check. It returns null when no firmware account is stored.
            ValidateAccess(servicePassword, true, true, true);
            if (_enrollmentData.ServiceCredentials.FwCredentials == null)
            {
                return null;
            }
            return _enrollmentData.ServiceCredentials.FwCredentials.Password;
        }

        public void ValidateAccess(SecureString servicePassword, bool passwordRequired, bool adminRequired, bool serviceConfiguredRequired)
        {
            AccessViolationCause accessViolationCause;
            // Maps each failure cause to its exception. TryValidateAccess sets a cause whenever it
            // returns false.
            if (!TryValidateAccess(servicePassword, passwordRequired, adminRequired, serviceConfiguredRequired, out accessViolationCause))
            {
                switch (accessViolationCause)
                {
                    case AccessViolationCause.Admin:
                        throw new UnauthorizedAccessException(LocalizedMessages.GetMessage(MessagesId.ServiceAccessDeniedAdmin));

                    case AccessViolationCause.Password:
                        throw new UnauthorizedAccessException(LocalizedMessages.GetMessage(MessagesId.ServiceAccessDeniedPassword));

                    case AccessViolationCause.ServiceConfigured:
                        throw new ServiceNotConfiguredException();
                }
            }
        }

        #endregion

        public void ZeroLastUpdateDate()
        {
            try
            {
                // Storing the MinValue string makes the next elapsed-time computation exceed 15
                // days, so the next StartCheckForUpdateTime or timer callback checks immediately.
                _logger.Info("Zeroing the last update date, Last Check for update was at: " + _updateData.LastCheckForUpdate);
                _updateData.UpdateAvailable = false;
                _updateData.LastCheckForUpdate = DateTime.MinValue.ToString(CultureInfo.InvariantCulture);
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }
        }
        public bool IsUpdateAvailable()
        {
            return _updateData != null && _updateData.UpdateAvailable;
        }

        public bool CheckForAvailableUpdate(out bool updateAvailable)
        {
            lock (SynchRootForCheckForUpdate)
            {
                // First call after license acceptance: it sets the flag, saves, schedules the
                // first real check 5 seconds out unless auto-update is disabled, and returns true
                // with updateAvailable false without querying.
                if (!_updateData.AutoUpdateEnableByAcceptingLicense)
                {
                    _updateData.AutoUpdateEnableByAcceptingLicense = true;
                    _serviceData.Save();
                    if (!GetDisableAutoUpdate())
                    {
                        _timer.Change(TimeSpan.FromSeconds(5), _checkForUpdateTimeout);
                    }
                    updateAvailable = false;
                    return true;
                }

                var success = false;
                updateAvailable = false;

                // first we will check if the data indicates so
                if (_updateData != null && _updateData.UpdateAvailable)
                {
                    updateAvailable = true;
                    success = true;
                }

                if (!success)
                {
                    var result = -1;
                    // Up to 3 attempts, each opening a fresh update session after cleaning up the
                    // previous one. Both InitUpdate and GetUpdateStatus must return 0 to stop
                    // retrying, and any status other than SbaUpdateStatusCurrent counts as an
                    // update.
                    for (var retry = 0; retry < CheckForUpdateRetries; retry++)
                    {
                        try
                        {
                            try
                            {
                                TangoCreekXmlFile.Instance.Save();
                                _logger.Info("Saving the Tango Creek Xml File with version: " + TangoCreekXmlFile.Instance.Version + " and subject: " + TangoCreekXmlFile.Instance.Subject);
                            }
                            catch (Exception ex)
                            {
                                _logger.Error(LocalizedMessages.GetUnlocalizedMessage(MessagesId.CheckForUpdateFails));
                                _logger.Error(ex, SupportInfo.CheckForSWUpdateFails);
                                // A failed XML save ends the whole check at once with the daily
                                // retry schedule, without trying the remaining attempts.
                                _timer.Change(_checkForUpdateTimeoutInCaseOfFailure, _checkForUpdateTimeoutInCaseOfFailure);
                                return false;
                            }

                            var updateUtils = new UpdateUtils();
                            if (_sessionId != IntPtr.Zero)
                            {
                                updateUtils.Cleanup(_sessionId);
                            }
                            result = updateUtils.InitUpdate(out _sessionId);
                            if (result == 0)
                            {
                                UpdateUtils.SbaUpdateStatus sbaUpdateStatus;
                                result = updateUtils.GetUpdateStatus(_sessionId, out sbaUpdateStatus);
                                if (result == 0)
                                {
                                    updateAvailable = (sbaUpdateStatus != UpdateUtils.SbaUpdateStatus.SbaUpdateStatusCurrent);
                                    break;
                                }
                            }
                            _logger.Error(string.Format(LocalizedMessages.GetUnlocalizedMessage(MessagesId.CheckForUpdateFailed1), result));
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex, LocalizedMessages.GetUnlocalizedMessage(MessagesId.CheckForUpdateFails));
                        }
                    }
                    success = (result == 0);
                }
                // Success re-arms the timer for 15 days and stores the check time in invariant
                // format. Failure switches the timer to daily retries.
                if (success)
                {
                    _timer.Change(_checkForUpdateTimeout, _checkForUpdateTimeout);
                    if (_updateData != null)
                    {
                        _updateData.LastCheckForUpdate = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        if (updateAvailable)
                        {
                            _updateData.UpdateAvailable = true;
                            _messages.AddMessageWithProductNameAsTitle(MessagesId.SW_UPDATE_AVAILABLE, MessagesId.NoLocalization, SeverityLevel.Information, SeverityLevel.Information);
                        }
                        else
                        {
                            _updateData.UpdateAvailable = false;
                        }
                    }
                    _serviceData.Save();
                }
                else
                {
                    _timer.Change(_checkForUpdateTimeoutInCaseOfFailure, _checkForUpdateTimeoutInCaseOfFailure);
                }

                return success;
            }
        }

        public string GetLastCheckForUpdate()
        {
            try
            {
                return _updateData.LastCheckForUpdate;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return DateTime.MinValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        public void StartCheckForUpdateTime()
        {
            try
            {
                // The first callback fires when 15 days have passed since the last check. For
                // example, a check 12 days ago gives a first callback in 3 days, then every 15
                // days. With no recorded check, elapsed time is huge and it fires immediately.
                var timeSpanFromLastStatusCheck = DateTime.Now - GetLastCheckForUpdateDate();
                if (timeSpanFromLastStatusCheck >= _checkForUpdateTimeout)
                {
                    _timer.Change(TimeSpan.Zero, _checkForUpdateTimeout);
                }
                else
                {
                    _timer.Change(_checkForUpdateTimeout - timeSpanFromLastStatusCheck, _checkForUpdateTimeout);
                }
                try
                {
                    _logger.Info("Start Check For Update Values: timeSpanFromLastStatusCheck is " + timeSpanFromLastStatusCheck + " Last Check for Update done at: " + GetLastCheckForUpdateDate());
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _timer.Change(TimeSpan.Zero, _checkForUpdateTimeout);
            }
        }
        private void CheckForUpdate(object sender)
        {
            lock (SynchRoot)
            {
                try
                {
                    // The timer can fire before 15 days have passed, for example after a manual
                    // check moved the timestamp. In that case it is re-armed for the remainder
                    // instead of checking, and CheckForAvailableUpdate sets the next schedule when
                    // a check runs.
                    var timeSpanFromLastStatusCheck = DateTime.Now - GetLastCheckForUpdateDate();
                    _logger.Info("Checking time since last update: " + timeSpanFromLastStatusCheck + " Last Check for Update done at: " + GetLastCheckForUpdateDate());
                    if (timeSpanFromLastStatusCheck < _checkForUpdateTimeout)
                    {
                        _timer.Change(_checkForUpdateTimeout - timeSpanFromLastStatusCheck, _checkForUpdateTimeout);
                    }
                    else
                    {
                        bool updateAvailable;
                        CheckForAvailableUpdate(out updateAvailable);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
        }

        private DateTime GetLastCheckForUpdateDate()
        {
            var lastCheckForUpdate = DateTime.MinValue;
            try
            {
                // The stored string is parsed with the invariant culture, matching how it is
                // written. An empty or unparseable value yields DateTime.MinValue.
                if (!string.IsNullOrEmpty(_updateData.LastCheckForUpdate))
                {
                    lastCheckForUpdate = DateTime.Parse(_updateData.LastCheckForUpdate, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return lastCheckForUpdate;
        }

        private static bool IsListedIsvApplication(IsvUIApplication app)
        {
            // Uses the same test as the inline filters in ApplicationState and
            // GetApplicationsStatus: an application is listed only when it has a Guid and is not
            // Empty.
            return app.Guid != null && !app.Empty;
        }

        public void SwitchServiceCulture(string languageTag)
        {
            _logger.Verbose("Switching service culture to " + languageTag);
            // CultureInfo throws for an unknown tag before the tag is stored. Application data is
            // then reloaded so localized text follows the new culture.
            LocalizedMessages.Culture = new CultureInfo(languageTag);
            _enrollmentData.LastKnownCulture = languageTag;
            ResetData();
        }

        private void ResetData()
        {
            GlobalApplicationInfo.ResetData();
            _applicationConfigurationManager.LoadApplicationData(!PassedOOBE(), ServiceConfigured);
        }

        public bool TryValidateAccess(SecureString servicePassword, bool passwordRequired, bool adminRequired, bool serviceConfiguredRequired, out AccessViolationCause accessViolationCause)
        {
            accessViolationCause = AccessViolationCause.None;
            // Order matters. The configured check runs first because IsServicePasswordOK throws
            // when unconfigured, and the password check runs before the admin check, so a
            // non-admin's wrong password still counts toward the password lock. With
            // passwordRequired false the locker is never touched.
            if (serviceConfiguredRequired && !ServiceConfigured)
            {
                accessViolationCause = AccessViolationCause.ServiceConfigured;
                return false;
            }

            if (passwordRequired && !IsServicePasswordOK(servicePassword))
            {
                accessViolationCause = AccessViolationCause.Password;
                return false;
            }

            if (adminRequired && !WindowsUtils.IsUserAdmin())
            {
                accessViolationCause = AccessViolationCause.Admin;
                return false;
            }

            return true;
        }

        public ServiceCredentials Credentials
        {
            get { return _enrollmentData.ServiceCredentials; }
        }

        public IEnumerable<KeyValuePair<Guid, SeverityLevel>> ApplicationState()
        {
            // ISV carousel entries come first, then built-in applications. An ISV Guid string that
            // is not a valid Guid makes the Guid constructor throw.
            var state = _isvManager.EnumerateIsvCarouselApplications().Where(app => app.Guid != null && !app.Empty).Select(app => new KeyValuePair<Guid, SeverityLevel>(new Guid(app.Guid), (SeverityLevel)app.SeverityLevel)).ToList();
            state.AddRange(_applications.Select(app => new KeyValuePair<Guid, SeverityLevel>(app.Value.ApplicationId, app.Value.SeverityLevel)));
            return state;
        }

        public string GetApplicationsStatus()
        {
            var applicationsStatus = new IsvSdkApplicationsStatus();
            foreach (var isvUIApplication in _isvManager.EnumerateIsvCarouselApplications().Where(app => app.Guid != null && !app.Empty))
            {
                applicationsStatus.ApplicationsStatus.Add(isvUIApplication.Guid, new IsvApplicationNameStatusPair(isvUIApplication.ApplicationName, (MessageSeverityLevel)isvUIApplication.SeverityLevel));
            }
            foreach (var app in _applications)
            {
                applicationsStatus.ApplicationsStatus.Add(app.Value.ApplicationId.ToString(), new IsvApplicationNameStatusPair(app.Value.Name, (MessageSeverityLevel)app.Value.SeverityLevel));
            }
            var applicationsStatusXml = StringSerializer.SerializeObject<IsvSdkApplicationsStatus>(applicationsStatus);
            // The serialized status is wrapped with the product version of the executing assembly.
            return StringSerializer.GetXmlDocumentWithVersionString(applicationsStatusXml, FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion);
        }

        void Dispose(bool disposing)
        {
            if(_disposed)
            {
                return;
            }

            // Only the managed path disposes the three timers. The finalizer path only marks the
            // instance disposed, and no path stops the worker threads.
            if (disposing)
            {
                if (_isConfiguredTimer != null)
                {
                    _isConfiguredTimer.Dispose();
                    _isConfiguredTimer = null;
                }

                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                if (_integrationTimer != null)
                {
                    _integrationTimer.Dispose();
                    _integrationTimer = null;
                }
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ServiceManager()
        {
            Dispose(false);
        }

        public void OnTimeChange(object sender, EventArgs e)
        {
            // Ignored until the service is configured. Otherwise firmware time is synced with the
            // stored firmware account.
            if (!ServiceConfigured)
            {
                return;
            }
            _logger.Verbose("Synching time in OnTimeChange()");
            SyncFwTime();
        }

        private bool GetHeciVersion(ref uint major, ref uint minor, ref uint hotfix, ref uint build)
        {
            var status = SbaFwManager.GetHeciVersion(ref major, ref minor, ref hotfix, ref build);
            if (status != Status.Success)
            {
                _logger.Log(LoggingLevel.SupportInfo, string.Format(SupportInfo.CheckRequiredDriverUpdateFailed, status));
                return false;
            }
            _logger.Log(LoggingLevel.Verbose, "Got Heci version successfully");
            return true;
        }

        private void SyncFwTime()
        {
            var credentials = Credentials.FwCredentials;
            // The account is captured once, so all retries use the same credentials. A final
            // failure is only logged as support info.
            var status = FwOperationRetryer.RetryIfFail("SynchNetworkTime", () => SbaFwManager.SynchNetworkTime(credentials), _fwRetryTimeout, FwNumOfRetries, _logger);
            if (status != Status.Success)
            {
                _logger.Log(LoggingLevel.SupportInfo, string.Format(SupportInfo.SynchFwTimerFails, status));
                return;
            }
            _logger.Log(LoggingLevel.Verbose, "Synch FW time successfully");
        }
        public override void Start()
        {
            // Until SetServiceReady(true), ValidateServiceReady rejects callers.
            _isServiceReady = false; // don't let ISVs and Applications use the service until this flag switches to true on the service.
            // The OS-upgrade check runs in parallel with the rest of Start and may end the process
            // with Environment.Exit.
            var upgradeThread = new Thread(HandleUpgradeThread) { Name = "HandleUpgardeThread" };
            upgradeThread.Start();
            // The task scheduler service is started only when starting the event log service
            // reports success.
            if (WindowsServiceAPIs.StartService(WindowsServiceAPIs.EventLogServiceName, 1))
            {
                WindowsServiceAPIs.StartService(WindowsServiceAPIs.TaskSchedulerServiceName, 1);
            }
            Microsoft.Win32.SessionEndedEventHandler systemSessionEnded = new Microsoft.Win32.SessionEndedEventHandler((sender, e) =>
            {
                _pwdSessionLocker.SystemEventsSystemSessionEnded(sender, e);
                _remedAnswerSessionLocker.SystemEventsSystemSessionEnded(sender, e);
            });
            // Application.Run gives this thread a Windows Forms message loop. HiddenForm receives
            // CallAllOnTimeChange and the session-ended handler that forwards to both lockers, and
            // Stop ends the loop through Application.Exit.
            _timeWatcherThread = new Thread(() => System.Windows.Forms.Application.Run(new HiddenForm(CallAllOnTimeChange, systemSessionEnded)));
            _timeWatcherThreadLock = new object();
            _timeWatcherThread.Start();

            bool disableAutoUpdate = GetDisableAutoUpdate();
            // The update timer is created unarmed and armed only when auto-update is not disabled
            // and the license has been accepted. Otherwise CheckForAvailableUpdate arms it later.
            _timer = new System.Threading.Timer(CheckForUpdate);
            if (!disableAutoUpdate && _updateData.AutoUpdateEnableByAcceptingLicense)
            {
                StartCheckForUpdateTime();
            }

            // Startup order: repair firmware state, migrate settings, check the power package,
            // sync time, load configuration, set notifier tasks and the registry flag, then start
            // the unconfigured-shutdown timer. Failed events are resent and CCF registration
            // repaired last.
            CheckMeStatus();
            PerformSettingUpgrade();
            // The power-package alert is shown unless integration is ON, in which case a
            // NoLocalization message is posted instead.
            GetPowerPackage(IntegrationMode != IntegrationMode.ON);

            if (ServiceConfigured)
            {
                _logger.Verbose("Synching time in Start()");
                SyncFwTime();
            }

            DiscoveryZoneHandler.PrepareSbaToWorkWithDiscoveryZone();
            LoadConfiguration();
            SetNotifierIfNeeded();
            SetConfiguredRegistryKey();

            SetConfigurationTimer();
            SetSwKitUpdateIfNeeded();

            var thread = new Thread(SentFailedEvents);
            thread.Start();

            if (ServiceConfigured && !SbaCcfCfg.IsSbaRegistryToCcf())
            {
                ConfigureCcf();
            }
        }

        private void SetSwKitUpdateIfNeeded()
        {
            if (GlobalApplicationInfo.DontRemindOnDriverUpdate)
            {
                return;
            }

            try
            {
                RegistryKey registryKey = RegistryInterface.SbaRegistryKeyForWrite;
                if (registryKey == null)
                {
                    SbaLogger.Instance.Warning("Can't open SBA registry Software\\Intel\\Intel(R) Small Business Advantage");
                    return;
                }
                
                object shouldUpdateSwKitValue = registryKey.GetValue("ShouldUpdateSWkit");

                // The registry value behaves as a small state machine. Missing or 0 becomes 1 when
                // an update is needed, 1 is deleted once the driver no longer needs updating, and
                // any other value is left as it is.
                if (shouldUpdateSwKitValue == null || shouldUpdateSwKitValue.Equals(0))
                {
                    if (IsSwKitUpdateNeeded()) //HECI 9.0 or less, driver update required
                    {
                        registryKey.SetValue("ShouldUpdateSWkit", 1, RegistryValueKind.DWord);
                    }
                }
                else if (shouldUpdateSwKitValue.Equals(1))
                {
                    if (!IsSwKitUpdateNeeded())
                    {
                        SbaLogger.Instance.Verbose("Deleting \"ShouldUpdateSWkit\" registry value, because driver is ok.");
                        registryKey.DeleteValue("ShouldUpdateSWkit");
                    }
                }

                registryKey.Close();
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e);
            }
        }

        private bool IsSwKitUpdateNeeded()
        {
            // Runs only when the WindowsVersion value is at least 3 and reminders are not turned
            // off. Otherwise no update is reported.
            if ((int)WindowsVersion.Version >= 3 && !GlobalApplicationInfo.DontRemindOnDriverUpdate)
            {
                SbaLogger.Instance.Verbose("ServiceManager:IsSwKitUpdateNeeded - HECI check will be performed");
                var major = 0u;
                var minor = 0u;
                var hotfix = 0u;
                var build = 0u;
                if (GetHeciVersion(ref major, ref minor, ref hotfix, ref build))
                {
                    string heciString = StringUtils.HeciVersionFromUintsToString(major, minor, hotfix, build);
                    SbaLogger.Instance.Verbose("ServiceManager:IsSwKitUpdateNeeded - Got HECI version. It is: " + heciString);

                    bool shouldShowAlert = false;
                    // Versions below 9 need an update, and so does 9.0 with hotfix below 20. For
                    // example, 9.0.19 needs one but 9.0.20, 9.5.0 and 10.x do not. Only the 9.0
                    // case, where major is above 8, also stores the version string in
                    // "HeciVersion".
                    if (major < 9) //HECI lower then 9.0
                    {
                        shouldShowAlert = true;
                    }
                    if (major == 9 &&
                        minor == 0 &&
                        hotfix < 20) //HECI 9.0
                    {
                        shouldShowAlert = true;
                    }

                    if (shouldShowAlert)
                    {
                        if (major > 8)
                        {
                            RegistryKey key = RegistryInterface.SbaRegistryKeyForWrite;
                            if (key != null)
                            {
                                key.SetValue("HeciVersion", heciString, RegistryValueKind.String);
                                key.Close();
                            }
                        }
                        return true;
                    }
                }
                else
                {
                    // A failed version query is treated as needing an update.
                    return true;
                }
            }
            return false;
        }
        public void SetServiceReady(bool status)
        {
            _isServiceReady = status;
        }

        private void SentFailedEvents()
        {
            //If failed to save deviceID BIOS might fail any time afterwards
            SaveDeviceIdIfNeed();
            //Might have failed to send the configuration notification - retry it
            SendConfigurationEvent();
        }

        private void HandleUpgradeThread()
        {
            try
            {
                Intel.SBA.Utils.Version lastknownOSVersion = _enrollmentData.OperatingSystemVersionData;
                // An unknown stored version never counts as an upgrade, so a first run only
                // records the current version. A newer OS reinstalls utilities, records the
                // version, then exits the process so the service restarts.
                bool lastOsVersionKnown = lastknownOSVersion != Intel.SBA.Utils.Version.Unknown;
                bool osVersionUpgraded = lastOsVersionKnown &&
                                    lastknownOSVersion < WindowsVersion.Version;

                if (osVersionUpgraded)
                {
                    _logger.SupportInfo("Upgrade to newer OS version");
                    SBA_InstallerHelper.InstallUtils();
                }
                else
                {
                    _logger.SupportInfo("There was no upgrade, don't do installUtils again. previous version was: " +
                                        lastknownOSVersion + ". New version is: " + WindowsVersion.Version);
                }

                UpdateWindowsVersion();

                if (osVersionUpgraded)
                {
                    Environment.Exit(-1); // stop sba propely then reset to re-install OS dependent components
                }
            }
            catch (Exception ex)
            {
                //_logger may not be initialized
                if (_logger != null)
                {
                    _logger.SupportInfo(ex, "failed to upgrade wmi");
                }
            }
        }
        private void UpdateWindowsVersion()
        {
            _enrollmentData.OperatingSystemVersionData = WindowsVersion.Version;
            try
            {
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, SupportInfo.SavingServiceDataFails);
            }
        }

        public static void StartCheckUpgrade()
        {
            try
            {
                RegistryKey key = RegistryInterface.SbaRegistryKeyForWrite;
                if (key == null)
                {
                    SbaLogger.Instance.Warning("Can't open SBA registry Software\\Intel\\Intel(R) Small Business Advantage");
                    return;
                }

                // The value is read once and deleted, so only the first run after an upgrade sees
                // it. A malformed version string throws and leaves UpgradedFromVersion null.
                object upgradedFromRegValue = key.GetValue("UpgradedFromVersion");
               
                if (upgradedFromRegValue == null)
                {
                    UpgradedFromVersion = null;
                    return;
                }
                UpgradedFromVersion = new System.Version((string)upgradedFromRegValue);
                SbaLogger.Instance.Info("start first time service is running after upgrade");
                key.DeleteValue("UpgradedFromVersion");
               
            }
            catch (Exception e)
            {
                SbaLogger.Instance.Error(e);
                UpgradedFromVersion = null;
            }
        }

        public static void EndCheckUpgrade()
        {
            if (UpgradedFromVersion != null)
            {
                SbaLogger.Instance.Info("End first time service is running after upgrade");
                UpgradedFromVersion = null;
            }
        }

        private void PerformSettingUpgrade()
        {
            // Runs only during the first start after an upgrade, while UpgradedFromVersion is
            // still set.
            if (UpgradedFromVersion != null)
            {
                UpgradeClockAlaramNames(UpgradedFromVersion);
            }
        }

        private void UpgradeClockAlaramNames(System.Version prevVersion)
        {
            var fwCredentials = _enrollmentData.ServiceCredentials.FwCredentials;
            SbaFwManager.UpgradeSbaAlarmClockNames(fwCredentials, prevVersion);
        }

        private void SaveDeviceIdIfNeed()
        {
            try
            {
                using (var key = RegistryInterface.SbaRegistryKey)
                {
                    // A missing value makes GetValue return null and ToString throw, which the
                    // empty catch absorbs, so the code falls through and writes a new id. An
                    // existing non-blank id is kept.
                    var deviceId = key.GetValue("SBAdeviceId").ToString();
                    if (!deviceId.IsTrimmedStringNullOrEmpty())
                    {
                        return;
                    }
                }
            }
            catch
            {
                //do nothing RegistryKey.GetValue() may thow exception, String.trim() may throw NullReferenceException
            }

            // CreateSubKey opens the key when it exists or creates it. The Guid is stored through
            // SetValue as its string form.
            var rkNew = Registry.LocalMachine.CreateSubKey(RegistryInterface.SbaKeyPath);
            if (rkNew != null)
            {
                rkNew.SetValue("SBAdeviceId", Guid.NewGuid());
                rkNew.Close();
                return;
            }
            _logger.Error("Couldn't save DeviceId to registry");
        }

        private void LoadConfiguration()
        {
            try
            {
                // Each loader gets whether the machine has not yet passed OOBE and whether the
                // service is configured. The final Save also persists in-memory changes made
                // earlier in Start, such as firmware credentials from CheckMeStatus.
                _applicationConfigurationManager.LoadApplicationData(!PassedOOBE(), ServiceConfigured);
                _uiSettingsConfigurationManager.LoadUiSettingsData(!PassedOOBE(), ServiceConfigured);
                _resellerUiSettingsConfigurationManager.LoadResellerUiSettingsData(!PassedOOBE(), ServiceConfigured);
                _serviceData.Save();
            }
            catch (Exception ex)
            {
                _logger.Error("Ann error occur while trying to load the configuration data");
                _logger.Error(ex);
            }
        }

        private void SetConfigurationTimer()
        {
            // Armed only for an unconfigured service, as a one-shot 5-minute countdown to
            // shutdown.
            if (!ServiceConfigured)
            {
                lock (_syncIsConfiguredTimer)
                {
                    _isConfiguredTimer = new System.Timers.Timer(RunUnconfiguredInterval);
                    _isConfiguredTimer.Elapsed += ConfigurationIntervalElapsed;
                    _isConfiguredTimer.AutoReset = false;
                    _isConfiguredTimer.Start();
                }
            }
        }

        public void UpdateTimer()
        {
            lock (_syncIsConfiguredTimer)
            {
                if (_isConfiguredTimer != null)
                {
                    _logger.Verbose("resetting the timer");
                    // Stop then Start restarts the full interval. For example, a call at minute 4
                    // moves the shutdown to minute 9. After StopIsConfiguredTimer the field is
                    // null and this does nothing.
                    _isConfiguredTimer.Stop();
                    _isConfiguredTimer.Start();
                }
            }
        }

        private void StopIsConfiguredTimer()
        {
            lock (_syncIsConfiguredTimer)
            {
                if (_isConfiguredTimer != null)
                {
                    _isConfiguredTimer.Stop();
                    _isConfiguredTimer.Elapsed -= ConfigurationIntervalElapsed;
                    _isConfiguredTimer.Dispose();
                    _isConfiguredTimer = null;
                }
            }
        }

        private void ConfigurationIntervalElapsed(object sender, ElapsedEventArgs e) // happens when service time is out - if we're unconfigured by then, exit
        {
            // The timer is stopped and released before the check. If the service is still
            // unconfigured the process exits, and enrollment in the meantime prevents the exit.
            StopIsConfiguredTimer();
            if (!ServiceConfigured)
            {
                _logger.SupportInfo("The service is not configured - shutting down");
                Environment.Exit(-1);
            }
        }

        private void SetNotifierIfNeeded()
        {
            // Three states: a configured service removes both tasks; an unconfigured service past
            // OOBE swaps the self-start task for the daily notifier; before OOBE only the
            // self-start task is scheduled.
            if (ServiceConfigured)
            {
                UnScheduleNotifier();
                UnScheduleSelf();
            }
            else if (PassedOOBE())
            {
                UnScheduleSelf();
                ScheduleNotifier();
            }
            else
            {
                ScheduleSelf();
            }
        }

        private bool PassedOOBE()
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\State"))
            {
                // A missing ImageState value gives null, which never equals the completion string,
                // so the machine counts as not past OOBE.
                return "IMAGE_STATE_COMPLETE".Equals((string)rk.GetValue("ImageState"), StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private void ScheduleNotifier()
        {
            TaskSchedulerUtils.ScheduleTask(NotifierTask);
        }

        public void UnScheduleNotifier()
        {
            TaskSchedulerUtils.UnscheduleTask(NotifierTask);
        }

        private void ScheduleSelf()
        {
            TaskSchedulerUtils.ScheduleTask(ServiceTask);
        }

        public void UnScheduleSelf()
        {
            TaskSchedulerUtils.UnscheduleTask(ServiceTask);
        }

        private static TaskDataBase NotifierTask
        {
            get
            {
                // A new task definition is built on each read. Its frequency and first-run delay
                // come from GlobalApplicationInfo, and parallel instances are allowed.
                var task = new TaskDataBase()
                {
                    ActionPath = "\"" + (Path.Combine(BaseExecutablePath, "UI\\SBA_Notifier.exe")) + "\"",
                    Arguments = null,
                    LogonType = TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_GROUP,
                    ProductName = GlobalApplicationInfo.ProductName,
                    TaskFrequencyInDays = GlobalApplicationInfo.IntervalBetweenNotificationsInDays,
                    TaskName = "Notifier",
                    TaskRunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_LUA,
                    UserId = "S-1-5-32-545",  // BUILTIN\USERS
                    FirstRunDelayDays = GlobalApplicationInfo.DelayBeforeFirstNotificationInDays,
                    TaskInstancesPolicy = TaskScheduler._TASK_INSTANCES_POLICY.TASK_INSTANCES_PARALLEL
                };

                return task;
            }
        }

        private static TaskDataBase ServiceTask
        {
            get
            {
                // Runs "net start" for the service daily as SYSTEM at the highest run level, so an
                // unconfigured service that exited is started again.
                var task = new TaskDataBase()
                {
                    ActionPath = "net",
                    Arguments = string.Format("start {0}", SbaServiceController.ServiceName),
                    LogonType = TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_SERVICE_ACCOUNT,
                    ProductName = GlobalApplicationInfo.ProductName,
                    TaskFrequencyInDays = 1,
                    TaskName = "Start SBA",
                    TaskRunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST,
                    UserId = "SYSTEM"
                };

                return task;
            }
        }


        private void IsSbaMachineOrDie()
        {
            try
            {
                // Any non-SBA result or query failure reaches the block below. Clearing old
                // NonSbaMachine alerts is best-effort.
                if (IsSbaMachine())
                {
                    try { _messages.ClearAllMessagesOfType(CommonServiceManager.ApplicationId, MessagesId.NonSbaMachine); }
                    catch { }
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            // The finally block makes the process exit after the 5-second pause even when posting
            // the critical alert throws.
            try
            {
                _messages.AddMessageWithProductNameAsTitle(MessagesId.NonSbaMachine, MessagesId.NoLocalization, SeverityLevel.Critical, SeverityLevel.Critical);
            }
            finally
            {
                // We need to shut down the service
                Thread.Sleep(5000);
                Environment.Exit(-1);
            }
        }

        private void CheckMeStatus()
        {
            // A configured service in OFF mode whose firmware is unconfigured or unresponsive is
            // repaired. The firmware is forced unconfigured, then reconfigured with the stored
            // account or a new one if it is incomplete, and the machine check thread is skipped.
            if (ServiceConfigured && IntegrationMode == IntegrationMode.OFF)
            {
                if (!FwConfigured || !IsFwReady())
                {
                    _logger.Warning("FW is unconfigured, but service was configured - reconfiguring");
                    Credentials credentials = _enrollmentData.ServiceCredentials.FwCredentials;
                    VerifySbaMachineAndFwConfigurationState(false, true);
                    _logger.Verbose("FW is now unconfigured");
                    ConfigureFw(ref credentials);
                    _enrollmentData.ServiceCredentials.FwCredentials = credentials;
                    _logger.SupportInfo(SupportInfo.ConfigureFwAndSerivceConfigured);
                    _messages.AddMessageWithProductNameAsTitle(
                    enrollmentSuccessMessage,
                    MessagesId.NoLocalization,
                    SeverityLevel.Happy,
                    SeverityLevel.Happy);
                    return;
                }
            }
            // On the normal path stale enrollment alerts are cleared, and the machine check runs
            // on its own thread so Start is not blocked by it.
            _messages.ClearAllMessagesOfType(CommonServiceManager.ApplicationId, MessagesId.EnrollmentSuccessful);
            _messages.ClearAllMessagesOfType(CommonServiceManager.ApplicationId, MessagesId.EnrollmentForIntegrationSuccessful);
            _checkSbtMachineThread = new Thread(IsSbaMachineOrDie);
            _checkSbtMachineThread.Start();
        }

        private bool IsFwReady()
        {
            // Readiness needs stored credentials marked Ready and a successful firmware query with
            // them.
            if (_enrollmentData.ServiceCredentials.FwCredentials == null ||
                !_enrollmentData.ServiceCredentials.FwCredentials.Ready)
            {
                return false;
            }
            var credentials = _enrollmentData.ServiceCredentials.FwCredentials;
            var status = SbaFwManager.IsWsmanConfigured(credentials);
            return status == Status.Success;
        }

        private bool GetDisableAutoUpdate()
        {
            bool isDisabled = false;
            try
            {
                // A settings load failure counts as auto-update enabled.
                isDisabled = AutoUpdateData.Load().DisableAutoUpdate;
            }
            catch (Exception ex)
            {
                isDisabled = false;
                _logger.Error(ex);
            }
            return isDisabled;
        }

        private void GetPowerPackage(bool showMessage = true)
        {
            if (_enrollmentData.ServiceCredentials.FwCredentials == null ||
                !_enrollmentData.ServiceCredentials.FwCredentials.Ready)
            {
                return;
            }
            var credentials = _enrollmentData.ServiceCredentials.FwCredentials;
            try
            {
                PowerPackage powerPackage;
                var status = SbaFwManager.GetPowerPackage(credentials, out powerPackage);
                var perfPackageShouldExists = PlatformFeatureManager.Instance.HasFeature(PlatformFeature.PowerPackagePerformance);
                // A failed query or a package other than the expected one (Performance when the
                // platform has that feature, otherwise Standard) raises an Ignore-level alert. A
                // matching package clears NoPowerPackageFound.
                if (status != Status.Success || (perfPackageShouldExists ?
                    powerPackage != PowerPackage.Performance : powerPackage != PowerPackage.Standard))
                {
                    _messages.AddMessageWithProductNameAsTitle(showMessage ? MessagesId.NoPowerPackageFound : MessagesId.NoLocalization, MessagesId.NoLocalization,
                        SeverityLevel.Ignore, SeverityLevel.Ignore);
                    return;
                }
                _messages.ClearAllMessagesOfType(CommonServiceManager.ApplicationId, MessagesId.NoPowerPackageFound);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void CallAllOnTimeChange(object sender, System.EventArgs e)
        {
            lock (_timeWatcherThreadLock)
            {
                var currentTime = DateTime.Now;
                var diff = currentTime.Subtract(_lastOnTimeChanged).TotalMilliseconds;
                // Debounce: an event within 4000 ms of the last processed one is dropped and
                // resets the timestamp to MinValue, so the next event always runs. For example,
                // events at 0 s, 1 s and 2 s run, are dropped, then run.
                if (diff < TimeBetweenFirings)
                {
                    // getting too many system events
                    _lastOnTimeChanged = DateTime.MinValue;
                    SbaLogger.Instance.SupportInfo(string.Format("CallAllOnTimeChange, diff = {0} - {1}", diff,
                                                           "IGNORED"));
                    return;
                }

                SbaLogger.Instance.SupportInfo(string.Format("CallAllOnTimeChange, diff = {0} - {1}", diff, "doing"));

                _lastOnTimeChanged = currentTime;

                // Components run one after another on the time-watcher thread while the lock is
                // held. An exception from one stops the rest.
                foreach (Lazy<IOnTimeChange> component in _onTimeChangeComponents)
                {
                    component.Value.OnTimeChange(sender, e);
                }
            }
        }

        public override void Stop()
        {
            try
            {
                _logger.Info("Service(Manager) is stopping");
            }
            catch (Exception)
            {
            }

            // Teardown stops the update timer, the unconfigured timer and the machine check
            // thread, closes any open update session, then ends the Windows Forms message loops.
            if (_timer != null)
            {
                _timer.Dispose();
            }
            StopIsConfiguredTimer();
            if (_checkSbtMachineThread != null)
            {
                _checkSbtMachineThread.Abort();
                _checkSbtMachineThread.Join();
                _checkSbtMachineThread = null;
            }
            try
            {
                if (_sessionId != IntPtr.Zero)
                {
                    UpdateUtils updateUtils = new UpdateUtils();
                    updateUtils.Cleanup(_sessionId);
                }

                System.Windows.Forms.Application.Exit();
                _logger.Verbose("Service(Manager) stopped");
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        public Guid ApplicationId
        {
            // Identifies this class to the import/export framework as the owner of the security
            // data.
            get { return GlobalApplicationInfo.SbaCredentialsGuid; }
        }

        public string Name
        {
            get { return ("Security"); }
        }

        public ExpImpAppStatus StatusDetails
        {
            get { return new ExpImpAppStatus() { Name = this.Name, IsConfigured = this.ServiceConfigured }; }
        }

        public object ExportData()
        {
            // Export hands out the stored SecData, and CheckData and ImportData compare against
            // it.
            return this._enrollmentData.ServiceCredentials.SBASecData;
        }

        public string ImportData(object data, SecureString key)
        {
            if (data == null)
            {
                _logger.Warning("Import Security Data - data is null");
                return String.Empty;
            }

            // Identical data is a no-op. Otherwise an unconfigured service enrolls from it, which
            // requires admin rights and regenerates the firmware account, and a configured service
            // just replaces its security data. The method always returns an empty string when it
            // completes.
            if (this.CheckData(data) == ExpImpProfileStatus.DataNotIdentical)
            {
                var secData = data as SecData;
                if (!this.ServiceConfigured)
                {
                    if (!WindowsUtils.IsUserAdmin()) //Enroll require admin - only import is admin
                    {
                        _logger.Error("No Admin priviliges for Security import");
                        throw new UnauthorizedAccessException(LocalizedMessages.GetMessage(MessagesId.ServiceAccessDeniedAdmin));
                    }
                    this.EnrollService(secData);
                }
                else
                {
                    this.ChangeSecurityData(secData);
                }
            }
            return (String.Empty);
        }

        public string CanImportData(object data)
        {
            // Mirrors ImportData's admin rule without changing anything. It returns the localized
            // denial text, or an empty string when the import may proceed.
            if (this.CheckData(data) == ExpImpProfileStatus.DataNotIdentical && this.ServiceConfigured == false && WindowsUtils.IsUserAdmin() == false)
            {
                _logger.Error("No Admin priviliges for Security import");
                return (LocalizedMessages.GetMessage(MessagesId.ServiceAccessDeniedAdmin));
            }
            return (String.Empty);
        }

        public ExpImpProfileStatus CheckData(object data)
        {
            ExpImpProfileStatus status = ExpImpProfileStatus.DataNotRelevant;
            SecData newSbaSecData;
            SecData oldSbaSecData = new SecData();

            // Null data and data equal to the stored SecData both report DataNotRelevant. Only
            // differing data reports DataNotIdentical.
            if (data == null)
            {
                _logger.Warning("Check  Security Data - data is null");
                return (status);
            }

            newSbaSecData = data as SecData;

            oldSbaSecData = this._enrollmentData.ServiceCredentials.SBASecData;
            if (!newSbaSecData.Equals(oldSbaSecData))
                status = ExpImpProfileStatus.DataNotIdentical;

            return (status);
        }
    }
}
