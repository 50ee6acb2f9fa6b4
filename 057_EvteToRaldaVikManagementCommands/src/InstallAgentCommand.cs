/*
 * Runs the agent installation as a pluggable command. It fills an AgentInstallParameters object
 * from the caller's parameter list according to the command's metadata, adds a trusted management
 * endpoint taken from the execution context, then hands the object to AgentInstaller with
 * callbacks that write into one shared output buffer. Validation failures, installer-reported
 * errors and any other exception raised inside the try are collected on the CommandResult, and the
 * buffered output is attached on every path.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    [AddIn("install-agent", Version = "7.6.0.16195")]

    public class InstallAgentCommand : ICommand
    {
        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            // All three installer callbacks share this buffer, so messages gathered before a
            // failure are still returned.
            var output = new StringBuilder();
            var result = new CommandResult();

            try
            {
                var agentInstallParameters = new AgentInstallParameters();
                var metadata = MetadataHelper.GetCommandMetadata("install-agent");

                MetadataHelper.ParseInputParameters(metadata, agentInstallParameters, (parameterName) => parameters.GetValue(parameterName));

                // This must follow parsing. It throws InvalidOperationException when no endpoint
                // is trusted, and the general catch turns that into an unrecoverable error.
                ParameterHelper.SetContextParameters(context, agentInstallParameters);

                AgentInstaller.Install(agentInstallParameters,
                                       (message) => CommonUtilityHelper.LogCommandOutput(message, "install-agent", output),
                                       (message) => CommonUtilityHelper.LogCommandOutput(message, "install-agent", output),
                                       (installer) => { result.AddCommandError(CommandErrorCode.UnrecoverableCommandException, installer.PopupErrorMessage); CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage, "install-agent", output); });
            }
            catch (ValidationException ex)
            {
                // Each validation result becomes its own error, so several problems are reported
                // together.
                foreach (ValidationResult validationResult in ex.ValidationResults)
                {
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.UnrecoverableCommandException, ex);
            }

            result.ExecutionOutput = output.ToString();
            return result;
        }

        #endregion
    }
}
