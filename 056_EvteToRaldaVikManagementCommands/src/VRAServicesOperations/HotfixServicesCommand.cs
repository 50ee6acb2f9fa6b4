/*
 * Reads a restart action parameter, checks it against the RestartOption enum, and then applies it
 * to the agent, Dem and manager services in that order through HotfixServicesHelper. Text those
 * helper calls append goes into one shared StringBuilder, which becomes the result's output
 * whether or not an error was caught. Each validation failure becomes its own command error, and
 * any other exception becomes a single general error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;
using EvteTo.RaldaVik.Utilities;
using EvteTo.RaldaVik.Installation.Common;
using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;

namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    /// <summary>
    /// This class provides operations on Raldavik services.
    /// Means start/stop/getstaus
    /// </summary>
    [System.AddIn.AddIn("vra-services-action", Version = "0.0.0.0")]
    public class HotfixServicesCommand : ICommand
    {
        /// <summary>
        /// Execute method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            StringBuilder executionOutput = new StringBuilder();
            CommandResult result = new CommandResult();
            try
            {
                string restartOption = parameters.GetValue(HotfixInstallerConstants.RestartRaldaVikAction);

                #region Validate Input

                var validationResultCollection = new NegativeValidationResultCollection();
                // Both checks are collected before anything is thrown, so a missing value and a
                // value outside the enum are reported together.
                validationResultCollection.Add(ParameterValidationHelper.VerifyRequiredParameter(HotfixInstallerConstants.RestartRaldaVikAction, restartOption));
                validationResultCollection.Add(ParameterValidationHelper.VerifyEnumValue(typeof(RestartOption), restartOption));

                if (validationResultCollection.Count > 0)
                {
                    throw new ValidationException(validationResultCollection);
                }

                RestartOption option;
                // This parse also produces the typed option needed below; if it fails, an
                // ArgumentException is thrown and reported through the general catch.
                if (!Enum.TryParse(restartOption, out option))
                {
                    throw new ArgumentException(HotixInstallStrings.InvalidParameter.FormatString(restartOption));
                }

                #endregion

                // The operations run one after another; if one throws, the later ones are skipped,
                // but output appended so far is still returned.
                HotfixServicesHelper.AgentServicesOperation(option, executionOutput);
                HotfixServicesHelper.DemServicesOperation(option, executionOutput);
                HotfixServicesHelper.ManagerServiceOperation(option, executionOutput);
            }
            catch (ValidationException validationException)
            {
                foreach (var validationResult in validationException.ValidationResults)
                {
                    // Each validation result becomes a separate error, with its status code cast
                    // to int.
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (CommandLineInstallerException cliexception)
            {
                // This message is appended to the collected output and reported as a command error.
                executionOutput.AppendLine(cliexception.Message);
                result.AddCommandError(CommandErrorCode.GeneralError, cliexception);
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.GeneralError, ex);
            }

            // This is set after the try block so that partial helper output survives every caught
            // exception.
            result.ExecutionOutput = executionOutput.ToString();
            return result;
        }
    }
}
