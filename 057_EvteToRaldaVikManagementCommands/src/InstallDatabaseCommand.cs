/*
 * Runs the "install-db" add-in command by building database install parameters from the command's
 * metadata and the supplied parameter list, filling the rest from the execution context, and
 * passing them to the database installer. Installer messages are gathered into one text buffer,
 * and both installer-reported problems and exceptions become errors on the returned result instead
 * of being rethrown.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Text;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    [AddIn("install-db", Version = "7.6.0.16195")]
    public class InstallDatabaseCommand : ICommand
    {
        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            // Both message callbacks and the error callback append here, so all installer output
            // ends up in one buffer in logging order.
            StringBuilder output = new StringBuilder();
            CommandResult result = new CommandResult();

            try
            {
                DatabaseInstallParameters pars = new DatabaseInstallParameters();

                //Initialize the parameters
                CommandMetadata commandMetadata = MetadataHelper.GetCommandMetadata("install-db");
                // Values are fetched by name through the lambda, so the metadata decides which
                // names are read from the caller's list.
                MetadataHelper.ParseInputParameters(commandMetadata, pars,
                    (parameterName) => parameters.GetValue(parameterName));

                //Set the parameters from the context
                ParameterHelper.SetContextParameters(context, pars);

                //Perform the installation
                DatabaseInstaller.Install(
                    pars,
                    (message) => CommonUtilityHelper.LogCommandOutput(message,
                        "install-db", output),
                    (message) => CommonUtilityHelper.LogCommandOutput(message,
                        "install-db", output),
                    null,
                    (installer) =>
                    {
                        // The popup message is recorded as an error and also logged, so it appears
                        // in both the errors and the output text.
                        result.AddCommandError(CommandErrorCode.Error, installer.PopupErrorMessage);
                        CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage,
                            "install-db", output);
                    });
            }
            catch (ValidationException e)
            {
                // Each validation result becomes its own error, keeping its status code as an int
                // along with the message and technical detail.
                foreach (ValidationResult vr in e.ValidationResults)
                {
                    result.AddCommandError((int)vr.StatusCode, vr.Message, vr.TechnicalInformation);
                }
            }
            catch (Exception e)
            {
                result.AddCommandError(CommandErrorCode.Error, e);
            }

            // This is set after the try/catch, so anything logged before a failure is still
            // returned.
            result.ExecutionOutput = output.ToString();
            return result;
        }

        #endregion
    }

}
