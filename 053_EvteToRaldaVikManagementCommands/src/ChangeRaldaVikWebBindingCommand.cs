/*
 * Rebinds the web site to a machine certificate chosen by thumbprint. Execute parses and validates
 * the command's parameters and normalizes the thumbprint. It then looks the thumbprint up in the
 * local machine's personal store and requires exactly one match before passing that certificate
 * and the base address to CertificateManagementLogic.UpdateRaldaVikBinding. Progress messages from
 * that call collect in one StringBuilder that becomes the execution output. Failures are turned
 * into command errors instead of escaping.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using WellaNor.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    /// <summary>
    /// Registers the command under the name "change-raldavik-web-binding", and Execute passes the
    /// same literal name to GetCommandMetadata, so a rename has to touch both places.
    /// </summary>
    [AddIn("change-raldavik-web-binding", Version = "7.6.0.16195")]
    public class ChangeRaldaVikWebBindingCommand : ICommand
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult commandResult = new CommandResult();
            // Created outside the try block, so messages written before a failure still reach
            // ExecutionOutput.
            StringBuilder output = new StringBuilder();

            //get parameters value from parameters list
            try
            {
                ChangeWebBindingParameters strongParams = new ChangeWebBindingParameters();

                CommandMetadata commandMetadata = MetadataHelper.GetCommandMetadata("change-raldavik-web-binding");
                // Values are pulled from the supplied parameter list by name through the lambda,
                // using the metadata loaded just above.
                MetadataHelper.ParseInputParameters(commandMetadata, strongParams,
                                                parameterName => parameters.GetValue(parameterName));

                // A ValidationException raised here is caught by the first catch, which turns each
                // result into its own command error and keeps its status code.
                strongParams.Validate();
                NegativeValidationResultCollection validationErrors = new NegativeValidationResultCollection();
                // Normalizes the input before the store lookup. For example, " AB:CD EF " is
                // trimmed to "AB:CD EF", and removing the colon and space separators gives
                // "ABCDEF".
                string thumbprint = strongParams.CertificateThumbprint.Trim().RemoveSubstrings(":", " ");

                // IIS also added a strange character as the first chracter of the thumbprint
                // when querying for the thumbprint using certutil. To be consistent with how we query and
                // display the thumbprints in VCAC installer, remove this character as and when needed.
                if (thumbprint[0] > 127)
                {
                    thumbprint = thumbprint.Substring(1);
                }

                X509Certificate2Collection certificates =
                    Certificates.GetCertificatesByThumbprint(thumbprint, StoreName.My, StoreLocation.LocalMachine);
                // Both a missing match and an ambiguous match are collected as validation results
                // rather than thrown right away, so they are reported the same way as parameter
                // errors.
                if (certificates == null || certificates.Count == 0)
                {
                    validationErrors.Add(new ValidationResult(ValidationStatusCode.ValidationExecutionFailed,
                    string.Format(global::System.Globalization.CultureInfo.InvariantCulture,
                    CertificateManagementStrings.CertificateNotFound, thumbprint)));
                }
                else if (certificates.Count > 1)
                {
                    validationErrors.Add(new ValidationResult(ValidationStatusCode.ValidationExecutionFailed,
                        string.Format(global::System.Globalization.CultureInfo.InvariantCulture,
                        CertificateManagementStrings.MultipleCertificatesMatchThumbprint, thumbprint)));
                }

                if (validationErrors.Count > 0)
                {
                    // Thrown inside the try block on purpose, so the ValidationException catch
                    // below reports the lookup errors.
                    throw new ValidationException(validationErrors);
                }

                // Execution reaches this line only when exactly one certificate matched.
                X509Certificate2 certificate = certificates[0];
                // The callback appends each progress message as a separate line of output.
                CertificateManagementLogic.UpdateRaldaVikBinding(certificate,
                            strongParams.RaldaVikWebBaseAddress,
                            (message) =>
                            {
                                output.AppendLine(message);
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
            catch (Exception ex)
            {
                // Every other exception, including any from UpdateRaldaVikBinding, becomes a
                // single UnexpectedError.
                commandResult.AddCommandError(CommandErrorCode.UnexpectedError, ex);
            }
            // Assigned after both catches, so collected messages are returned on success and on
            // failure alike.
            commandResult.ExecutionOutput = output.ToString();

            return commandResult;
        }
    }
}
