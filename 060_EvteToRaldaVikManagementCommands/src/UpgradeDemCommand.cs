/*
 * Runs a DEM upgrade as a command add-in: it parses the "upgrade-dem" parameters, applies context
 * values, validates them, then runs DemUpgradeV2. Four notification delegates and a progress
 * handler all write into one shared StringBuilder, and the error and failure delegates also record
 * errors on the shared CommandResult. Progress is forwarded to OnCallback subscribers. Defining
 * CODE_ANALYSIS keeps the SuppressMessage attributes below, since that attribute is conditional on
 * this symbol.
 */
#define CODE_ANALYSIS
namespace EvteTo.RaldaVik.Management.Commands.Upgrade
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Text;
    using System.Diagnostics.CodeAnalysis;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Upgrade.Common;
    using EvteTo.RaldaVik.Utilities;

    [AddIn("upgrade-dem", Version = "7.6.0.16195")]
    public class UpgradeDemCommand : ICommandCallback
    {
        /// <summary>
        /// Raised from the progress handler with the percentage and formatted message, and only
        /// when a subscriber exists.
        /// </summary>
        public event EventHandler<CommandCallbackEventArgs> OnCallback;

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new StringBuilder();
            CommandResult result = new CommandResult();
            try
            {
                DemUpgradeParameters upgradeParameters = new DemUpgradeParameters();
                CommandMetadata metadata = MetadataHelper.GetCommandMetadata("upgrade-dem");
                // Each parameter named in the command metadata is looked up by name in the
                // caller's list through the lambda.
                MetadataHelper.ParseInputParameters(metadata, upgradeParameters, parameterName => parameters.GetValue(parameterName));

                // Runs after parsing and before Validate, so whatever it sets on the parameters is
                // checked too.
                ParameterHelper.SetContextParameters(context, upgradeParameters);

                // User and debugger messages both land in the same output buffer, with nothing to
                // tell them apart.
                var notifyUser = new NotifyUserEventHandler(
                        message =>
                        {
                            CommonUtilityHelper.LogCommandOutput(message, "upgrade-dem", output);
                        });

                var notifyDebugger = new NotifyDebuggerEventHandler(
                    message =>
                    {
                        CommonUtilityHelper.LogCommandOutput(message, "upgrade-dem", output);
                    });

                // An error message becomes an UnknownError on the result and also appears in the
                // output, so failure is reported without an exception.
                var notifyError = new NotifyInstallErrorEventHandler(
                    message =>
                    {
                        result.AddCommandError(CommandErrorCode.UnknownError, message);
                        CommonUtilityHelper.LogCommandOutput(message, "upgrade-dem", output);
                    });

                // The installer's PopupErrorMessage serves as both the error text and the logged
                // line.
                var notifyFailure = new NotifyInstallationFailedEventHandler(
                    installer =>
                    {
                        result.AddCommandError(CommandErrorCode.UnknownError, installer.PopupErrorMessage);
                        CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage, "upgrade-dem", output);
                    });

                // As the upgrades of 061 do: the mode is told before Validate, and a validation-mode run
                // stops after checking the parameters.
                if (upgradeParameters.ValidationMode)
                {
                    notifyUser.Call(Strings.ValidationModeMessage);
                }

                // If this throws a ValidationException, the catch below turns each validation
                // result into its own error.
                upgradeParameters.Validate();

                if (upgradeParameters.ValidationMode)
                {
                    result.ExecutionOutput = output.ToString();
                    return result;
                }

                // The upgrader is disposed when the block ends, even if Run throws.
                using (var upgrader = new DemUpgradeV2(upgradeParameters, notifyUser, notifyDebugger, notifyError, notifyFailure))
                {                  
                    // Attached before Run so that every progress event raised during the run is
                    // logged.
                    upgrader.OnProgressChanged += (sender, args) =>
                    {
                        var progressMessage = CommonStrings.ProgressProcessingMessage.FormatString(
                            args.Step, args.IsCompleted ? "completed" : "failed", args.Percentage);

                        CommonUtilityHelper.LogCommandOutput(progressMessage, "upgrade-dem", output);

                        if (OnCallback != null)
                        {
                            OnCallback(
                                this,
                                new CommandCallbackEventArgs()
                                {
                                    Progress = args.Percentage,
                                    Message = progressMessage
                                });
                        }
                    };

                    upgrader.Run();
                }
            }
            catch (ValidationException ex)
            {
                foreach (var validationResult in ex.ValidationResults)
                {
                    // The status code is cast to int and used as the error code, with the
                    // technical information kept alongside.
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.UnknownError, ex);
            }

            // Reached after a normal run or a caught exception, so messages logged before a
            // failure are kept in the output.
            result.ExecutionOutput = output.ToString();
            return result;
        }
    }
}
