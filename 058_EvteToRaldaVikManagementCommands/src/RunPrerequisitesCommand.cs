/*
 * Runs the prerequisite checker as the run-prereq command and turns its results into a command
 * result. Execute builds checker parameters from the command's metadata and input values, then
 * takes the management host and thumbprint from the first endpoint in the context that passes the
 * trust check. After the run, the serialized results go into the outputs. Each failed rule becomes
 * an error, or only a message when its code is in the ignore list. Fixed rules are reported only
 * when fixes were requested, and exceptions become command errors instead of propagating.
 */
using System;
using System.AddIn;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using WellaNor.Tools.PrereqChecker;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.Prerequisites
{
    [AddIn("run-prereq", Version = "7.6.0.16195")]
    public class RunPrerequisitesCommand : ICommand
    {
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var commandResult = new CommandResult();
            var output = new StringBuilder();
            
            try
            {
                // If no endpoint in the context passes the trust check, this throws
                // InvalidOperationException, which the general catch below turns into a command
                // error.
                var prereqParameters = BuildParameters(context, parameters);
                var actionStr = prereqParameters.ApplyFixes ? RunPrerequisitesStrings.ExecutingFixesMessage : RunPrerequisitesStrings.ExecutingChecksMessage;
                // The banner names every component about to be checked or fixed, joined with
                // commas, so the log shows what the run covers.
                actionStr = actionStr.FormatString(string.Join(", ", prereqParameters.BuildComponentsList().Select(cmp => cmp.ToString())));
                CommonUtilityHelper.LogCommandOutput(actionStr, "run-prereq", output);
                
                // Both handlers write into the same output buffer, so checker log lines and errors
                // appear in ExecutionOutput in the order the run produced them.
                Action<string, string> errorHandler = (string error, string details) => CommonUtilityHelper.LogCommandOutput("ERROR: {0} Details: {1}".FormatString(error, details), "run-prereq", output);
                Action<string> preReqLogHandler = (string message) => CommonUtilityHelper.LogCommandOutput(message, "run-prereq", output);
                var checkResult = PrereqCheckRunner.Execute(prereqParameters, preReqLogHandler, errorHandler, null);
                // The full results are serialized whether or not any rule failed, so callers get
                // every rule's status and not only the errors.
                commandResult.Outputs.Add(new CommandParameter
                {
                    Key = "PrereqCheckerResults",
                    Value = PreReqCheckerHelper.SerializePrereqCheckerResult(checkResult)
                });

                // The query is lazy, so Any and the loop below each enumerate the results again.
                var failedChecks = GetFailedChecks(checkResult);
                if (failedChecks.Any())
                {
                    CommonUtilityHelper.LogCommandOutput(PrereqCheckerAppResource.SummaryMessage.FormatString(Environment.NewLine), "run-prereq", output);
                }

                foreach (var rule in failedChecks)
                {
                    string shortMessage;
                    string fullMessage;

                    if (prereqParameters.ApplyFixes)
                    {
                        shortMessage = RunPrerequisitesStrings.FixFailedMessage.FormatString(rule.RuleName);
                        fullMessage = RunPrerequisitesStrings.FixFailedDescription.FormatString(rule.RuleName, rule.RuleDescription, rule.Result, Environment.NewLine, rule.TroubleshootingGuide);
                    }
                    else
                    {
                        shortMessage = RunPrerequisitesStrings.PrerequisiteFailedMessage.FormatString(rule.RuleName, rule.Result);
                        fullMessage = RunPrerequisitesStrings.PrerequisiteFailedDescription.FormatString(rule.RuleName, rule.RuleDescription, rule.Result, Environment.NewLine, rule.TroubleshootingGuide);
                    }

                    // A failed rule whose error code is listed in ValidationCodesToIgnore is
                    // reported only as a message, so it adds no error to the result.
                    if (prereqParameters.ValidationCodesToIgnore.Contains((int)rule.ErrorCode))
                    {
                        var ignoring = PrereqCheckerAppResource.IgnoringPrerequisiteErrorMessage.FormatString(fullMessage);
                        commandResult.AddCommandMessage(ignoring);
                        CommonUtilityHelper.LogCommandOutput(ignoring, "run-prereq", output);
                    }
                    else
                    {
                        commandResult.AddCommandError((int)rule.ErrorCode, shortMessage, fullMessage);
                        CommonUtilityHelper.LogCommandOutput(fullMessage, "run-prereq", output);
                    }
                }

                // Fixed rules are listed only when fixes were requested.
                if (prereqParameters.ApplyFixes)
                {
                    var fixedChecks = GetFixedChecks(checkResult);
                    foreach (var rule in fixedChecks)
                    {
                        var message = RunPrerequisitesStrings.FixAppliedMessage.FormatString(rule.RuleName, rule.RuleDescription);
                        commandResult.AddCommandMessage(message);
                    }
                }

                // ExecutionOutput is set only on this path, so when an exception is caught, the
                // log gathered so far is not attached to the result.
                commandResult.ExecutionOutput = output.ToString();
            }
            catch (ValidationException ex)
            {
                // A ValidationException can hold several results, and each becomes its own error
                // with its own status code.
                foreach (ValidationResult validationResult in ex.ValidationResults)
                {
                    commandResult.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (Exception ex)
            {
                commandResult.AddCommandError(CommandErrorCode.GeneralException, ex); 
            }

            return commandResult;
        }

        private static IEnumerable<CheckerRules> GetFailedChecks(PrereqCheckerResultDictionary checkResult)
        {
            // Each dictionary value holds a collection of rules, so the values are flattened
            // first. Null entries are skipped, and any status other than OK or Fixed counts as a
            // failure, including unknown ones.
            return checkResult.Values.SelectMany(rule => rule).Where(rule => rule != null && rule.Status != "OK" && rule.Status != "Fixed");
        }

        private static IEnumerable<CheckerRules> GetFixedChecks(PrereqCheckerResultDictionary checkResult)
        {
            return checkResult.Values.SelectMany(rule => rule).Where(rule => rule != null && rule.Status == "Fixed");
        }

        private static PrereqCheckerParameters BuildParameters(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var commandParameters = new PrereqCheckerParameters();
            var cmdMetadata = MetadataHelper.GetCommandMetadata("run-prereq");
            // Each input value is looked up by parameter name, using the metadata registered for
            // run-prereq.
            cmdMetadata.ParseInputParameters(commandParameters, parameterName => parameters.GetValue(parameterName));
            // Endpoint settings are applied after parsing, so any host or thumbprint set from the
            // input parameters would be replaced.
            ParameterHelper.SetContextParameters(context, commandParameters);
            return commandParameters;
        }
    }
}
