/*
 * Runs the upgrade-agent command. It fills an AgentUpgradeParameters object from the caller's
 * parameter list using the command metadata, and points it at a management endpoint that
 * ParameterHelper chooses by trust check. It then validates the parameters and runs
 * AgentUpgradeV2. All feedback goes through four delegates that write to one shared StringBuilder,
 * and the two error delegates also add errors to one shared CommandResult. Both are returned
 * together, with the output attached. Progress events are logged and also passed on to OnCallback
 * subscribers. Both catch clauses turn exceptions into command errors instead of rethrowing them.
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
    /// The command handler of the upgrade-agent command.
    /// </summary>
    [AddIn("upgrade-agent", Version = "7.6.0.16195")]
    public class UpgradeAgentCommand : ICommandCallback, ICommand
    {
        /// <summary>
        /// Event that is invoked to send feedback to the user.
        /// </summary>
        public event EventHandler<CommandCallbackEventArgs> OnCallback;

        /// <summary>
        /// Handles the upgrade-agent command.
        /// </summary>
        /// <param name="context">The command context.</param>
        /// <param name="parameters">The input parameters.</param>
        /// <returns>The command output.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            // The lambdas below capture output and result, so every message and error from the run
            // lands in these two objects.
            StringBuilder output = new StringBuilder();
            CommandResult result = new CommandResult();

            try
            {
                AgentUpgradeParameters command = new AgentUpgradeParameters();

                CommandMetadata commandMetadata = MetadataHelper.GetCommandMetadata("upgrade-agent");

                // Values are pulled by name through the callback, so the command metadata decides
                // which names are looked up in the caller's list.
                MetadataHelper.ParseInputParameters(commandMetadata, command, (parameterName) => { return parameters.GetValue(parameterName); });

                // Set parameters that are common for all commands
                ParameterHelper.SetContextParameters(context, command);

                // The user and debugger messages are logged the same way, so both kinds end up
                // mixed in the returned output.
                NotifyUserEventHandler notifyUserEvent = (message) => 
                {
                    CommonUtilityHelper.LogCommandOutput(message, "upgrade-agent", output); 
                };

                NotifyDebuggerEventHandler notifyDebugger = (message) => 
                {
                    CommonUtilityHelper.LogCommandOutput(message, "upgrade-agent", output); 
                };

                // The delegate records a GenericError but does not throw, so reporting an error
                // here does not by itself end the run.
                NotifyInstallErrorEventHandler notifyError = (string message) => 
                {
                    result.AddCommandError(CommandErrorCode.GenericError, message);
                    CommonUtilityHelper.LogCommandOutput(message, "upgrade-agent", output);
                };

                // The installer's PopupErrorMessage is used both as the error text and as the log
                // line.
                NotifyInstallationFailedEventHandler notifyInstallationFailed = (CommandLineInstallerBaseClass installer) => 
                {
                    result.AddCommandError(CommandErrorCode.GenericError, installer.PopupErrorMessage);
                    CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage, "upgrade-agent", output);
                };

                // As the upgrades of 061 do: the mode is told before Validate, and a validation-mode run
                // stops after checking the parameters.
                if (command.ValidationMode)
                {
                    notifyUserEvent.Call(Strings.ValidationModeMessage);
                }

                // A failure thrown here leaves through the catch blocks below, so the upgrade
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
                using (var upgradeProcessor = new AgentUpgradeV2(command, notifyUserEvent, notifyDebugger, notifyError, notifyInstallationFailed))
                {
                    upgradeProcessor.OnProgressChanged += (sender, args) =>
                    {
                        // The arguments go in the order step, status word, percentage; for
                        // example, a step with IsCompleted false at 40 percent is formatted with
                        // "failed" and 40.
                        string progressMessage = CommonStrings.ProgressProcessingMessage.FormatString(args.Step, args.IsCompleted ? "completed" : "failed", args.Percentage);
                        CommonUtilityHelper.LogCommandOutput(progressMessage, "upgrade-agent", output);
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
            catch (Exception ex)
            {
                // Anything else becomes a generic error. This includes the
                // InvalidOperationException that ParameterHelper throws when no endpoint passes
                // the trust check.
                result.AddCommandError(CommandErrorCode.GenericError, ex);
            }

            // The output is attached after a failure too, so messages logged before the exception
            // are kept.
            result.ExecutionOutput = output.ToString();
            return result;
        }
    }
}
