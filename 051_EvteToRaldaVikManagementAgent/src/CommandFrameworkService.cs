namespace EvteTo.RaldaVik.Management.Agent
{
    using System;
    using System.AddIn.Hosting;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using EvteTo.Cafe;
    using EvteTo.Cafe.ManagementEndpointTypes;
    using EvteTo.RaldaVik.Management.Commands.HostViews;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Encapsulates the methods needed to execute a command using the command framework.
    /// </summary>
    public class CommandFrameworkService : ICommandFrameworkService, IDisposable
    {
        /// <summary>
        /// The pipeline path
        /// </summary>
        private static string pipelinePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Management.Commands.Pipeline");

        /// <summary>
        /// The add-ins path
        /// </summary>
        private static string addInsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Management.Commands.AddIns");

        /// <summary>
        /// Differentiates commands whose execution status is required on restart.
        /// </summary>
        private const string AddInCommandRestartStatusQualificationKey = "CommandRestartStatus";

        /// <summary>
        /// Indicates whether the instance is already disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The management endpoint service
        /// </summary>
        private IManagementEndpointService managementEndpointService;

        /// <summary>
        /// The settings
        /// </summary>
        private IApplicationSettingsService settings;

        /// <summary>
        /// The logging service.
        /// </summary>
        private ILoggingService loggingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandFrameworkService"/> class.
        /// </summary>
        /// <param name="managementEndpointService">The endpoint service.</param>
        /// <param name="settings">The application settings.</param>
        /// <param name="loggingService">The logging services.</param>
        public CommandFrameworkService(IManagementEndpointService managementEndpointService, IApplicationSettingsService settings, ILoggingService loggingService)
        {
            this.managementEndpointService = managementEndpointService;
            this.settings = settings;
            this.loggingService = loggingService;
        }

        /// <summary>
        /// Updates the commands pipeline and add ins.
        /// </summary>
        public void UpdateCommandsPipelineAndAddIns()
        {
            // The pipeline store must be rebuilt before the add-in store, and both before
            // FindAddIns, or newly deployed segments and plug-ins are not discovered.
            var commands = AddInStore.Update(pipelinePath);
            this.loggingService.WriteDebugFormatted(ManagementAgentResources.CommandFrameworkPipelineCacheUpdated, pipelinePath, commands.Count());
            foreach (var addInRecord in commands)
            {
                this.loggingService.WriteInfo(addInRecord);
            }

            var addins = AddInStore.UpdateAddIns(addInsPath);
            this.loggingService.WriteDebugFormatted(ManagementAgentResources.CommandFrameworkAddinsCacheUpdated, addInsPath, addins.Count());
            foreach (var addInRecord in addins)
            {
                this.loggingService.WriteInfo(addInRecord);
            }

            var tokens = AddInStore.FindAddIns(typeof(ICommand), pipelinePath, addInsPath);
            this.loggingService.WriteDebugFormatted(ManagementAgentResources.CommandFrameworkAvailableAddins, tokens.Count());
            foreach (var token in tokens)
            {
                this.loggingService.WriteDebugFormatted(ManagementAgentResources.CommandFrameworkAvailableAddin, token.Name, token.Version);
            }
        }

        /// <summary>
        /// Gets a Command by name from the Command framework using it's pipeline and add-ins assemblies.
        /// </summary>
        /// <param name="commandInfo">The command information.</param>
        /// <returns>The command.</returns>
        public ICommand GetCommand(CommandInfo commandInfo)
        {
            // Callback-capable add-ins are preferred; the plain ICommand search runs only when no
            // callback add-in has this name.
            ICommand command = this.GetCommandByName<ICommandCallback>(commandInfo.CommandType);
            if (command == null)
            {
                // if no callback commands are available, try searching for non-callback commands
                command = this.GetCommandByName<ICommand>(commandInfo.CommandType);
            }

            return command;
        }

        /// <summary>
        /// Updates the last command status after restart.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The asynchronous task.</returns>
        public async System.Threading.Tasks.Task UpdateLastCommandStatusAfterRestart(CancellationToken cancellationToken)
        {
            // The id is persisted by ExecuteCommandAsync before a plug-in runs and cleared
            // afterwards, so a non-empty value here means the previous run ended before clearing
            // it, typically because the command restarted or upgraded the agent. A non-empty value
            // that is not a GUID makes Guid.Parse throw.
            var commandId = this.settings.CurrentCommandId;
            if (string.IsNullOrWhiteSpace(commandId))
            {
                return;
            }

            var command = await this.managementEndpointService.GetCommandAsync(Guid.Parse(commandId), cancellationToken).ConfigureAwait(false);

            if (command != null)
            {
                // Only a command the endpoint still shows as Processing is finalised; any other
                // status means its outcome was already reported, so it is left untouched.
                if (command.Status != CommandStatus.Processing)
                {
                    this.loggingService.WriteInfoFormatted(ManagementAgentResources.CommandFrameworkCommandStatusIsNotProcessingMessage, commandId, Enum.GetName(typeof(CommandStatus), command.Status));
                    return;
                }

                if (command.CommandType == "upgrade-management-agent")
                {
                    try
                    {
                        // For an agent upgrade the outcome is judged by comparing the version the
                        // upgrade aimed for with the version now installed, not by the plug-in's
                        // own result.
                        string targetVersion = CommonUtilityHelper.ExtractUpgradeTargetVersionFromRegistry();
                        string tcaVersion = CommonUtilityHelper.ExtractManagementAgentVersion();
                        // With no recorded target version, fall back to the restart status the
                        // add-in declared in its qualification data; without that either, the
                        // upgrade is reported as failed.
                        if (string.IsNullOrWhiteSpace(targetVersion))
                        {
                            if (this.settings.CurrentCommandRestartStatus.HasValue)
                            {
                                command.Status = this.settings.CurrentCommandRestartStatus.Value;
                                command.ResultMessage = command.Status.Equals(CommandStatus.Finished)
                                    ? ManagementAgentResources.CommandFrameworkCommandSuccessfullyExecutedMessage
                                    : ManagementAgentResources.CommandFrameworkCommandLastStatusUpdatedMessage.FormatString(command.Status);
                            }
                            else
                            {
                                command.Status = CommandStatus.Failed;
                                var ex = ManagementAgentResources.CommandFrameworkUpgradeTargetVersionMissing.FormatString("TargetVersion");
                                command.ResultMessage = ManagementAgentResources.CommandFrameworkUpgradeFailedMessage.FormatString(ex);
                            }
                        }
                        else if (targetVersion.Equals(tcaVersion))
                        {
                            command.Status = CommandStatus.Finished;
                            command.ResultMessage = ManagementAgentResources.CommandFrameworkCommandSuccessfullyExecutedMessage;
                        }
                        else
                        {
                            command.Status = CommandStatus.Failed;
                            command.ResultMessage = ManagementAgentResources.CommandFrameworkUpradeVersionCheckFailedMessage.FormatString(
                                                                          ManagementAgentResources.ApplicationName,
                                                                          tcaVersion,
                                                                          targetVersion);
                        }
                    }
                    catch (Exception ex)
                    {
                        command.Status = CommandStatus.Failed;
                        command.ResultMessage = ManagementAgentResources.CommandFrameworkUpgradeFailedMessage.FormatString(ex.Message);
                        command.ResultDescription = ex.ToString();
                    }
                }
                else
                {
                    // Commands whose add-in declared no restart status are reported as Failed,
                    // since an interrupted run otherwise has no known outcome.
                    command.Status = this.settings.CurrentCommandRestartStatus ?? CommandStatus.Failed;
                }

                if (command.Status == CommandStatus.Failed)
                {
                    this.loggingService.WriteInfo(command.ResultMessage ?? string.Empty);
                    this.loggingService.WriteInfo(command.ResultDescription ?? string.Empty);
                }

                // The status is sent before the registry target is cleared, so if the update
                // throws, the next restart can still judge the upgrade.
                await this.managementEndpointService.UpdateCommandAsync(command, cancellationToken).ConfigureAwait(false);
                this.loggingService.WriteInfoFormatted(ManagementAgentResources.ExecutedCommand, commandId, command.CommandType, Enum.GetName(typeof(CommandStatus), command.Status));

                if (command.CommandType == "upgrade-management-agent")
                {
                    CommonUtilityHelper.ClearUpgradeTargetVersionFromRegistry();
                }
            }
            else
            {
                this.loggingService.WriteInfoFormatted(ManagementAgentResources.CommandFrameworkCommandNotFoundMessage, commandId);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="commandInfo">The command information.</param>
        /// <param name="cancellationToken">A cancellation token for the polling mechanism.</param>
        /// <param name="callback">A delegate for executing when the command framework triggers a callback event.</param>
        /// <returns>The executed command.</returns>
        public async System.Threading.Tasks.Task<CommandInfo> ExecuteCommandAsync(CommandInfo commandInfo, CancellationToken cancellationToken, Action<CommandCallbackEventArgs> callback)
        {
            // force execution to defer until this async method returns a Task.
            // otherwise everything happens synchonously up until the first await.
            await System.Threading.Tasks.Task.Delay(1);

            // clone the command so we don't get any conflicts from automatic MST deserialization.
            var commandCloned = commandInfo.Clone();

            // make sure we are the one executing the command
            if (!this.CheckCommandFeasibility(commandCloned))
            {
                commandCloned.Status = CommandStatus.Rejected;
                commandCloned.ResultMessage = ManagementAgentResources.CheckTargetNodeIdMismatchMessage;
                commandCloned.ResultDescription = string.Format(CultureInfo.InvariantCulture, ManagementAgentResources.CheckTargetNodeIdMismatchDescription, this.settings.AgentIdentifier);
                // Clearing on every early exit keeps a rejected command from being finalised as if
                // it were interrupted on the next restart.
                this.settings.ClearCurrentCommandConfiguration();

                return commandCloned;
            }

            var command = this.GetCommand(commandCloned);
            if (command == null)
            {
                commandCloned.Status = CommandStatus.Rejected;
                commandCloned.ResultMessage = ManagementAgentResources.CommandFrameworkUnsupportedCommandMessage.FormatString(commandCloned.CommandType);
                commandCloned.ResultDescription = string.Format(CultureInfo.InvariantCulture, ManagementAgentResources.CommandFrameworkUnsupportedCommandDescription, commandCloned.Id, commandCloned.CommandType);
                this.settings.ClearCurrentCommandConfiguration();

                return commandCloned;
            }

            // The output log file is deleted before each run so it holds only this command's
            // output; a failed delete is logged and execution continues.
            this.ClearCommandOutputLog();

            // save the details of the command being executed so we can update
            // it later in the case of commands that restart/upgrade the agent
            this.settings.CurrentCommandId = commandCloned.Id.ToString();
            if (command.QualificationData.ContainsKey(AddInCommandRestartStatusQualificationKey))
            {
                CommandStatus restartStatus;
                // An unparseable value is treated like an absent one, leaving the restart status
                // null, which later means Failed.
                if (Enum.TryParse(command.QualificationData[AddInCommandRestartStatusQualificationKey], out restartStatus))
                {
                    this.settings.CurrentCommandRestartStatus = restartStatus;
                }
                else
                {
                    this.settings.CurrentCommandRestartStatus = null;
                }
            }
            else
            {
                this.settings.CurrentCommandRestartStatus = null;
            }

            ICommandCallback commandWithCallback = null;

            // The wrapper ignores events when the caller passed no callback, so subscribing is
            // always possible.
            EventHandler<CommandCallbackEventArgs> onCallback = delegate(object sender, CommandCallbackEventArgs args)
            {
                if (callback != null)
                {
                    callback(args);
                }
            };

            try
            {
                var context = new ExecutionContext(this.settings.AgentIdentifier, this.settings.AgentCertificate.Thumbprint, this.settings.AgentInformation.InstallDirectory, this.settings.AlternativeEndpoint == null ? default(ManagementEndpoint) : new ManagementEndpoint { Address = this.settings.AlternativeEndpoint.Item1.ToString(), Thumbprint = this.settings.AlternativeEndpoint.Item2 }, this.settings.ManagementEndpoints.Select(e => new ManagementEndpoint { Address = e.Item1.ToString(), Thumbprint = e.Item2 }).ToList());

                // if command type supports callback then subscribe to the callback.
                commandWithCallback = command as ICommandCallback;
                if (commandWithCallback != null)
                {
                    commandWithCallback.OnCallback += onCallback;
                }

                // execute the command
                var result = command.Execute(context, commandCloned.InputParameters);

                // write execution log information
                this.LogCommandResult(commandCloned, result);

                commandCloned.ResultMessage = result.Message;
                if (result.IsSuccessful)
                {
                    // The success text is appended on its own line when the plug-in supplied a
                    // message, otherwise it becomes the whole message.
                    commandCloned.ResultMessage += string.IsNullOrWhiteSpace(commandCloned.ResultMessage) ? ManagementAgentResources.CommandFrameworkCommandSuccessfullyExecutedMessage : Environment.NewLine + ManagementAgentResources.CommandFrameworkCommandSuccessfullyExecutedMessage;
                }
                else
                {
                    foreach (var error in result.Errors)
                    {
                        var dictionaryErrors = new KeyValuePair<string, string>(error.Message, error.TechnicalInformation);

                        // Errors are grouped by code; repeated codes add entries to the same list
                        // rather than replacing them.
                        if (commandCloned.Errors.ContainsKey(error.Code))
                        {
                            commandCloned.Errors[error.Code].Add(dictionaryErrors);
                        }
                        else
                        {
                            commandCloned.Errors.Add(error.Code, new List<object>() { dictionaryErrors });
                        }

                        commandCloned.ResultMessage += ManagementAgentResources.CommandFrameworkResultMessageErrorTemplate.FormatString(
                            string.IsNullOrEmpty(commandCloned.ResultMessage) ? string.Empty : Environment.NewLine,
                            error.Code,
                            error.Message);
                        // A newline separator is added only when both the description so far and
                        // this error's technical information are non-empty, and the "(code)"
                        // prefix appears only when technical information exists.
                        commandCloned.ResultDescription += ManagementAgentResources.CommandFrameworkResultDescriptionErrorTemplate.FormatString(
                            string.IsNullOrEmpty(commandCloned.ResultDescription) || string.IsNullOrEmpty(error.TechnicalInformation) ? string.Empty : Environment.NewLine,
                            string.IsNullOrEmpty(error.TechnicalInformation) ? string.Empty : "({0})".FormatString(error.Code),
                            error.TechnicalInformation);
                    }
                }

                if (!string.IsNullOrWhiteSpace(result.ExecutionOutput))
                {
                   // An explicit executionOutput parameter is overwritten by the result's
                   // execution output, but a later same-named entry in result.Outputs is appended
                   // below it.
                   if (commandCloned.OutputParameters.ContainsKey("executionOutput"))
                    {
                        commandCloned.OutputParameters["executionOutput"] = result.ExecutionOutput;
                    }
                    else
                    {
                        commandCloned.OutputParameters.Add("executionOutput", result.ExecutionOutput);
                    }
                }

                // write results
                foreach (var parameter in result.Outputs)
                {
                    if (commandCloned.OutputParameters.ContainsKey(parameter.Key))
                    {
                        // Duplicate output keys are joined with a newline instead of overwritten;
                        // for example "a" then "b" gives "a" + newline + "b".
                        commandCloned.OutputParameters[parameter.Key] += Environment.NewLine + parameter.Value;
                    }
                    else
                    {
                        commandCloned.OutputParameters.Add(parameter.Key, parameter.Value);
                    }
                }

                commandCloned.Status = result.IsSuccessful ? CommandStatus.Finished : CommandStatus.Failed;
            }
            catch (Exception ex)
            {
                this.loggingService.WriteException(ex);
                commandCloned.Status = CommandStatus.Failed;
                commandCloned.ResultMessage = string.Format(CultureInfo.InvariantCulture, ManagementAgentResources.CommandFrameworkCommandFailedMessage, ex.Message);
                commandCloned.ResultDescription = ex.ToString();
            }

            // doing in here so that if any commands/callbacks restart the agent we have the information we need
            // to check the status after the restart.
            this.settings.ClearCurrentCommandConfiguration();

            return commandCloned;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only an endpoint service that implements IDisposable is released and dropped;
                // the other dependencies are left to whoever supplied them.
                if (this.managementEndpointService is IDisposable)
                {
                    (this.managementEndpointService as IDisposable).Dispose();
                    this.managementEndpointService = null;
                }
            }

            this.disposed = true;
        }

        /// <summary>
        /// Check whether the command is feasible
        /// </summary>
        /// <param name="commandInfo">The command information.</param>
        /// <returns>A value indicating whether the command is feasible.</returns>
        private bool CheckCommandFeasibility(CommandInfo commandInfo)
        {
            // A missing target node id is never feasible; otherwise the match with the agent
            // identifier ignores case.
            var isFeasible = !string.IsNullOrWhiteSpace(commandInfo.TargetNodeId) && string.Compare(commandInfo.TargetNodeId, this.settings.AgentIdentifier, StringComparison.OrdinalIgnoreCase) == 0;

            return isFeasible;
        }

        /// <summary>
        /// Logs the result of the command execution.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="result">The command execution result.</param>
        private void LogCommandResult(CommandInfo command, ICommandResult result)
        {
            if (!string.IsNullOrWhiteSpace(result.ExecutionOutput))
            {
                this.loggingService.WriteTraceFormatted(ManagementAgentResources.CommandFrameworkCommandExecutionOutputFormat, command.Id, command.CommandType, Environment.NewLine, result.ExecutionOutput);
            }

            foreach (var error in result.Errors)
            {
                this.loggingService.WriteDebugFormatted(ManagementAgentResources.CommandFrameworkCommandErrorLogTemplate, error.Message, error.Code, Environment.NewLine, error.TechnicalInformation);
            }
        }

        /// <summary>
        /// Gets a command by its name for a provided name.
        /// </summary>
        /// <typeparam name="T">A type which implements the resultant command interface.</typeparam>
        /// <param name="commandName">Name of the command.</param>
        /// <returns>A command which matches the input name.</returns>
        private T GetCommandByName<T>(string commandName) where T : ICommand
        {
            var command = default(T);

            // When several add-ins share the name, the highest version is activated; names are
            // compared case-sensitively.
            AddInToken addinToken = AddInStore.FindAddIns(typeof(T), pipelinePath, addInsPath)
                .Where(a => a.Name.Equals(commandName))
                .OrderByDescending(a => a.Version).FirstOrDefault();

            if (addinToken != null)
            {
                // An add-in that declares "Isolation" as exactly "NewProcess" runs in a separate
                // process; any other value, or none, loads it in-process.
                if (addinToken.QualificationData[AddInSegmentType.AddIn].ContainsKey("Isolation")
                    && addinToken.QualificationData[AddInSegmentType.AddIn]["Isolation"].Equals("NewProcess", StringComparison.Ordinal))
                {
                    AddInProcess addInProcess = new AddInProcess();
                    command = addinToken.Activate<T>(addInProcess, AddInSecurityLevel.FullTrust);

                    this.loggingService.WriteDebugFormatted(ManagementAgentResources.CommandFrameworkAddInNewProcess, addinToken.Name, addInProcess.ProcessId);
                }
                else
                {
                    command = addinToken.Activate<T>(AddInSecurityLevel.FullTrust);
                }

                // The add-in's qualification data is copied onto the command so
                // ExecuteCommandAsync can read keys such as the restart status; a key already
                // present makes Add throw.
                foreach (var kvp in addinToken.QualificationData[AddInSegmentType.AddIn])
                {
                    command.QualificationData.Add(kvp.Key, kvp.Value);
                }
            }

            return command;
        }

        /// <summary>
        /// Clears the command output log.
        /// </summary>
        private void ClearCommandOutputLog()
        {
            string exceptionMessage;
            string commandExecutionOutput = CommonUtilityHelper.ExtractManagementAgentCommandOutputLogFile();
            if (!CommonUtilityHelper.TryDeleteFile(commandExecutionOutput, out exceptionMessage))
            {
                this.loggingService.WriteDebugFormatted(ManagementAgentResources.UnableToDeleteFile, commandExecutionOutput, exceptionMessage);
            }
        }
    }
}
