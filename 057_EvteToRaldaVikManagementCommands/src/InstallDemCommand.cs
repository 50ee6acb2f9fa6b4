/*
 * Runs the install-dem command. Parameters parsed from the caller's list through metadata are
 * completed with a trusted management endpoint from the context. They are then passed to
 * DemInstaller together with two logging callbacks and an error callback. Failures inside the try
 * are reported as errors on the returned CommandResult, not rethrown, and the collected output is
 * attached either way.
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
    [AddIn("install-dem", Version = "7.6.0.16195")]
    public class InstallDemCommand : ICommand
    {
        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new StringBuilder();
            var result = new CommandResult();

            try
            {
                var demInstallParameters = new DemInstallParameters();
                var metadata = MetadataHelper.GetCommandMetadata("install-dem");

                MetadataHelper.ParseInputParameters(metadata, demInstallParameters, (parameterName) => parameters.GetValue(parameterName));

                // Endpoint resolution runs after parsing and before installing. If no endpoint is
                // trusted, its InvalidOperationException lands in the general catch.
                ParameterHelper.SetContextParameters(context, demInstallParameters);

                DemInstaller.Install(demInstallParameters,
                                     (message) => CommonUtilityHelper.LogCommandOutput(message, "install-dem", output),
                                     (message) => CommonUtilityHelper.LogCommandOutput(message, "install-dem", output),
                                     (installer) => { result.AddCommandError(CommandErrorCode.UnrecoverableCommandException, installer.PopupErrorMessage); CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage, "install-dem", output); });
            }
            catch (ValidationException ex)
            {
                foreach (ValidationResult validationResult in ex.ValidationResults)
                {
                    // The status code is cast to int to serve as the error code, keeping
                    // validation failures distinct from the unrecoverable code used below.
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
