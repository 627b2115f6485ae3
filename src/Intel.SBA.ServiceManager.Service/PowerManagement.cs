/*
 * Keeps the machine awake or lets it sleep on behalf of the service, and temporarily shortens the
 * power scheme's sleep timeout. A background thread makes every SetThreadExecutionState call:
 * callers only change shared state (the set of apps needing the system, and the defer flag) and
 * signal an auto-reset event, and the thread recomputes the flags from that state each time it
 * wakes. Suspend stores the scheme settings returned when the timeout is changed and persists them
 * through the service data, and RevertPowerSchemeSettings re-applies and clears them on start, on
 * resume or on unconfigure. A one-shot timer ends the idle-timer deferral.
 */
namespace Intel.SBA.ServiceManager.Service
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows.Forms;
    using Intel.SBA.Common;
    using Intel.SBA.Common.Contracts;
    using Intel.SBA.ConfigurationData;
    using Intel.SBA.ServiceManager.Common;
    using Intel.SBA.ServiceManager.Common.Contracts;
    using Intel.SBA.Utils;

    [Export(typeof(IUnconfigure))]
    [Export(typeof(ServicePiece))]
    [Export(typeof(IPowerManagement))]
    internal class PowerManagement : ServicePiece, IPowerManagement, IDisposable, IUnconfigure
    {
        private readonly WindowsPowerManagementData _windowsPowerManagementData;
        private readonly ILogger _logger;
        /// <summary>
        /// While true, the worker thread asks Windows to keep both display and system awake;
        /// DeferUnattendendIdleTimer sets it, and the timer callback or a suspend event clears it.
        /// </summary>
        private bool _deferUnattendendIdleTimer;
        /// <summary>
        /// Suspend fires the one-shot timer this many seconds (120) before the requested sleep
        /// timeout.
        /// </summary>
        private const Int32 UnattendendIdleTimerPeriodInSeconds = 60 * 2;
        /// <summary>
        /// Set once Suspend has changed the scheme and cleared when the suspend broadcast arrives;
        /// while set, RevertPowerSchemeSettings does nothing, so a start or resume in between keeps
        /// the shortened timeout.
        /// </summary>
        private bool _suspending;
        private readonly Thread _threadExecutionStateThread;
        private readonly IServiceData _serviceData;
        /// <summary>
        /// Timer callback: dropping the flag and waking the worker lets the next
        /// SetThreadExecutionState call omit the display and system flags, so the idle timer can
        /// run again.
        /// </summary>
        private void ResetDeferUnattendendIdleTimer(object state)
        {
            _logger.Verbose("_deferUnattendendIdleTimer elapsed.");
            _deferUnattendendIdleTimer = false;
            _threadExecutionStateThreadAutoEvent.Set();
        }

        /// <summary>
        /// App ids that currently need the system awake; guarded by EventLock, and a non-empty set
        /// means ES_SYSTEM_REQUIRED is requested.
        /// </summary>
        private readonly HashSet<Guid> _systemRequiredThreads = new HashSet<Guid>();
        /// <summary>
        /// Cleared by Stop; the worker checks it only after waking, so Stop must also signal the
        /// event.
        /// </summary>
        private bool _running = true;
        private System.Threading.Timer _deferUnattendendIdleTimerTimer;
        private readonly AutoResetEvent _threadExecutionStateThreadAutoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Windows execution-state flags; ES_CONTINUOUS makes the requested state persist until the
        /// next call, which is why the worker always includes it.
        /// </summary>
        private const UInt32 ES_CONTINUOUS = 0x80000000;
        private const UInt32 ES_SYSTEM_REQUIRED = 0x00000001;
        private const UInt32 ES_DISPLAY_REQUIRED = 0x00000002;
        private bool _disposed;
        private const Int32 ErrorSuccess = 0;
        /// <summary>
        /// Serializes the worker's read of the shared state against SetSystemRequiredMode and the
        /// suspend handler; the scheme settings are guarded separately by locking the data object.
        /// </summary>
        private readonly Object EventLock = new Object();

        [ImportingConstructor]
        public PowerManagement(WindowsPowerManagementData data, ILogger logger, IServiceData serviceData)
        {
            _windowsPowerManagementData = data;
            _logger = logger;
            _serviceData = serviceData;

            // The worker starts at construction and applies the initial state, ES_CONTINUOUS
            // alone, before its first wait.
            _threadExecutionStateThread = new Thread(ThreadExecutionStateThread);
            _threadExecutionStateThread.Start();
            // Created without a due time, so it does not fire until Suspend or
            // DeferUnattendendIdleTimer schedules it.
            _deferUnattendendIdleTimerTimer = new System.Threading.Timer(ResetDeferUnattendendIdleTimer);
        }

        public bool Suspend(UInt64 secondsToSleepAfter, Boolean evenOnUserActivity)
        {
            var saved = false;
            lock (_windowsPowerManagementData)
            {
                // Only the first call stores settings; a later call while settings are still saved
                // leaves them untouched and returns false, but still reschedules the timer.
                if (_windowsPowerManagementData.PowerSchemeSettings == null)
                {
                    _suspending = true;
                    // The returned settings are what RevertPowerSchemeSettings re-applies later,
                    // and saving the service data persists them.
                    _windowsPowerManagementData.PowerSchemeSettings = WindowsPowerManagement.SetSleepAfter(secondsToSleepAfter);
                    _serviceData.Save();
                    _logger.Verbose("SetSleepAfterOnPluggedIn: " + secondsToSleepAfter);
                    saved = true;
                }

                if (_deferUnattendendIdleTimerTimer != null)
                {
                    // Example: a 600 second timeout schedules the timer at 480 seconds; 120
                    // seconds or less gives 0, so the timer fires at once and the defer flag is
                    // dropped immediately.
                    var timeToSuspend = secondsToSleepAfter > UnattendendIdleTimerPeriodInSeconds
                        ? secondsToSleepAfter - UnattendendIdleTimerPeriodInSeconds
                        : 0;
                    // A period of -1 ms makes the timer fire only once.
                    _deferUnattendendIdleTimerTimer.Change(
                        TimeSpan.FromSeconds(timeToSuspend),
                        TimeSpan.FromMilliseconds(-1));
                }

                _logger.Verbose("Saved power setting AC: " + _windowsPowerManagementData.PowerSchemeSettings.SleepAfterOnAC);
                _logger.Verbose("Saved power setting DC: " + _windowsPowerManagementData.PowerSchemeSettings.SleepAfterOnDC);
            }

            return saved;
        }

        public void DeferUnattendendIdleTimer()
        {
            _logger.Verbose("DeferUnattendendIdleTimer");
            // Only the first call signals the worker; later calls just push the timer's due time
            // further out.
            if (!_deferUnattendendIdleTimer)
            {
                _deferUnattendendIdleTimer = true;
                _threadExecutionStateThreadAutoEvent.Set();
            }

            PowerSchemeSettings powerSchemeSettings;
            lock (_windowsPowerManagementData)
            {
                // Prefers the settings saved by Suspend, otherwise reads the current scheme.
                powerSchemeSettings = _windowsPowerManagementData.PowerSchemeSettings ??
                                      WindowsPowerManagement.GetCurrentPowerSchemeSetting();
            }

            var timerSeconds = powerSchemeSettings.SleepAfterOnAC;
            _logger.Verbose("Setting deferUnattendendIdleTimer Timer for AC: " + timerSeconds);

            // On battery the DC timeout is used instead; e.g. AC 900 and DC 300 seconds schedule
            // the timer at 300 seconds.
            if (SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline)
            {
                timerSeconds = powerSchemeSettings.SleepAfterOnDC;
                _logger.Verbose("Weird, we are actually on DC :P");
            }

            // A zero timeout leaves the timer as it was, so the flag stays set until an earlier
            // schedule fires or a suspend broadcast clears it.
            if (timerSeconds != 0)
            {
                if (_deferUnattendendIdleTimerTimer != null)
                {
                    _deferUnattendendIdleTimerTimer.Change(
                        TimeSpan.FromSeconds(timerSeconds),
                        TimeSpan.FromMilliseconds(-1));
                }
            }
        }

        public void SetSystemRequiredMode(Guid app, Boolean required)
        {
            _logger.Verbose(string.Format("SetSystemRequiredMode for {0}", app));

            // Add and Remove return false when the set does not change, such as a duplicate
            // request or releasing an unknown id, and then the worker is not woken.
            lock (EventLock)
            {
                if (required)
                {
                    if (!_systemRequiredThreads.Add(app))
                    {
                        _logger.Verbose(string.Format("SetSystemRequiredMode already set for {0}", app));
                        return; // nothing changed
                    }
                }
                else
                {
                    if (!_systemRequiredThreads.Remove(app))
                    {
                        return; // nothing changed
                    }
                }
            }

            // Signalled outside the lock; the worker reads the set under EventLock when it wakes.
            _threadExecutionStateThreadAutoEvent.Set();
        }

        public override void Start()
        {
            // Re-applies any settings still saved, unless a Suspend is pending.
            RevertPowerSchemeSettings();
        }

        public override void Stop()
        {
            _logger.Verbose("PowerMgmtService Stopping");
            // The flag must be cleared before signalling, otherwise the worker could loop back
            // into WaitOne and Join would block.
            _running = false;
            _threadExecutionStateThreadAutoEvent.Set();
            _threadExecutionStateThread.Join();

            if (_deferUnattendendIdleTimerTimer != null)
            {
                _deferUnattendendIdleTimerTimer.Dispose();
            }

            base.Stop();
            _logger.Verbose("PowerMgmtService Stopped");
        }

        public override Boolean OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            _logger.Verbose("OnPowerEvent: " + powerStatus + " (" + (int)powerStatus + ")");
            _logger.Verbose("IsSystemResumeAutomatic(): " + NativeMethods.IsSystemResumeAutomatic());

            switch (powerStatus)
            {
                // On suspend all keep-awake requests are dropped and the worker is woken to call
                // SetThreadExecutionState with ES_CONTINUOUS alone; clearing _suspending lets the
                // resume cases below revert the scheme.
                case PowerBroadcastStatus.Suspend:
                    _suspending = false;
                    lock (EventLock)
                    {
                        _systemRequiredThreads.Clear();
                        _deferUnattendendIdleTimer = false;
                        _threadExecutionStateThreadAutoEvent.Set();
                    }
                    // Gives the worker a short moment to make that call before returning.
                    Thread.Sleep(100);
                    break;

                case PowerBroadcastStatus.ResumeCritical:
                case PowerBroadcastStatus.ResumeSuspend:
                case PowerBroadcastStatus.ResumeAutomatic:
                    RevertPowerSchemeSettings();
                    break;
            }

            // Returning true grants the power request.
            return true;
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern int SetThreadExecutionState(UInt32 esFlags);

            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool IsSystemResumeAutomatic();
        }

        /// <summary>
        /// Each pass builds the flags from the current state, e.g. one registered app with no
        /// deferral gives 0x80000001 and an active deferral gives 0x80000003, then blocks until the
        /// next signal.
        /// </summary>
        private void ThreadExecutionStateThread()
        {
            while (_running)
            {
                lock (EventLock)
                {
                    var flags = ES_CONTINUOUS;
                    if (_systemRequiredThreads.Count > 0)
                    {
                        flags |= ES_SYSTEM_REQUIRED;
                    }

                    if (_deferUnattendendIdleTimer)
                    {
                        flags |= ES_DISPLAY_REQUIRED | ES_SYSTEM_REQUIRED;
                    }

                    var esStatus = NativeMethods.SetThreadExecutionState(flags);
                    // SetThreadExecutionState returns the previous state and 0 on failure, so a 0
                    // result is raised with the last Win32 error.
                    if (esStatus == ErrorSuccess)
                    {
                        var win32Error = Marshal.GetLastWin32Error();
                        throw new Win32Exception("Result: " + esStatus + " GetLastError: " + win32Error);
                    }
                    _logger.Verbose(string.Format("SetSystemRequiredMode from 0x{0:X} to 0x{1:X}.", esStatus, flags));
                }

                try
                {
                    // Several Set calls before this wait collapse into one wake-up, which is
                    // enough because the state is re-read on every pass.
                    _threadExecutionStateThreadAutoEvent.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    _logger.Verbose(e);
                }
            }
        }

        public void RevertPowerSchemeSettings()
        {
            _logger.Verbose("_suspending: " + _suspending);
            if (_suspending)
            {
                return;
            }

            lock (_windowsPowerManagementData)
            {
                // After re-applying, the saved copy is cleared and persisted, so a second call
                // does nothing until Suspend saves again.
                if (_windowsPowerManagementData.PowerSchemeSettings != null)
                {
                    _logger.Verbose("Saved power setting: " + _windowsPowerManagementData.PowerSchemeSettings.SleepAfterOnAC);
                    WindowsPowerManagement.SetPowerSchemeSettings(_windowsPowerManagementData.PowerSchemeSettings);
                    _windowsPowerManagementData.PowerSchemeSettings = null;
                    _serviceData.Save();
                }
            }
        }

        public void ForceRevertPowerSchemeSettings()
        {
            // Ignores a pending Suspend so the scheme is restored even if no suspend broadcast
            // arrived.
            _suspending = false;
            RevertPowerSchemeSettings();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Managed resources are released only on the Dispose() path; the finalizer path only
            // marks the object disposed.
            if (disposing)
            {
                _threadExecutionStateThreadAutoEvent.Close();

                if (_deferUnattendendIdleTimerTimer != null)
                {
                    _deferUnattendendIdleTimerTimer.Dispose();
                    _deferUnattendendIdleTimerTimer = null;
                }
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~PowerManagement()
        {
            Dispose(false);
        }

        public void Unconfigure()
        {
            ForceRevertPowerSchemeSettings();
        }

        public void Configure()
        {
        }
    }
}
