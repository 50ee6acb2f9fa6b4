/*
 * Runs a background agent made of three loops that share one cancellation token: one runs pending
 * commands from a management endpoint, one refreshes the stored endpoint list, and one pings the
 * endpoint and adopts the polling interval it returns. Start logs and checks the configuration,
 * enables TLS, and then launches the loops. Stop cancels the token and waits for each loop in
 * turn. The settings service's PollingInterval is shared state: the ping loop writes it, and every
 * loop reads it again on each cycle to size its next wait. Dispose releases the loop tasks, so it
 * is meant to come after Stop has let them finish.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using EvteTo.Cafe.ManagementEndpointTypes;
using EvteTo.RaldaVik.Management.Agent.Configuration;
using EvteTo.RaldaVik.Management.Commands.HostViews;
using EvteTo.RaldaVik.Utilities;
using WellaNor.Common.Utils;

namespace EvteTo.RaldaVik.Management.Agent
{
    public class ManagementAgent : IDisposable
    {
        /// <summary>
        /// Wait in milliseconds (30 s) that ExecutePeriodicAction uses for a cycle when the
        /// interval delegate throws.
        /// </summary>
        private const int DefaultPollingInterval = 30 * 1000;
        /// <summary>
        /// Values passed to TaskRetryHelper when reporting the status of the command that was
        /// current across a restart: up to 12 attempts with 5 seconds between them.
        /// </summary>
        private const int UpdateLastCommandStatusMaxRetries = 12;
        private const int UpdateLastCommandStatusRetrySeconds = 5;

        /// <summary>
        /// Holds only the three loop tasks of the latest Start. IsRunning reads it and WaitAllTasks
        /// walks it.
        /// </summary>
        private readonly ISet<Task> tasks = new HashSet<Task>();
        private readonly IApplicationSettingsService settingsService;
        /// <summary>
        /// Not readonly because Dispose sets it to null after disposing it.
        /// </summary>
        private IManagementEndpointService managementEndpointService;
        private ICommandFrameworkService commandFrameworkService;
        private ILoggingService loggingService;
        private bool disposed;

        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Copied from tokenSource so the loops can keep reading the token after Dispose has set
        /// tokenSource to null.
        /// </summary>
        private CancellationToken token;

        /// <summary>
        /// Only stores the dependencies. It does no null checks and starts no work; nothing runs
        /// until Start is called.
        /// </summary>
        public ManagementAgent(IApplicationSettingsService settingsService, IManagementEndpointService managementEndpointService, ICommandFrameworkService commandFrameworkService, ILoggingService loggingService)
        {
            this.settingsService = settingsService;
            this.managementEndpointService = managementEndpointService;
            this.commandFrameworkService = commandFrameworkService;
            this.loggingService = loggingService;
        }

        /// <summary>
        /// Returns false and does nothing if any task from an earlier Start is still unfinished.
        /// Otherwise it returns true after the three loops have been queued, without waiting for
        /// them.
        /// </summary>
        public bool Start()
        {
            ThrowIfDisposed();

            if (IsRunning())
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.ApplicationAlreadyStarted, ManagementAgentResources.ApplicationName);
                return false;
            }
            loggingService.WriteInfoFormatted(ManagementAgentResources.ApplicationIsStarting, ManagementAgentResources.ApplicationName);

            // May throw a configuration exception other than the two that CheckConfiguration
            // catches, in which case no loop is started.
            CheckConfiguration();
            EnableTLSInServicePointManager();

            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;

            // Removes the finished tasks of an earlier run, so IsRunning reflects only the loops
            // started below.
            tasks.Clear();
            // The token passed to Task.Run only stops a loop from starting if it is already
            // cancelled. After that, each loop watches the token field itself.
            tasks.Add(Task.Run(() => ProcessNextPendingCommandAsync(), token));
            tasks.Add(Task.Run(() => UpdateManagementEndpointsSettingsAsync(), token));
            tasks.Add(Task.Run(() => PingManagementEndpointAsync(), token));
            loggingService.WriteInfoFormatted(ManagementAgentResources.ApplicationHasStarted, ManagementAgentResources.ApplicationName);
            return true;
        }

        /// <summary>
        /// Returns false if no loop is still running. Otherwise it cancels the loops, waits for
        /// them and returns true.
        /// </summary>
        public bool Stop()
        {
            ThrowIfDisposed();

            if (!IsRunning())
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.ApplicationAlreadyStopped, ManagementAgentResources.ApplicationName);
                return false;
            }
            loggingService.WriteInfoFormatted(ManagementAgentResources.ApplicationIsStopping, ManagementAgentResources.ApplicationName);

            if (tokenSource != null)
            {
                loggingService.WriteTrace(ManagementAgentResources.CancellingTasks);
                // Cancelling wakes any pending Task.Delay in ExecutePeriodicAction and makes each
                // loop's while condition false, so the loops end after their current action.
                tokenSource.Cancel();
            }
            WaitAllTasks();
            loggingService.WriteInfoFormatted(ManagementAgentResources.ApplicationHasStopped, ManagementAgentResources.ApplicationName);
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag is set even when disposing is false. A second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Task.Dispose accepts only a task in a final state, so the loops should already
                // have ended, for example through Stop.
                foreach (var task in tasks)
                {
                    task.Dispose();
                }
                tasks.Clear();

                if (tokenSource != null)
                {
                    tokenSource.Dispose();
                    tokenSource = null;
                }

                // Only the endpoint service is disposed here, and only if it implements
                // IDisposable. The settings, command framework and logging services are left to
                // their owner.
                var disposableManagementEndpointService = managementEndpointService as IDisposable;
                if (disposableManagementEndpointService != null)
                {
                    disposableManagementEndpointService.Dispose();
                    managementEndpointService = null;
                }
            }

            disposed = true;
        }

        private static void EnableTLSInServicePointManager()
        {
            // Runs before any loop starts, so every endpoint call the loops make comes after both
            // TLS versions have been handed to SslHelper.
            SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls11);
            SslHelper.EnableSslInServicePointManager(SecurityProtocolType.Tls12);
        }

        /// <summary>
        /// Builds the progress callback for one command. Each callback overwrites the "progress"
        /// output parameter with the percentage in invariant culture (42 becomes "42"). It replaces
        /// "step" only when the message is not blank, so a blank message keeps the previous step.
        /// The command loop sends these values to the endpoint on its next UpdateCommandAsync.
        /// </summary>
        private static Action<CommandCallbackEventArgs> GetCommandCallbackHandler(CommandInfo cmdInfo)
        {
            return new Action<CommandCallbackEventArgs>(
                (callbackEventArgs) =>
                {
                    cmdInfo.OutputParameters.AddOrOverride("progress",
                        callbackEventArgs.ProgressPercentage.ToString(CultureInfo.InvariantCulture));

                    if (!string.IsNullOrWhiteSpace(callbackEventArgs.ProgressMessage))
                    {
                        cmdInfo.OutputParameters.AddOrOverride("step", callbackEventArgs.ProgressMessage);
                    }
                });
        }

        /// <summary>
        /// Waits for the tasks one after another, each for up to 20 seconds, so three hung loops
        /// can hold Stop for about a minute. When a wait times out, the result is ignored and the
        /// loop goes on to the next task.
        /// </summary>
        private void WaitAllTasks()
        {
            foreach (var task in tasks)
            {
                try
                {
                    task.Wait(new TimeSpan(0, 0, 20));
                }
                catch (OperationCanceledException)
                {
                    // cancellation operations are expecting
                }
                catch (AggregateException ae)
                {
                    // Flattening unwraps nested AggregateExceptions so that each inner
                    // cancellation can be skipped and only real failures are logged.
                    var flattened = ae.Flatten();
                    foreach (Exception exception in flattened.InnerExceptions)
                    {
                        if (exception is OperationCanceledException)
                        {
                            // cancellation operations are expecting
                            continue;
                        }

                        loggingService.WriteException(exception);
                    }
                }
                finally
                {
                    loggingService.WriteTraceFormatted(ManagementAgentResources.TaskHasFinishedWithStatus, task.Id, task.Status);
                }
            }
        }

        private bool IsRunning()
        {
            // An empty set, as before the first Start, gives false.
            return tasks.Any(t => !t.IsCompleted);
        }

        /// <summary>
        /// Logs each setting. A ConfigurationErrorsException while reading the current command id
        /// or its restart status, or detection of a cloned agent, marks the configuration invalid,
        /// and the stored current-command data is then cleared. A certificate that cannot be read
        /// is only logged.
        /// </summary>
        private void CheckConfiguration()
        {
            var configurationIsInvalid = false;
            loggingService.WriteInfoFormatted(ManagementAgentResources.ApplicationConfiguration, ManagementAgentResources.ApplicationName);
            loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationCurrentId, settingsService.AgentIdentifier);
            loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationCurrentMachineUuid, settingsService.MachineUuid);

            try
            {
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationLastCommandId, settingsService.CurrentCommandId);
            }
            catch (ConfigurationErrorsException e)
            {
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationLastCommandId, e.Message);
                configurationIsInvalid = true;
            }
            try
            {
                // A restart status that has no value is logged as an empty string.
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationLastCommandRestartStatus,
                                                  settingsService.CurrentCommandRestartStatus.HasValue
                                                      ? Enum.GetName(typeof(CommandStatus), settingsService.CurrentCommandRestartStatus.Value)
                                                      : string.Empty);
            }
            catch (ConfigurationErrorsException e)
            {
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationLastCommandRestartStatus, e.Message);
                configurationIsInvalid = true;
            }
            try
            {
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationCertificateThumbprint, settingsService.AgentCertificate.Thumbprint);
            }
            catch (InvalidOperationException e)
            {
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationCertificateThumbprint, e.Message);
            }
            loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationPingInterval, settingsService.PollingInterval);
            var alternativeEndpoint = settingsService.AlternativeEndpoint;
            if (alternativeEndpoint != null)
            {
                loggingService.WriteInfo(ManagementAgentResources.ConfigurationAlternativeEndpoint);
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationEndpoint, alternativeEndpoint.Item1.ToString(), alternativeEndpoint.Item2);
            }
            loggingService.WriteInfo(ManagementAgentResources.ConfigurationEndpoints);
            var endpoints = settingsService.ManagementEndpoints;
            foreach (var endpoint in endpoints)
            {
                loggingService.WriteInfoFormatted(ManagementAgentResources.ConfigurationEndpoint, endpoint.Item1.ToString(), endpoint.Item2);
            }

            // On a cloned agent, the agent is re-registered with the endpoint and the
            // configuration is marked invalid, so the copied current-command state is dropped.
            if(settingsService.CheckManagementAgentIsCloned())
            {
                loggingService.WriteInfoFormatted(ManagementAgentResources.ManagementAgentCloneDetected, ManagementAgentResources.ApplicationName);
                managementEndpointService.ReregisterClonedManagementAgent();
                configurationIsInvalid = true;
            }

            if (configurationIsInvalid)
            {
                settingsService.ClearCurrentCommandConfiguration();
            }
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Repeats action until the token is cancelled. Each cycle starts the action and a delay of
        /// intervalFunc() milliseconds together and waits for both, so a cycle lasts as long as the
        /// longer of the two. For example, with an interval of 30000 a 45-second action starts the
        /// next cycle at 45 s, and a 2-second action starts it at 30 s.
        /// </summary>
        private async Task ExecutePeriodicAction(Func<Task> action, Func<int> intervalFunc)
        {
            while (!token.IsCancellationRequested)
            {
                var interval = DefaultPollingInterval;
                try
                {
                    // Read anew each cycle, so a PollingInterval changed by the ping loop takes
                    // effect on the next cycle.
                    interval = intervalFunc();
                }
                catch (Exception ex)
                {
                    loggingService.WriteDebugFormatted(ManagementAgentResources.ManagementAgentPeriodicActionIntervalFailed, ex.Message);
                }

                try
                {
                    // On cancellation the delay ends early, but WhenAll still waits for the
                    // running action before the cancellation is caught and the loop condition is
                    // checked again.
                    await Task.WhenAll(
                    Task.Delay(interval, token),
                    Task.Run(action, token)
                        ).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // cancellation operations are expecting
                }
                catch (Exception ex)
                {
                    // Any other failure of the action is logged, and the next cycle runs as usual.
                    loggingService.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Before polling, updates the command pipeline and add-ins and reports the status of the
        /// command that was current across a restart. A failure there is logged and polling still
        /// starts. Each polling cycle then runs all queued commands one at a time.
        /// </summary>
        private async Task ProcessNextPendingCommandAsync()
        {
            try
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.TaskHasStarted, Task.CurrentId, ManagementAgentResources.TaskProcessNextCommand);
                var elapsed = System.Diagnostics.Stopwatch.StartNew();

                try
                {
                    commandFrameworkService.UpdateCommandsPipelineAndAddIns();
                    // The predicate returns false for cancellation, so a cancelled token ends the
                    // retries at once instead of using all 12 attempts.
                    await
                        TaskRetryHelper.RetryAsyncOperation(() => commandFrameworkService.UpdateLastCommandStatusAfterRestart(token),
                                                            UpdateLastCommandStatusMaxRetries,
                                                            TimeSpan.FromSeconds(UpdateLastCommandStatusRetrySeconds),
                                                            (exception) =>
                                                                !(exception is OperationCanceledException ||
                                                                  exception is TaskCanceledException)).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // cancellation operations are expecting
                }
                catch (Exception ex)
                {
                    loggingService.WriteException(ex);
                }

                await ExecutePeriodicAction(
                    async () =>
                    {
                        loggingService.WriteTraceFormatted(ManagementAgentResources.TaskIsExecuting, ManagementAgentResources.TaskProcessNextCommand, elapsed.ElapsedMilliseconds);

                        var cmdInfo = await managementEndpointService.RetrieveNextPendingCommandAsync(settingsService.AgentIdentifier, token).ConfigureAwait(false);
                        // Keeps taking commands until the endpoint returns null, so a backlog is
                        // emptied within one cycle.
                        while (cmdInfo != null)
                        {
                            // The same cmdInfo is given to the progress callback, so the updates
                            // sent below carry the latest progress and step values.
                            var pendingCommandTask = commandFrameworkService.ExecuteCommandAsync(cmdInfo, token, GetCommandCallbackHandler(cmdInfo));
                            cmdInfo.Status = CommandStatus.Running;

                            loggingService.WriteDebugFormatted(ManagementAgentResources.StartedCommand, cmdInfo.CommandType, cmdInfo.Id);

                            // While the command runs, sends cmdInfo with status Running, then
                            // waits on the command task for up to three polling intervals. For
                            // example, an interval of 30000 gives one update about every 90 s, or
                            // sooner if the command finishes.
                            while (!pendingCommandTask.IsCompleted)
                            {
                                try
                                {
                                    await managementEndpointService.UpdateCommandAsync(cmdInfo, token).ConfigureAwait(false);
                                }
                                catch (OperationCanceledException exception)
                                {
                                    loggingService.WriteDebugFormatted(ManagementAgentResources.UnableToUpdateCommandStatus, cmdInfo.Id, CommandStatus.Running);
                                    // A cancelled token ends the whole cycle without a final
                                    // status update. A cancellation that did not come from the
                                    // token is logged, and the loop keeps waiting.
                                    if (token.IsCancellationRequested)
                                    {
                                        loggingService.WriteDebugFormatted(ManagementAgentResources.TaskIsCancelled.FormatString(ManagementAgentResources.TaskProcessNextCommand));
                                        return;
                                    }
                                    loggingService.WriteException(exception);
                                }
                                catch (Exception ex)
                                {
                                    loggingService.WriteDebugFormatted(ManagementAgentResources.UnableToUpdateCommandStatus, cmdInfo.Id, CommandStatus.Running);
                                    loggingService.WriteException(ex);
                                }
                                await pendingCommandTask.WaitAsync(TimeSpan.FromMilliseconds(settingsService.PollingInterval * 3));
                            }

                            // Sends the CommandInfo returned by the command task, not the
                            // in-progress cmdInfo. If the command task faulted, Result throws, the
                            // cycle ends and ExecutePeriodicAction logs the exception.
                            await managementEndpointService.UpdateCommandAsync(pendingCommandTask.Result, token).ConfigureAwait(false);
                            loggingService.WriteDebugFormatted(ManagementAgentResources.ExecutedCommand, pendingCommandTask.Result.Id, pendingCommandTask.Result.CommandType, pendingCommandTask.Result.Status);

                            cmdInfo = await managementEndpointService.RetrieveNextPendingCommandAsync(settingsService.AgentIdentifier, token).ConfigureAwait(false);
                        }

                        loggingService.WriteTraceFormatted(ManagementAgentResources.TaskExecutionCycleHasFinished, ManagementAgentResources.TaskProcessNextCommand);
                    },
                    () => (int)settingsService.PollingInterval).ConfigureAwait(false);
            }
            finally
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.TaskHasFinished, ManagementAgentResources.TaskProcessNextCommand);
            }
        }

        /// <summary>
        /// Pings the endpoint each cycle. The returned interval is adopted only if it is not null,
        /// lies between the configuration section's minimum and maximum inclusive, and differs from
        /// the current value. Any other reply leaves PollingInterval unchanged.
        /// </summary>
        private async Task PingManagementEndpointAsync()
        {
            try
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.TaskHasStarted, Task.CurrentId, ManagementAgentResources.TaskPing);
                var elapsed = System.Diagnostics.Stopwatch.StartNew();

                await ExecutePeriodicAction(
                    async () =>
                    {
                        loggingService.WriteTraceFormatted(ManagementAgentResources.TaskIsExecuting, ManagementAgentResources.TaskPing, elapsed.ElapsedMilliseconds);

                        var result = await managementEndpointService.PingAsync(settingsService.AgentIdentifier, token).ConfigureAwait(false);
                        if (result != null)
                        {
                            if (result.PollingInterval >= ManagementAgentConfigurationSection.MinimumPollingInterval.TotalMilliseconds)
                            {
                                if (result.PollingInterval <= ManagementAgentConfigurationSection.MaximumPollingInterval.TotalMilliseconds)
                                {
                                    if (result.PollingInterval != settingsService.PollingInterval)
                                    {
                                        // The new value is picked up by all three loops the next
                                        // time each one reads its interval.
                                        settingsService.PollingInterval = result.PollingInterval;
                                        loggingService.WriteTraceFormatted(ManagementAgentResources.UpdateManagementAgentPollingInterval, result.PollingInterval);
                                    }
                                }
                            }
                        }
                        loggingService.WriteTraceFormatted(ManagementAgentResources.TaskExecutionCycleHasFinished, ManagementAgentResources.TaskPing);
                    },
                    () => (int)settingsService.PollingInterval).ConfigureAwait(false);
            }
            finally
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.TaskHasFinished, ManagementAgentResources.TaskPing);
            }
        }

        /// <summary>
        /// Fetches the endpoint list each cycle. The stored list is replaced only when the reply is
        /// not empty, so an empty reply keeps the last known endpoints.
        /// </summary>
        private async Task UpdateManagementEndpointsSettingsAsync()
        {
            try
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.TaskHasStarted, Task.CurrentId, ManagementAgentResources.TaskUpdateManagementEndpointList);
                var elapsed = System.Diagnostics.Stopwatch.StartNew();

                await ExecutePeriodicAction(
                    async () =>
                    {
                        loggingService.WriteTraceFormatted(ManagementAgentResources.TaskIsExecuting, ManagementAgentResources.TaskUpdateManagementEndpointList, elapsed.ElapsedMilliseconds);

                        var endpoints = await managementEndpointService.RetrieveManagementEndpointsListAsync(token).ConfigureAwait(false);
                        if (endpoints.Count() > 0)
                        {
                            settingsService.ManagementEndpoints = endpoints;
                            loggingService.WriteDebugFormatted(ManagementAgentResources.ManagementEndpointListIsSavedIntoSettings, endpoints.Count());
                            foreach (var endpoint in endpoints)
                            {
                                loggingService.WriteDebugFormatted(ManagementAgentResources.ConfigurationEndpoint, endpoint.Item1.ToString(), endpoint.Item2);
                            }
                        }
                        loggingService.WriteTraceFormatted(ManagementAgentResources.TaskExecutionCycleHasFinished, ManagementAgentResources.TaskUpdateManagementEndpointList);
                    },
                    // The polling interval should be increased because the endpoint list is changed rarely
                    () => (int)settingsService.PollingInterval * 3).ConfigureAwait(false);
            }
            finally
            {
                loggingService.WriteTraceFormatted(ManagementAgentResources.TaskHasFinished, ManagementAgentResources.TaskUpdateManagementEndpointList);
            }
        }
    }
}
