/*
 * Acts on the manager service with the RestartOption named by the Action parameter. Execute parses
 * and validates parameters and parses Action into the enum, ignoring case. It calls
 * ManagerServiceHelper.Restart only when the manager service component's registry key is present;
 * otherwise it writes a not-found line and returns with no error. Helper messages and installer
 * error messages share one output builder, which is returned as ExecutionOutput.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;
using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    [AddIn("restart-raldavik-manager-service", Version = "7.6.0.16195")]
    public class RestartRaldaVikManagerServiceCommand : ICommand
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult commandResult = new CommandResult();
            StringBuilder output = new StringBuilder();
            //get parameters value from parameters list
            try
            {
                RestartCommandParameters strongParams = new RestartCommandParameters();
                CommandMetadata commandMetadata = MetadataHelper.GetCommandMetadata("restart-raldavik-manager-service");

                //parse input parameters
                MetadataHelper.ParseInputParameters(commandMetadata, strongParams,
                                                parameterName => parameters.GetValue(parameterName));

                strongParams.Validate();

                // Passing true makes Enum.Parse ignore case, so "restart" and "RESTART" both give
                // RestartOption.Restart.
                RestartOption restartOption = (RestartOption)Enum.Parse(typeof(RestartOption),
                                                   strongParams.Action, true);

                // Uses the same registry key that the certificate-changed command checks before
                // its own restart.
                if (InstallationHelper.IsComponentDeployed("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\ManagerService"))
                {
                    using (var managerServiceHelper = new ManagerServiceHelper(
                                                        (message) =>
                                                        {
                                                            output.AppendLine(message);
                                                        }))
                    {
                        // No IsActive check or pause comes before this call, so the option given
                        // by the caller is applied as it is, unlike in the certificate-changed
                        // command.
                        managerServiceHelper.Restart(restartOption);
                    }
                }
                else
                {
                    // Only a message is written, not an error, so the result reports success even
                    // though nothing was restarted.
                    output.AppendLine(CertificateManagementStrings.ManagerServceNotFoundMessage);
                }

            }
            catch (ValidationException ve)
            {
                foreach (ValidationResult result in ve.ValidationResults)
                {
                    commandResult.AddCommandError((int)result.StatusCode, result.Message,
                                                    result.TechnicalInformation);
                }
            }
            catch (CommandLineInstallerException cle)
            {
                // The installer message is written into output as well, so it appears in
                // ExecutionOutput beside the helper's messages.
                output.AppendLine(cle.Message);
                commandResult.AddCommandError(CommandErrorCode.UnexpectedError, cle);
            }
            catch (Exception ex)
            {
                commandResult.AddCommandError(CommandErrorCode.UnexpectedError, ex);
            }
            commandResult.ExecutionOutput = output.ToString();
            return commandResult;
        }
    }
}
