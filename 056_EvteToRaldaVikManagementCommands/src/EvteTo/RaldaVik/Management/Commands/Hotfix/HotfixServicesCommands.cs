/*
 * Turns a restart request for one group of installed services into a structured command result.
 * Each add-in command reads its ACTION parameter, checks that it is present and names a
 * RestartOption member, and parses it. It then passes the option and a shared StringBuilder to the
 * matching HotfixServicesHelper method, which writes progress lines into that buffer. Every
 * failure is caught and recorded as command errors rather than thrown. The buffered text always
 * becomes ExecutionOutput, so a partial run still reports what it did.
 */
namespace EvteTo.RaldaVik.Management.Commands.Hotfix
{
    using System;
    using System.AddIn;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;
    using EvteTo.RaldaVik.Utilities;
    using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;

    /// <summary>
    /// Exposed to the add-in pipeline as agent-services-action; it applies the requested restart
    /// action to every installed agent component's service.
    /// </summary>
    [AddIn("agent-services-action", Version = "0.0.0.0")]
    public class ProxyAgentsServicesCommand : ICommand
    {
        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            // Created outside the try so that the helper's progress lines written before a failure
            // still reach ExecutionOutput.
            StringBuilder output = new StringBuilder();
            CommandResult cResult = new CommandResult();

            try
            {
                // ACTION carries the RestartOption member name as text, for example the name of
                // one of that enum's members.
                string restartOption = parameters.GetValue("ACTION");

                NegativeValidationResultCollection parameterValidationResults = new NegativeValidationResultCollection();
                // Both checks run before anything is parsed, so a missing value and a wrong value
                // are reported together as separate command errors.
                parameterValidationResults.Add(ParameterValidationHelper.VerifyRequiredParameter("ACTION", restartOption));
                parameterValidationResults.Add(ParameterValidationHelper.VerifyEnumValue(typeof(RestartOption), restartOption));

                // Any entry left in the collection stops the command here, before any service is
                // touched.
                if (parameterValidationResults.Count > 0)
                {
                    throw new ValidationException(parameterValidationResults);
                }

                RestartOption restartOp;
                // Enum.TryParse is case-sensitive and also accepts numeric text, so it is the
                // final gate on top of VerifyEnumValue; a failure here lands in the general catch
                // as ExecutionFailed.
                if (!Enum.TryParse<RestartOption>(restartOption, out restartOp))
                {
                    throw new ArgumentException(HotixInstallStrings.InvalidParameter.FormatString(restartOption));
                }

                // Restarts every matching service in turn and appends each service's messages to
                // output.
                HotfixServicesHelper.AgentServicesOperation(restartOp, output);
            }
            catch (ValidationException validation)
            {
                // Each validation result becomes its own command error and keeps its own status
                // code, instead of being collapsed into ExecutionFailed.
                foreach (ValidationResult result in validation.ValidationResults)
                {
                    cResult.AddCommandError((int)result.StatusCode, result.Message, result.TechnicalInformation);
                }
            }
            catch (CommandLineInstallerException customEx)
            {
                // Only this exception type also copies its message into the visible output, next
                // to the error entry.
                output.AppendLine(customEx.Message);
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, customEx);
            }
            catch (Exception e)
            {
                // Any other exception, including the ArgumentException from a failed parse, is
                // recorded without adding text to output.
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            // Runs on both the success and failure paths, so the caller always gets whatever the
            // helper managed to log.
            cResult.ExecutionOutput = output.ToString();
            return cResult;
        }
    }

    /// <summary>
    /// Same flow as the agent command, registered as dem-services-action, acting on both DEM worker
    /// and DEM orchestrator services.
    /// </summary>
    [AddIn("dem-services-action", Version = "0.0.0.0")]
    public class DEMServicesCommand : ICommand
    {
        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            StringBuilder output = new StringBuilder();
            CommandResult cResult = new CommandResult();

            try
            {
                string restartOption = parameters.GetValue("ACTION");

                NegativeValidationResultCollection parameterValidationResults = new NegativeValidationResultCollection();
                parameterValidationResults.Add(ParameterValidationHelper.VerifyRequiredParameter("ACTION", restartOption));
                parameterValidationResults.Add(ParameterValidationHelper.VerifyEnumValue(typeof(RestartOption), restartOption));

                if (parameterValidationResults.Count > 0)
                {
                    throw new ValidationException(parameterValidationResults);
                }

                RestartOption restartOp;
                if (!Enum.TryParse<RestartOption>(restartOption, out restartOp))
                {
                    throw new ArgumentException(HotixInstallStrings.InvalidParameter.FormatString(restartOption));
                }

                // Builds one service name per DEM component from its role and name, then restarts
                // each service in turn.
                HotfixServicesHelper.DemServicesOperation(restartOp, output);
            }
            catch (ValidationException validation)
            {
                foreach (ValidationResult result in validation.ValidationResults)
                {
                    cResult.AddCommandError((int)result.StatusCode, result.Message, result.TechnicalInformation);
                }
            }
            catch (CommandLineInstallerException customEx)
            {
                output.AppendLine(customEx.Message);
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, customEx);
            }
            catch (Exception e)
            {
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            cResult.ExecutionOutput = output.ToString();
            return cResult;
        }
    }

    /// <summary>
    /// Same flow again, registered as manager-services-action, acting on installed manager service
    /// components.
    /// </summary>
    [AddIn("manager-services-action", Version = "0.0.0.0")]
    public class ManagerServicesCommand : ICommand
    {
        /// <summary>
        /// Gets or sets the context provided from the pipeline that needs to be executed.
        /// </summary>
        /// <returns>The command result.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Command must catch all exceptions and report problems via Result Output and Command Error Collection.")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            StringBuilder output = new StringBuilder();
            CommandResult cResult = new CommandResult();

            try
            {
                string restartOption = parameters.GetValue("ACTION");

                NegativeValidationResultCollection parameterValidationResults = new NegativeValidationResultCollection();
                parameterValidationResults.Add(ParameterValidationHelper.VerifyRequiredParameter("ACTION", restartOption));
                parameterValidationResults.Add(ParameterValidationHelper.VerifyEnumValue(typeof(RestartOption), restartOption));

                if (parameterValidationResults.Count > 0)
                {
                    throw new ValidationException(parameterValidationResults);
                }

                RestartOption restartOp;
                if (!Enum.TryParse<RestartOption>(restartOption, out restartOp))
                {
                    throw new ArgumentException(HotixInstallStrings.InvalidParameter.FormatString(restartOption));
                }

                // Each manager component found leads to one restart of the fixed manager service
                // name.
                HotfixServicesHelper.ManagerServiceOperation(restartOp, output);
            }
            catch (ValidationException validation)
            {
                foreach (ValidationResult result in validation.ValidationResults)
                {
                    cResult.AddCommandError((int)result.StatusCode, result.Message, result.TechnicalInformation);
                }
            }
            catch (CommandLineInstallerException customEx)
            {
                output.AppendLine(customEx.Message);
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, customEx);
            }
            catch (Exception e)
            {
                cResult.AddCommandError(CommandErrorCode.ExecutionFailed, e);
            }

            cResult.ExecutionOutput = output.ToString();
            return cResult;
        }
    }
}
