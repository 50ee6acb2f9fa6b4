/*
 * Runs the upgrade-server command. It uses the same steps as the agent command: it parses
 * ServerUpgradeParameters from the caller's list through the metadata, selects a trusted
 * management endpoint, validates, and runs ServerUpgradeV2. The four notification delegates write
 * to one shared StringBuilder and CommandResult, and progress is logged and forwarded to
 * OnCallback. An extra catch clause maps UpgradeFailedException codes for restart and revert cases
 * to specific command error codes. In those cases it also adds an explanatory message to the
 * result and the output. Other exceptions become generic errors, and the collected output is
 * returned with the result in each case.
 */
namespace EvteTo.RaldaVik.Management.Commands.Upgrade
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Upgrade.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// The command handler of the upgrade-server command.
    /// </summary>
    [AddIn("upgrade-server", Version = "7.6.0.16195")]
    public class UpgradeServerCommand : ICommandCallback, ICommand
    {
        /// <summary>
        /// Event that is invoked to send feedback to the user.
        /// </summary>
        public event EventHandler<CommandCallbackEventArgs> OnCallback;

        /// <summary>
        /// Handles the upgrade-server command.
        /// </summary>
        /// <param name="context">The command context.</param>
        /// <param name="parameters">The input parameters.</param>
        /// <returns>The command output.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            // The lambdas below capture output and result, so all messages and errors of the run
            // collect here.
            StringBuilder output = new StringBuilder();
            CommandResult result = new CommandResult();

            try
            {
                ServerUpgradeParameters command = new ServerUpgradeParameters();

                CommandMetadata commandMetadata = MetadataHelper.GetCommandMetadata("upgrade-server");

                // Values are looked up by name through the callback, so the command metadata
                // decides which entries of the caller's list are read.
                MetadataHelper.ParseInputParameters(commandMetadata, command, (parameterName) => { return parameters.GetValue(parameterName); });

                // Set parameters that are common for all commands
                ParameterHelper.SetContextParameters(context, command);

                // User and debugger messages are logged identically, so the returned output does
                // not separate them.
                NotifyUserEventHandler notifyUserEvent = (message) => 
                {
                    CommonUtilityHelper.LogCommandOutput(message, "upgrade-server", output); 
                };

                NotifyDebuggerEventHandler notifyDebugger = (message) => 
                {
                    CommonUtilityHelper.LogCommandOutput(message, "upgrade-server", output); 
                };

                // The delegate records a GenericError but does not throw, so reporting an error
                // here does not by itself end the run.
                NotifyInstallErrorEventHandler notifyError = (string message) => 
                {
                    result.AddCommandError(CommandErrorCode.GenericError, message);
                    CommonUtilityHelper.LogCommandOutput(message, "upgrade-server", output);
                };

                NotifyInstallationFailedEventHandler notifyInstallationFailed = (CommandLineInstallerBaseClass installer) => 
                {
                    result.AddCommandError(CommandErrorCode.GenericError, installer.PopupErrorMessage);
                    CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage, "upgrade-server", output);
                };

                // As the upgrades of 061 do: the mode is told before Validate, and a validation-mode run
                // stops after checking the parameters.
                if (command.ValidationMode)
                {
                    notifyUserEvent.Call(Strings.ValidationModeMessage);
                }

                // A failure thrown here goes to the catch blocks below, so the server upgrade
                // processor is never created.
                command.Validate();

                // In validation mode the command returns with only the messages logged so far.
                if (command.ValidationMode)
                {
                    result.ExecutionOutput = output.ToString();
                    return result;
                }

                // The using block disposes the processor even when Run throws, before control
                // reaches the catch blocks.
                using (var upgradeProcessor = new ServerUpgradeV2(command, notifyUserEvent, notifyDebugger, notifyError, notifyInstallationFailed))
                {
                    upgradeProcessor.OnProgressChanged += (sender, args) =>
                    {
                        // The arguments go in the order step, status word, percentage; for
                        // example, a completed step at 75 percent is formatted with "completed"
                        // and 75.
                        string progressMessage = CommonStrings.ProgressProcessingMessage.FormatString(args.Step, args.IsCompleted ? "completed" : "failed", args.Percentage);
                        CommonUtilityHelper.LogCommandOutput(progressMessage, "upgrade-server", output);
                        // An event with no subscribers is null, so without this check the call
                        // would throw NullReferenceException.
                        if (this.OnCallback != null)
                        {
                            this.OnCallback(this, new CommandCallbackEventArgs() { Progress = args.Percentage, Message = progressMessage });
                        }
                    };

                    upgradeProcessor.Run();
                }
            }
            catch (ValidationException ex)
            {
                foreach (var validationResult in ex.ValidationResults)
                {
                    // Each validation result becomes its own error, with its status code cast to
                    // int as the error code.
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (UpgradeFailedException ex)
            {
                // These are the defaults. An upgrade error code other than the three checked below
                // stays GenericError and adds no extra message.
                var errorCode = CommandErrorCode.GenericError;
                var additionalMessage = string.Empty;

                // A MachineNeedsRestart failure maps to MachineNeedsReboot and adds the restart
                // message.
                if (ex.ErrorCode == UpgradeErrorCode.MachineNeedsRestart)
                {
                    additionalMessage = CommonStrings.UpgradeFailedMachineNeedsRestartMessage;
                    errorCode = CommandErrorCode.MachineNeedsReboot;
                }
                
                if (ex.ErrorCode == UpgradeErrorCode.MachineNeedsRevert)
                {
                    additionalMessage = CommonStrings.UpgradeFailedMachineNeedsRevertMessage;
                    errorCode = CommandErrorCode.MachineNeedsRevert;
                }

                // The primary-node case joins the revert message and the primary web node message
                // directly, with no separator, and reports PrimaryNodeNeedsRevert.
                if (ex.ErrorCode == UpgradeErrorCode.PrimaryMachineNeedsRevert)
                {
                    additionalMessage = CommonStrings.UpgradeFailedMachineNeedsRevertMessage + CommonStrings.PrimaryWebNodeNeedsToBeRevertedMessage;
                    errorCode = CommandErrorCode.PrimaryNodeNeedsRevert;
                }
                
                // The extra message is added to the result's messages and to the output, so it is
                // logged ahead of the error recorded next.
                if (!string.IsNullOrWhiteSpace(additionalMessage))
                {
                    result.AddCommandMessage(additionalMessage);
                    CommonUtilityHelper.LogCommandOutput(additionalMessage, "upgrade-server", output);
                }

                // The exception goes in with the chosen code, so the specific reboot or revert
                // code reaches the caller.
                result.AddCommandError(errorCode, ex);
            }
            catch (Exception ex)
            {
                // Anything else becomes a generic error. This includes the
                // InvalidOperationException from endpoint selection when no endpoint is trusted.
                result.AddCommandError(CommandErrorCode.GenericError, ex);
            }

            // The output is attached after any failure too, so messages logged before the
            // exception are kept.
            result.ExecutionOutput = output.ToString();
            return result;
        }
    }
}
