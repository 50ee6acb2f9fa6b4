/*
 * Installs the log agent without the metadata parsing the other commands use. ParameterHelper
 * copies named entries from the parameter list onto LogInsightAgentInstallParameters, using each
 * property's current value as the default. It then adds the validation flag, folders, a logs path
 * and a trusted management endpoint. The installer's messages go straight into an output buffer,
 * and failures become errors on the returned CommandResult. The other installation commands call
 * ParameterHelper.SetContextParameters on its own for the endpoint step.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    [AddIn("install-log-insight-agent", Version = "7.6.0.16195")]

    public class InstallLogInsightAgentCommand : ICommand
    {
        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new StringBuilder();
            var result = new CommandResult();

            try
            {
                var logInsightAgentInstallParameters = new LogInsightAgentInstallParameters();

                ParameterHelper.SetLogInsightAgentInstallParameters(context, parameters, logInsightAgentInstallParameters);

                // Messages are appended as they are, without the LogCommandOutput formatting the
                // other installation commands apply.
                LogInsightAgentInstaller.Install(logInsightAgentInstallParameters,
                                                 (message) => { output.AppendLine(message); },
                                                 (message) => { output.AppendLine(message); },
                                                 (installer) => { result.AddCommandError(CommandErrorCode.UnrecoverableCommandException, installer.PopupErrorMessage); output.AppendLine(installer.PopupErrorMessage); });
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


    public static class ParameterHelper
    {
        /// <summary>
        /// Basic settings come first. Server and service-account values are then read by literal
        /// key, each falling back to what the property already holds.
        /// </summary>
        public static void SetLogInsightAgentInstallParameters(IExecutionContext context, IList<ICommandParameter> parameters, LogInsightAgentInstallParameters installParameters)
        {
            SetBasicInstallParameters(context, parameters, installParameters);

            installParameters.ServerHost = parameters.GetValue("SERVER_HOST", installParameters.ServerHost);
            installParameters.ServerPort = parameters.GetValue("SERVER_PORT", installParameters.ServerPort);
            installParameters.ServerProtocol = parameters.GetValue("SERVER_PROTOCOL", installParameters.ServerProtocol);
            installParameters.ServiceUserName = parameters.GetValue("SERVICE_USER_NAME", installParameters.ServiceUserName);
            installParameters.ServicePassword = parameters.GetValue("SERVICE_USER_PASSWORD", installParameters.ServicePassword);
        }

        public static void SetBasicInstallParameters(IExecutionContext context, IList<ICommandParameter> parameters, InstallParameters installParameters)
        {
            ParameterHelper.SetRaldaVikCommandParameters(parameters, installParameters);

            // Tries the property's own name first. Only when that lookup yields null does it try
            // the INSTALL_FOLDER key, again defaulting to the current value.
            installParameters.InstallerFolder = parameters.GetValue(installParameters.GetMemberName(x => x.InstallerFolder), installParameters.InstallerFolder)
                                                ?? parameters.GetValue("INSTALL_FOLDER", installParameters.InstallerFolder);
            installParameters.InstallationPath = parameters.GetValue(installParameters.GetMemberName(x => x.InstallationPath), installParameters.InstallationPath)
                                                 ?? parameters.GetValue("INSTALL_LOCATION", installParameters.InstallationPath);

            // Always assigned here, so the logs path comes from the context's install location
            // with a Logs subfolder, never from the parameter list.
            installParameters.InstallLogsFolder = Path.Combine(context.InstallLocation, "Logs");

            ParameterHelper.SetContextParameters(context, installParameters);
        }

        /// <summary>
        /// The lookup throws before anything is assigned, so the address and thumbprint are either
        /// both set from the same endpoint or neither changes.
        /// </summary>
        public static void SetContextParameters(IExecutionContext context, InstallParameters installParameters)
        {
            ManagementEndpoint endpoint = GetFirstAvailableEndpointFromContext(context);
            installParameters.VirtualApplianceManagementInterfaceHost = endpoint.Address;
            installParameters.VirtualApplianceManagementInterfaceThumbprint = endpoint.Thumbprint;
        }

        /// <summary>
        /// When the alternative endpoint has an address, it is the only candidate: if it fails the
        /// trust check, the method throws instead of falling back to the endpoint list. Otherwise
        /// the list is tried in order and the first trusted entry wins. An empty list, or one with
        /// no trusted entry, throws InvalidOperationException.
        /// </summary>
        private static ManagementEndpoint GetFirstAvailableEndpointFromContext(IExecutionContext context)
        {
            if (!string.IsNullOrEmpty(context.AlternativeEndpoint.Address))
            {
                if (ConnectivityValidationHelper.VerifyConnectionIsTrusted(context.AlternativeEndpoint.Address, context.AlternativeEndpoint.Thumbprint).IsSuccessful.Equals(true))
                {
                    return context.AlternativeEndpoint;
                }
                throw new InvalidOperationException(InstallationCommandsStrings.NoValidEndpointsFoundMessage);
            }

            foreach (var endpoint in context.Endpoints)
            {
                if (ConnectivityValidationHelper.VerifyConnectionIsTrusted(endpoint.Address, endpoint.Thumbprint).IsSuccessful.Equals(true))
                {
                    return endpoint;
                }
            }

            throw new InvalidOperationException(InstallationCommandsStrings.NoValidEndpointsFoundMessage);
        }

        private static void SetRaldaVikCommandParameters(IList<ICommandParameter> parameters, RaldaVikCommandParameters commandParameters)
        {
            // IsValidation is read as a boolean, and ValidationMode keeps its current value when
            // the entry is absent.
            commandParameters.ValidationMode = parameters.GetBoolean("IsValidation", commandParameters.ValidationMode);
        }
    }
}
