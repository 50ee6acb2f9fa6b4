/*
 * Wraps one Windows service, named at construction, in a ServiceController kept for the object's
 * lifetime, and reports progress through an optional notification callback. IsActive refreshes the
 * controller and reports whether the service is running or starting. Restart uses IsActive to
 * decide whether a stop is needed, then stops, starts or both, waiting up to StartStopWaitTimeout
 * seconds for each step. EnsureServiceIsStarted polls until the service is Running within a
 * timeout the caller gives. IsActive and Restart rethrow InvalidOperationException from the
 * controller as CommandLineInstallerException.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceProcess;
    using System.Threading;
    using EvteTo.RaldaVik.Utilities;

    public class WindowsServiceHelpers : IDisposable
    {
        /// <summary>
        /// Seconds, not milliseconds: it is used with AddSeconds and as the seconds field of a
        /// TimeSpan, so 600 means ten minutes.
        /// </summary>
        private const int StartStopWaitTimeout = 600;

        private ServiceController serviceController;
        private NotifyUserEventHandler notifyUserEvent;
        private bool disposed;
        private string serviceName;

        private readonly TimeSpan ServiceCheckTimeout = new TimeSpan(0, 0, 30);

        public WindowsServiceHelpers(NotifyUserEventHandler notifyUserEvent, string serviceName)
        {
            this.notifyUserEvent = notifyUserEvent;
            // Creating the controller does not check that the service exists; a missing service
            // shows up as an InvalidOperationException on the first Status read.
            serviceController = new ServiceController(serviceName);
            this.serviceName = serviceName;
        }

        public bool IsActive()
        {
            try
            {
                // ServiceController caches Status, so without Refresh repeated calls would report
                // a stale state.
                serviceController.Refresh();
                ServiceControllerStatus status = this.serviceController.Status;
                bool active = status == ServiceControllerStatus.Running || status == ServiceControllerStatus.StartPending;
                
                NotifyUser(CommonStrings.CheckServiceActive.FormatString(this.serviceName, active.ToString()));

                return active;
            }
            catch (InvalidOperationException ioe)
            {
                throw new CommandLineInstallerException(CommonStrings.ServiceOperationFailed.FormatString(this.serviceName), ioe);
            }
        }

        public void Restart(RestartOption operation)
        {
            try
            {
                DateTime startTime;

                if (operation == RestartOption.Stop || operation == RestartOption.Restart)
                {
                    // An inactive service needs no stop: a Stop request returns early, while a
                    // Restart goes on to the start step.
                    if (IsActive())
                    {
                        // Before stopping, waits up to ten minutes for any pending start, stop or
                        // pause to settle, polling once a second. The loop ends at the first
                        // steady state, or otherwise falls through to the stop when the deadline
                        // passes.
                        startTime = DateTime.Now.AddSeconds(StartStopWaitTimeout);
                        while (DateTime.Now < startTime)
                        {
                            serviceController.Refresh();
                            ServiceControllerStatus status = serviceController.Status;
                            if (status != ServiceControllerStatus.StartPending &&
                                    status != ServiceControllerStatus.StopPending &&
                                    status != ServiceControllerStatus.PausePending)
                            {
                                break;
                            }

                            Thread.Sleep(1000);
                        }

                        NotifyUser(CommonStrings.StoppingServiceMessage.FormatString(this.serviceName));
                        this.serviceController.Stop();

                        this.serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, StartStopWaitTimeout));

                        if (this.serviceController.Status != ServiceControllerStatus.Stopped)
                        {
                            throw new CommandLineInstallerException(
                                CommonStrings.ServiceOperationTimeout.FormatString(
                                    this.serviceName,
                                    ServiceControllerStatus.Stopped.ToString(),
                                    StartStopWaitTimeout));
                        }
                    }
                    else if (operation == RestartOption.Stop)
                    {
                        return;
                    }

                }

                // Start is requested without checking the current state. ServiceController.Start
                // on a service that is already running throws InvalidOperationException, which the
                // catch below turns into a CommandLineInstallerException.
                if (operation == RestartOption.Start || operation == RestartOption.Restart)
                {
                    NotifyUser(CommonStrings.ServiceOperationFailed.FormatString(this.serviceName));
                    this.serviceController.Start();

                    this.serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, StartStopWaitTimeout));

                    if (this.serviceController.Status != ServiceControllerStatus.Running)
                    {
                        throw new CommandLineInstallerException(
                            CommonStrings.ServiceOperationTimeout.FormatString(
                                this.serviceName,
                                ServiceControllerStatus.Running.ToString(),
                                StartStopWaitTimeout));
                    }
                }
            }
            catch (InvalidOperationException ioe)
            {
                throw new CommandLineInstallerException(CommonStrings.ServiceOperationFailed.FormatString(this.serviceName), ioe);
            }
        }

        /// <summary>
        /// disposed is set only after Dispose(true) has run, so the first call releases the
        /// controller and any later call returns at the guard.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            this.disposed = true;
        }

        /// <summary>
        /// Ensures that a service is started (if it isn't, start it and wait for it to start)
        /// </summary>
        /// <param name="timeout"> Maximum  time to wait for a service to start </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void EnsureServiceIsStarted(TimeSpan timeout)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            // Polls every 30 seconds. With a 90-second timeout, checks happen at about 0, 30 and
            // 60 seconds, and the loop exits after the third sleep and throws. A zero timeout
            // throws without checking at all.
            while (stopwatch.Elapsed < timeout)
            {
                this.serviceController.Refresh();
                if (this.serviceController.Status == ServiceControllerStatus.Running)
                {
                    return; // Success!
                }

                // Start is called only when the service is neither Running nor StartPending, so a
                // start already in progress is not requested again. A failing Start is reported to
                // the user, and the loop keeps polling instead of throwing.
                if (this.serviceController.Status != ServiceControllerStatus.StartPending)
                {
                    // In theory we shouldn't get here but just in case, let's avoid calling start too often
                    try
                    {
                        this.serviceController.Start();
                    }
                    catch (Exception e)
                    {
                        string message = CommonStrings.ErrorStartingService.FormatString(this.serviceName, e.Message);
                        NotifyUser(message);
                    }
                }
                Thread.Sleep(ServiceCheckTimeout);
            }

            // On failure
            throw new System.TimeoutException(CommonStrings.ServiceFailedToStart.FormatString(this.serviceName, timeout));
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing && this.serviceController != null)
            {
                this.serviceController.Dispose();
            }
        }

        /// <summary>
        /// Routes every status message through one null check, so a null callback just silences the
        /// messages.
        /// </summary>
        private void NotifyUser(string message)
        {
            if (this.notifyUserEvent != null)
            {
                this.notifyUserEvent(message);
            }
        }
    }
}
