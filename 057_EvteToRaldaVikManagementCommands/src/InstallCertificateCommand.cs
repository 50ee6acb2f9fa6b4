/*
 * Installs a certificate through a pluggable command. Parameters are read according to the
 * command's metadata and passed to CertificateInstaller, whose messages are logged into an output
 * buffer. Unlike the other installation commands, this one resolves no management endpoint from
 * the context, and the installer gets only a single message callback.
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
    [AddIn("install-certificate", Version = "7.6.0.16195")]
    public class InstallCertificateCommand : ICommand
    {

        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new StringBuilder();
            var result = new CommandResult();

            try
            {
                var certificateInstallParameters = new CertificateInstallParameters();
                var metadata = MetadataHelper.GetCommandMetadata("install-certificate");

                MetadataHelper.ParseInputParameters(metadata, certificateInstallParameters, (parameterName) => parameters.GetValue(parameterName));

                CertificateInstaller.Install(certificateInstallParameters, (message) => CommonUtilityHelper.LogCommandOutput(message, "install-certificate", output));
            }
            catch (ValidationException ex)
            {
                // Each validation result becomes a separate error that keeps its status code as an
                // integer, along with its message and technical details.
                foreach (ValidationResult validationResult in ex.ValidationResults)
                {
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (Exception ex)
            {
                // Any other exception becomes one unrecoverable error carrying the exception.
                result.AddCommandError(CommandErrorCode.UnrecoverableCommandException, ex);
            }

            // Output logged before a failure is still returned with the errors.
            result.ExecutionOutput = output.ToString();
            return result;
        }

        #endregion
    }
}
