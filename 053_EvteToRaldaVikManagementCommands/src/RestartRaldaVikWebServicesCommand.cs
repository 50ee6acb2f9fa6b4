/*
 * Runs an IIS reset with the RestartOption named by the Action parameter, after the same
 * parse-and-validate steps as the manager service command. Messages from IisReset collect in one
 * output builder that is returned as ExecutionOutput.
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
    [AddIn("restart-raldavik-web-services", Version = "7.6.0.16195")]
    public class RestartRaldaVikWebServicesCommand : ICommand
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
                CommandMetadata commandMetadata = MetadataHelper.GetCommandMetadata("restart-raldavik-web-services");

                //parse input parameters
                MetadataHelper.ParseInputParameters(commandMetadata, strongParams,
                                                parameterName => parameters.GetValue(parameterName));

                strongParams.Validate();

                // Parsing ignores case, as in the manager service command, and Validate has
                // already checked the name against the enum.
                RestartOption restartOption = (RestartOption)Enum.Parse(typeof(RestartOption),
                                                   strongParams.Action, true);
                // Unlike the certificate-changed command, no registry deployment check comes
                // before the reset.
                InternetInformationServiceHelper.IisReset(restartOption,
                                            (message) =>
                                            {
                                                output.AppendLine(message);
                                            });

            }
            catch (Exception ex)
            {
                commandResult.AddCommandError(CommandErrorCode.UnexpectedError, ex);
            }
            // Assigned after the catch, so messages from a partial reset are still returned.
            commandResult.ExecutionOutput = output.ToString();
            return commandResult;
        }
    }
}
