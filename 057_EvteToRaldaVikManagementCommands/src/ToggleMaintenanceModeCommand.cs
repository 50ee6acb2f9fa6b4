/*
 * Reads or sets the maintenance-mode state. Execute fills ToggleMaintenanceModeParameters from the
 * raw parameters and validates them. A blank new state means the current state is read from the
 * registry; otherwise the requested state is parsed and applied through CommonUtilityHelper.
 * Either way the status text is added both as a command message and to the execution output, and
 * failures become command errors.
 */
namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using AddInViews;
    using Microsoft.Win32;
    using Utilities;

    /// <summary>
    /// Implementation of the "toggle-raldavik-maintenance-mode" command
    /// </summary>
    [AddIn("toggle-raldavik-maintenance-mode", Version = "7.6.0.16195")]
    public class ToggleMaintenanceModeCommand : ICommand
    {
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="parameters">The command parameters.</param>
        /// <returns>The result of the execution.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "API defines exceptions that can be thrown")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new StringBuilder();
            var result = new CommandResult();
            try
            {
                var inputParameters = new ToggleMaintenanceModeParameters();
                var metadata = MetadataHelper.GetCommandMetadata("toggle-raldavik-maintenance-mode");
                MetadataHelper.ParseInputParameters(metadata, inputParameters, parameter => parameters.GetValue(parameter));
                // Validation allows a blank new state only when status-only was requested; Execute
                // then picks the read path from the blank state alone.
                inputParameters.Validate();

                string message;
                if (string.IsNullOrWhiteSpace(inputParameters.NewState))
                {
                    // Data retrieval
                    int registryValue;
                    // Reads a value of string kind under the local-machine hive into an int
                    // through the helper.
                    CommonUtilityHelper.GetRegistryValue(
                        RegistryHive.LocalMachine,
                        string.Empty,
                        "SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Management Agent",
                        "RaldaVikMaintenanceMode",
                        RegistryValueKind.String,
                        out registryValue);

                    // The cast does no range check; a number with no matching member prints as the
                    // number itself in the message.
                    var state = (MaintenanceModeState)registryValue;
                    message = Strings.MaintenanceModeStatusMessage.FormatString(state.ToString().ToLowerInvariant());
                }
                else
                {
                    // Parsing ignores case and the value was already checked against the enum by
                    // Validate.
                    var requestedState = (MaintenanceModeState)Enum.Parse(typeof(MaintenanceModeState), inputParameters.NewState, true);
                    CommonUtilityHelper.ToggleRaldavikMaintenanceMode(requestedState);
                    // The message reports the requested state, not a value read back after the
                    // change.
                    message = Strings.MaintenanceModeStatusMessage.FormatString(requestedState.ToString().ToLowerInvariant());
                }

                result.AddCommandMessage(message);
                output.AppendLine(message);
            }
            catch (ValidationException validationEx)
            {
                foreach (var validationResult in validationEx.ValidationResults)
                {
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.UnhandledException, ex);
            }

            result.ExecutionOutput = output.ToString();
            return result;
        }
    }
}
