/*
 * Starts, stops or restarts installed components of one requested type, optionally narrowed to one
 * component name. Execute validates COMPONENT_TYPE and OPERATION, parses them into enums and
 * filters the installed components. It then sends service-backed types to ChangeServiceState and
 * IIS-site types to ChangeWebsiteState. Both workers loop over the matching components and write
 * progress lines into a shared StringBuilder. They record per-component failures as command errors
 * without stopping the loop, so one result can carry output for some components and errors for
 * others.
 */
namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using AddInViews;
    using ComponentHelper;
    using Microsoft.Web.Administration;
    using Utilities;
    using EvteTo.RaldaVik.Installation.Common;
    using RestartOption = EvteTo.RaldaVik.Utilities.RestartOption;

    /// <summary>
    /// Implementation of the Powershell ICommand interface "change-component-state".
    /// </summary>
    [AddIn("change-component-state", Version = "7.6.0.16195")]
    public class ChangeComponentStateCommand : ICommand
    {
        /// <summary>
        /// Error codes for per-component failures: 10001 when a stop or start throws, 10002 when no
        /// IIS site has the component's name, 10003 when no service name can be derived for the
        /// component type.
        /// </summary>
        private const int ComponentRestartOperationFailed = 10001;
        private const int WebsiteNotFound = 10002;
        private const int ServiceNotFound = 10003;
        /// <summary>
        /// Passed to ServiceHelper.ChangeServiceState as its timeout in seconds for each service
        /// operation; the website path does not use it.
        /// </summary>
        private const int OperationTimeoutInSeconds = 180;
        /// <summary>
        /// Names accepted for COMPONENT_TYPE by ValidateParameters; a type string outside this list
        /// is rejected before Enum.Parse runs.
        /// </summary>
        private static readonly string[] ValidComponentTypes = new string[]
                                                               {
                                                                   ComponentTypes.Agent.ToString(), 
                                                                   ComponentTypes.HyperVAgent.ToString(), 
                                                                   ComponentTypes.WapAgent.ToString(), 
                                                                   ComponentTypes.Proxy.ToString(),
                                                                   ComponentTypes.WebAgent.ToString(), 
                                                                   ComponentTypes.WMIAgent.ToString(), 
                                                                   ComponentTypes.XenAgent.ToString(), 
                                                                   ComponentTypes.VdiPowerShellAgent.ToString(),
                                                                   ComponentTypes.DemOrchestrator.ToString(), 
                                                                   ComponentTypes.DemWorker.ToString(), 
                                                                   ComponentTypes.ManagementAgent.ToString(), 
                                                                   ComponentTypes.ManagerService.ToString(),
                                                                   ComponentTypes.ModelManagerWeb.ToString(),
                                                                   ComponentTypes.VdiSite.ToString(),
                                                                   ComponentTypes.Website.ToString()
                                                               };

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">The execution context.</param>
        /// <param name="parameters">The command parameters.</param>
        /// <returns>The result of the execution.</returns>
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var componentType = parameters.GetValue("COMPONENT_TYPE");
            var componentName = parameters.GetValue("COMPONENT_NAME");
            var operation = parameters.GetValue("OPERATION");
            try
            {
                // COMPONENT_NAME is not validated because it is optional; the other two values
                // must pass before anything else runs.
                ValidateParameters(componentType, operation);
            }
            catch (ValidationException validationEx)
            {
                return ReportError(validationEx);
            }

            // ValidateParameters has already thrown if the required, membership or enum checks
            // failed, so these parses only see checked strings; both ignore case.
            var parsedComponentType = (ComponentTypes)Enum.Parse(typeof(ComponentTypes), componentType, true);
            var operationOption = (RestartOption)Enum.Parse(typeof(RestartOption), operation, true);
            // The bitwise test keeps each installed component whose type shares at least one flag
            // bit with the requested type, so a requested value with several bits set matches
            // components of any of them.
            IEnumerable<ComponentInfo> components = Utility.GetInstalledComponents().Where(c => (c.ComponentType & parsedComponentType) != 0);
            if (!string.IsNullOrEmpty(componentName))
            {
                // The name match is ordinal and case-insensitive; when COMPONENT_NAME is empty or
                // missing this filter is skipped and every component of the type is acted on.
                components = components.Where(cmp => cmp.Name.Equals(componentName, StringComparison.OrdinalIgnoreCase));
            }

            // No match yields a result with only an output text; no command error is added for
            // this case.
            if (!components.Any())
            {
                var errorMessage = string.Format(CultureInfo.InvariantCulture, InstallationCommandsStrings.FailedToFindMatchingComponents, parsedComponentType);
                return new CommandResult { ExecutionOutput = errorMessage };
            }

            // Routing compares the parsed value for equality, not bitwise; a value equal to none
            // of the cases reaches the default and is reported as an unsupported type.
            switch (parsedComponentType)
            {
                case ComponentTypes.DemWorker:
                case ComponentTypes.DemOrchestrator:
                case ComponentTypes.Dem:
                case ComponentTypes.Proxy:
                case ComponentTypes.VdiPowerShellAgent:
                case ComponentTypes.WapAgent:
                case ComponentTypes.WebAgent:
                case ComponentTypes.HyperVAgent:
                case ComponentTypes.XenAgent:
                case ComponentTypes.WMIAgent:
                case ComponentTypes.Agent:
                case ComponentTypes.ManagerService:
                case ComponentTypes.ManagementAgent:
                    return ChangeServiceState(components, operationOption);
                case ComponentTypes.Website:
                case ComponentTypes.ModelManagerWeb:
                case ComponentTypes.VdiSite:
                    return ChangeWebsiteState(components, operationOption);
                default:
                    var unsuportedWarningMsg = string.Format(CultureInfo.InvariantCulture, InstallationCommandsStrings.UnsupportedComponentType, parsedComponentType);
                    return ReportError(new ValidationException(unsuportedWarningMsg));
            }
        }

        /// <summary>
        /// Collects the result of each check and throws one ValidationException holding all of
        /// them, so problems with both parameters are reported together.
        /// </summary>
        private static void ValidateParameters(string componentType, string state)
        {
            var validationResult = new NegativeValidationResultCollection();
            var raldavikComponentNameValidationResult = ParameterValidationHelper.VerifyRequiredParameter("COMPONENT_TYPE", componentType);
            validationResult.Add(raldavikComponentNameValidationResult);
            var inputOperationValidationResult = ParameterValidationHelper.VerifyRequiredParameter("OPERATION", state);
            validationResult.Add(inputOperationValidationResult);
            // Membership and enum checks run only when the value is present, so an empty parameter
            // reports just the required-parameter result rather than a second failure as well.
            if (raldavikComponentNameValidationResult.IsSuccessful)
            {
                validationResult.Add(ParameterValidationHelper.VerifyValueIsInCollection(componentType, ValidComponentTypes, true, "COMPONENT_TYPE"));
            }

            if (inputOperationValidationResult.IsSuccessful)
            {
                validationResult.Add(ParameterValidationHelper.VerifyEnumValue(typeof(RestartOption), state, "OPERATION"));
            }

            // Any entry left in the collection after the adds is treated as a failure and aborts
            // the command.
            if (validationResult.Count > 0)
            {
                throw new ValidationException(validationResult);
            }
        }

        /// <summary>
        /// Applies the operation to the IIS site named like each component, opening and disposing a
        /// fresh ServerManager per component. Restart works as stop-then-start through the shared
        /// isStarted flag: a started site is stopped, the flag cleared, then started; an already
        /// stopped site logs that fact and is then started. An exception from Stop or Start is
        /// recorded with code 10001 and the loop moves on.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "API defines the exceptions that can be thrown.")]
        private static CommandResult ChangeWebsiteState(IEnumerable<ComponentInfo> components, RestartOption operation)
        {
            var result = new CommandResult();
            var executionOutput = new StringBuilder();
            foreach (var component in components)
            {
                using (ServerManager manager = new ServerManager())
                {
                    // Site lookup ignores case; a missing site is recorded under code 10002 and
                    // skipped without aborting the remaining components.
                    Site website = manager.Sites.FirstOrDefault(s => s.Name.Equals(component.Name, StringComparison.OrdinalIgnoreCase));
                    if (website == null)
                    {
                        var errorMessage = string.Format(CultureInfo.InvariantCulture, InstallationCommandsStrings.FailedToFindWebsite, component.Name);
                        result.AddCommandError(WebsiteNotFound, errorMessage, null);
                        continue;
                    }

                    try
                    {
                        // A site that is still starting counts as started, so a Stop request stops
                        // it and a Start request reports it as already started.
                        var isStarted = website.State == ObjectState.Started || website.State == ObjectState.Starting;

                        if (operation == RestartOption.Stop || operation == RestartOption.Restart)
                        {
                            if (isStarted)
                            {
                                website.Stop();
                                // Clearing the flag lets the Restart case continue into the start
                                // branch below.
                                isStarted = false;
                                executionOutput.AppendLine(string.Format(CultureInfo.InvariantCulture, Strings.SuccessfullyStoppedServiceMessage, component.Name));
                            }
                            else
                            {
                                executionOutput.AppendLine(string.Format(CultureInfo.InvariantCulture, Strings.ServiceAlreadyStopped, component.Name));
                            }
                        }

                        if (operation == RestartOption.Start || operation == RestartOption.Restart)
                        {
                            if (!isStarted)
                            {
                                website.Start();
                                executionOutput.AppendLine(string.Format(CultureInfo.InvariantCulture, Strings.SuccessfullyStartedServiceMessage, component.Name));
                            }
                            else
                            {
                                executionOutput.AppendLine(string.Format(CultureInfo.InvariantCulture, Strings.ServiceAlreadyStarted, component.Name));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = string.Format(CultureInfo.InvariantCulture, Strings.ComponentRestartOperationFailedMessage, operation.ToString(), component.Name);
                        result.AddCommandError(ComponentRestartOperationFailed, errorMessage, ex.ToString());
                    }
                }
            }

            // Set even when errors were recorded, so the lines for components that succeeded are
            // still returned.
            result.ExecutionOutput = executionOutput.ToString();
            return result;
        }

        /// <summary>
        /// Builds the service name for a component, or returns null when its type matches no
        /// branch. The Agent test is bitwise and runs first, so a type sharing a bit with Agent
        /// uses the agent template even if it would equal a later case. The remaining branches need
        /// an exact type match; the two DEM roles share one template filled with a role constant
        /// and the name.
        /// </summary>
        private static string GetServiceNameByComponent(ComponentInfo component)
        {
            string serviceName = null;
            if ((component.ComponentType & ComponentTypes.Agent) != 0)
            {
                serviceName = string.Format(CultureInfo.InvariantCulture, CommandConstants.AgentServiceNameTemplate, component.Name);
            }
            else if (component.ComponentType == ComponentTypes.DemOrchestrator)
            {
                serviceName = string.Format(CultureInfo.InvariantCulture, CommandConstants.DemServiceNameTemplate, CommandConstants.DemRoleOrchestrator, component.Name);
            }
            else if (component.ComponentType == ComponentTypes.DemWorker)
            {
                serviceName = string.Format(CultureInfo.InvariantCulture, CommandConstants.DemServiceNameTemplate, CommandConstants.DemRoleWorker, component.Name);
            }
            else if (component.ComponentType == ComponentTypes.ManagerService)
            {
                serviceName = "EvteTo vCloud Automation Center Service";
            }
            else if (component.ComponentType == ComponentTypes.ManagementAgent)
            {
                serviceName = "EvteTo vCloud Automation Center Management Agent";
            }

            return serviceName;
        }

        /// <summary>
        /// Turns a ValidationException into a command result with one error per contained result,
        /// keeping each status code, message and technical text; with no result list, the exception
        /// itself is recorded as an unhandled-exception error.
        /// </summary>
        private static CommandResult ReportError(ValidationException validationEx)
        {
            var result = new CommandResult();
            if (validationEx.ValidationResults != null)
            {
                foreach (var validationResult in validationEx.ValidationResults)
                {
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            else
            {
                result.AddCommandError(CommandErrorCode.UnhandledException, validationEx);
            }

            return result;
        }

        /// <summary>
        /// Runs the operation on each component's service through ServiceHelper, with all progress
        /// lines gathered in one shared builder.
        /// </summary>
        private static CommandResult ChangeServiceState(IEnumerable<ComponentInfo> components, RestartOption operation)
        {
            var commandResult = new CommandResult();
            var executionOutput = new StringBuilder();
            foreach (var component in components)
            {
                var serviceName = GetServiceNameByComponent(component);
                // A type whose service name cannot be derived is recorded under code 10003 and
                // skipped.
                if (string.IsNullOrEmpty(serviceName))
                {
                    var errorMessage = string.Format(CultureInfo.InvariantCulture, InstallationCommandsStrings.FailedToDetermineServiceName, component.ComponentType, component.Name);
                    commandResult.AddCommandError(ServiceNotFound, errorMessage, null);
                    continue;
                }

                try
                {
                    // Only InvalidOperationException becomes an error with code 10001 here; any
                    // other exception propagates out of Execute.
                    ServiceHelper.ChangeServiceState(operation, serviceName, executionOutput, OperationTimeoutInSeconds, true);
                }
                catch (InvalidOperationException invalidOpEx)
                {
                    commandResult.AddCommandError(ComponentRestartOperationFailed, invalidOpEx.Message, invalidOpEx.ToString());
                }
            }

            commandResult.ExecutionOutput = executionOutput.ToString();
            return commandResult;
        }
    }
}
