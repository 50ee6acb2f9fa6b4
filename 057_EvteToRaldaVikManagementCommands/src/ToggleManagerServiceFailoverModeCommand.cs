/*
 * Enables or disables manager service failover mode. Execute fills and validates
 * ToggleManagerServiceFailoverModeParameters, where the new state is required and must name an
 * enum member. It then calls the matching CommonUtilityHelper method, which writes its progress
 * into a shared builder. That builder's text is returned both as a command message and as
 * execution output, even after a failure.
 */
namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using AddInViews;
    using Utilities;

    /// <summary>
    /// Implementation of the "toggle-manager-service-failover-mode" command
    /// </summary>
    [AddIn("toggle-manager-service-failover-mode", Version = "7.6.0.16195")]
    public class ToggleManagerServiceFailoverModeCommand : ICommand
    {
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="parameters">The command parameters.</param>
        /// <returns>The result of the execution.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "API defines exceptions that can be thrown")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new System.Text.StringBuilder();
            var result = new CommandResult();
            try
            {
                var inputParameters = new ToggleManagerServiceFailoverModeParameters();
                var metadata = MetadataHelper.GetCommandMetadata("toggle-manager-service-failover-mode");
                MetadataHelper.ParseInputParameters(metadata, inputParameters, parameter => parameters.GetValue(parameter));
                inputParameters.Validate();

                // Parsing ignores case and runs only after Validate has required NewState and
                // checked it against the enum.
                var requestedState = (ManagerServiceFailoverModeState)Enum.Parse(typeof(ManagerServiceFailoverModeState), inputParameters.NewState, true);

                // Enable manager service failover mode
                string message;
                // Any value other than Enabled takes the disable path.
                if (requestedState.Equals(ManagerServiceFailoverModeState.Enabled))
                {
                    // Force is passed only when enabling; NodeIsActive is passed for both
                    // directions.
                    CommonUtilityHelper.EnableManagerServiceFailoverMode(inputParameters.NodeIsActive, inputParameters.Force, output);
                    message = Strings.ManagerServiceFailoverModeEnabled;
                }

                // Disable manager service failover mode
                else
                {
                    CommonUtilityHelper.DisableManagerServiceFailoverMode(inputParameters.NodeIsActive, output);
                    message = Strings.ManagerServiceFailoverModeDisabled;
                }

                result.AddCommandMessage(message);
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

            // Runs after the catches, so progress written before an error is still reported; on
            // success it follows the enabled or disabled message.
            result.AddCommandMessage(output.ToString());
            result.ExecutionOutput = output.ToString();
            return result;
        }
    }
}
