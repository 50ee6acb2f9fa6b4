/*
 * Passes the trusted thumbprints to CertificateManagementLogic.ReinitiateTrustWithAppliance after
 * parsing, validating and stripping separators. Each progress message goes through
 * CommonUtilityHelper.LogCommandOutput into one shared output builder. Validation failures become
 * one error per result. A CommandLineInstallerException is both written to output and recorded as
 * an UnexpectedError, and any other exception becomes an UnexpectedError.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;
using EvteTo.RaldaVik.Installation.Common;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    [AddIn("reinitiate-trust-with-appliance", Version = "7.6.0.16195")]
    public class ReinitiateTrustWithApplianceCommand : ICommand
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult commandResult = new CommandResult();
            StringBuilder output = new StringBuilder();
            //get parameters value from parameters list
            try
            {
                ReinitiateTrustParameters strongParams = new ReinitiateTrustParameters();
                CommandMetadata commandMetadata = MetadataHelper.GetCommandMetadata("reinitiate-trust-with-appliance");

                //parse input parameters
                MetadataHelper.ParseInputParameters(commandMetadata, strongParams,
                                            parameterName => parameters.GetValue(parameterName));

                strongParams.Validate();

                // Unlike the web-binding command, the value is not trimmed and no leading
                // character is dropped; only the colon and space separators are removed from the
                // whole string.
                string trustedThumbprintStr = strongParams.TrustedThumbprints.RemoveSubstrings(":", " ");

                CertificateManagementLogic.ReinitiateTrustWithAppliance(trustedThumbprintStr,
                        (message) =>
                        {
                            // Each message is handed to LogCommandOutput together with the command
                            // name and the shared output builder.
                            CommonUtilityHelper.LogCommandOutput(message, "reinitiate-trust-with-appliance", output);
                        });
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
                // The installer message is written into output as well as into the error, so it
                // also appears in ExecutionOutput.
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
