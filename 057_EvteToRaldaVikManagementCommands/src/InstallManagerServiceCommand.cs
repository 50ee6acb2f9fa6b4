/*
 * Installs the manager service and, unless running in validation mode, can start it afterwards.
 * Parameters are parsed through metadata and given a trusted endpoint, then
 * ManagerServiceInstaller runs with logging and error callbacks. If
 * ManagerServiceStartAutomatically is set, a ManagerServiceHelper then waits up to the start
 * timeout for the service and reports success. Exceptions from any of these steps become errors on
 * the CommandResult, returned together with the gathered output.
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
    [AddIn("install-manager-service", Version = "7.6.0.16195")]
    public class InstallManagerServiceCommand : ICommand
    {
        /// <summary>
        /// Passed to EnsureManagerServiceIsStarted as the longest wait for the service to start.
        /// </summary>
        private static readonly TimeSpan ManagerServiceStartTimeout = TimeSpan.FromMinutes(30);

        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new StringBuilder();
            var result = new CommandResult();

            try
            {
                var managerServiceInstallParameters = new ManagerServiceInstallParameters();
                var metadata = MetadataHelper.GetCommandMetadata("install-manager-service");

                MetadataHelper.ParseInputParameters(metadata, managerServiceInstallParameters, (parameterName) => parameters.GetValue(parameterName));

                ParameterHelper.SetContextParameters(context, managerServiceInstallParameters);

                ManagerServiceInstaller.Install(
                                        managerServiceInstallParameters,
                                        message => CommonUtilityHelper.LogCommandOutput(message, "install-manager-service", output),
                                        message => CommonUtilityHelper.LogCommandOutput(message, "install-manager-service", output),
                                        (NotifyRepoutilCallsCountEventHandler)null,
                                        installer =>
                                        {
                                            result.AddCommandError(CommandErrorCode.UnrecoverableCommandException, installer.PopupErrorMessage);
                                            CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage, "install-manager-service", output);
                                        });

                // The error callback records a failure without throwing, so control can reach this
                // step even after an installer error. Only validation mode or a cleared start flag
                // skips it.
                if (!managerServiceInstallParameters.ValidationMode)
                {
                    if (managerServiceInstallParameters.ManagerServiceStartAutomatically)
                    {
                        // The using block disposes the helper once the wait finishes or throws.
                        // The helper's own messages go directly into the output.
                        using (var managerServiceHelper = new ManagerServiceHelper(
                                                            message => output.AppendLine(message)))
                        {
                            managerServiceHelper.EnsureManagerServiceIsStarted(ManagerServiceStartTimeout);
                            // This is written only after EnsureManagerServiceIsStarted returns, so
                            // an exception from the wait leaves no success line.
                            output.AppendLine(EvteTo.RaldaVik.Utilities.Strings.SuccessfullyStartedServiceMessage.FormatString("EvteTo vCloud Automation Center Service"));
                        }
                    }
                }
            }
            catch (ValidationException ex)
            {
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
