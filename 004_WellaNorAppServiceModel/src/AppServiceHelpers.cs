using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using WellaNor.AppServiceModel.Client;
using WellaNor.Common.Utils;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository.Tracking;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Common.Shim;
using WellaNor.ManagementModel.Shim;

namespace WellaNor.AppServiceModel
{
    /// <summary>
    /// Helper functions for dealing with appservice related things (machines, scripts, etc)
    /// </summary>
    public static class AppServiceHelpers
    {
        /// <summary>
        /// Example: template 7 and property "Size" give "ASCT-7.Size". The id is formatted with the
        /// invariant culture.
        /// </summary>
        public static string GeneratePropertyNameForComponent(int appServiceComponentTemplateId, string customPropertyName)
        {
            return string.Format(
                CultureInfo.InvariantCulture, 
                "ASCT-{0}.{1}",
                appServiceComponentTemplateId,
                customPropertyName);
        }

        /// <summary>
        /// Create a script identifier for a PowerShell script containing the file name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GenerateScriptIdForPowerShellScript(string fileName)
        {
            return "S:" + fileName;
        }

        /// <summary>
        /// Generate a script identifier for a script identifying a workflow name
        /// </summary>
        /// <param name="workflowName"></param>
        /// <returns></returns>
        public static string GenerateScriptIdForDEMWorkflow(string workflowName)
        {
            return "W:" + workflowName;
        }

        /// <summary>
        /// The prefix match is ordinal and case-sensitive, so "s:" is neither kind.
        /// </summary>
        public static bool IsScriptPowerShell(string scriptValue)
        {
            if (scriptValue == null)
            {
                return false;
            }

            return scriptValue.StartsWith("S:", StringComparison.Ordinal);
        }

        public static bool IsScriptDEMWorkflow(string scriptValue)
        {
            if (scriptValue == null)
            {
                return false;
            }

            return scriptValue.StartsWith("W:", StringComparison.Ordinal);
        }

        public static File GetFileForPowerShellScript(ManagementModelEntities dataContext, string scriptValue, bool throwIfInvalid)
        {
            return GetFileForPowerShellScript(dataContext.Files, scriptValue, throwIfInvalid);
        }

        public static File GetFileForPowerShellScript(IEnumerable<File> allFiles, string scriptValue, bool throwIfInvalid)
        {
            // Blank values and workflow ids give null even when throwIfInvalid is set. Only values
            // of an unknown kind, or a file name with no match, throw.
            if (string.IsNullOrWhiteSpace(scriptValue) || IsScriptDEMWorkflow(scriptValue))
            {
                return null;
            }

            if (IsScriptPowerShell(scriptValue))
            {
                // Strips the "S:" prefix; the rest is taken as the exact file name, with a
                // case-sensitive match done in memory.
                string fileName = scriptValue.Remove(0, "S:".Length);
                // When several revisions share a name, the highest revision wins.
                var file =
                    (from f in allFiles
                     where f.FileName == fileName
                     orderby f.Revision descending
                     select f).FirstOrDefault();
                if (file == null && throwIfInvalid)
                {
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture, AppServiceStrings.InvalidScriptFileName, fileName));
                }
                return file;
            }
            
            if (throwIfInvalid)
            {
                throw new InvalidOperationException(string.Format(
                    CultureInfo.InvariantCulture, AppServiceStrings.InvalidScript, scriptValue));
            }

            return null;
        }

        /// <summary>
        /// Returns 0 for blank or unresolved values, -1 for workflow ids, and otherwise the file
        /// id. Callers can't tell blank apart from not found.
        /// </summary>
        public static int GetFileIdForPowerShellScript(IEnumerable<File> allFiles, string scriptValue, bool throwIfInvalid)
        {
            if (string.IsNullOrWhiteSpace(scriptValue))
            {
                return 0;
            }

            if (IsScriptDEMWorkflow(scriptValue))
            {
                return -1;
            }

            var scriptFile = GetFileForPowerShellScript(allFiles, scriptValue, throwIfInvalid);
            return scriptFile == null ? 0 : scriptFile.Id;
        }

        public static string GetWorkflowNameForDEMWorkflowScript(string scriptValue)
        {
            if (scriptValue == null || !IsScriptDEMWorkflow(scriptValue))
            {
                return null;
            }
            // Takes off only the leading "W:", so a value of just "W:" gives an empty name.
            return scriptValue.Remove(0, "W:".Length);
        }

        public static WorkflowDefinition GetWorkflowForDEMWorkflowScript(
            string scriptValue,
            RepositoryModelEntities repositoryModelContext,
            bool throwIfInvalid)
        {
            // With no context passed, a new repository context is created just for this lookup.
            if (repositoryModelContext == null)
            {
                repositoryModelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
            }

            return GetWorkflowForDEMWorkflowScript(scriptValue, repositoryModelContext.WorkflowDefinitions, throwIfInvalid);
        }

        public static WorkflowDefinition GetWorkflowForDEMWorkflowScript(
            string scriptValue, IEnumerable<WorkflowDefinition> workflows, bool throwIfInvalid)
        {
            // Mirrors the file lookup. Blank values and PowerShell ids give null without throwing.
            if (string.IsNullOrWhiteSpace(scriptValue) || IsScriptPowerShell(scriptValue))
            {
                return null;
            }

            if (IsScriptDEMWorkflow(scriptValue))
            {
                string workflowName = GetWorkflowNameForDEMWorkflowScript(scriptValue);
                // Of several revisions with the same name, the highest is returned.
                var workflow = (from wf in workflows
                                where wf.Name == workflowName
                                orderby wf.Revision descending
                                select wf).FirstOrDefault();
                if (workflow == null && throwIfInvalid)
                {
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture, AppServiceStrings.InvalidWorkflowName, workflowName));
                }
                return workflow;
            }
            if (throwIfInvalid)
            {
                throw new InvalidOperationException(string.Format(
                    CultureInfo.InvariantCulture, AppServiceStrings.InvalidScript, scriptValue));
            }

            return null;
        }

        public static void SortComponentsShutdown(List<AppServiceComponent> appServiceComponents)
        {
            // List.Sort is not stable, so components with equal order may end up in any order
            // relative to each other. A component without a template throws.
            appServiceComponents.Sort(
                delegate(AppServiceComponent comp1, AppServiceComponent comp2) 
                {
                    return comp1.AppServiceComponentTemplate.ShutdownOrder.CompareTo(comp2.AppServiceComponentTemplate.ShutdownOrder);
                });
        }

        public static void SortComponentsStartupOrder(List<AppServiceComponent> appServiceComponents)
        {
            appServiceComponents.Sort(
                delegate(AppServiceComponent comp1, AppServiceComponent comp2) 
                { 
                    return comp1.AppServiceComponentTemplate.StartupOrder.CompareTo(comp2.AppServiceComponentTemplate.StartupOrder); 
                });
        }

        /// <summary>
        /// Called by the App Service master machine to remove existing components
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="masterMachineId"></param>
        /// <param name="idsOfComponentMachinesToRemove"></param>
        /// <param name="destroyComponentMachines"></param>
        /// <param name="deleteVolumes"></param>
        /// <param name="identityToken"></param>
        public static void RemoveComponentMachines(ManagementModelEntities dataContext, Guid masterMachineId, IEnumerable<Guid> idsOfComponentMachinesToRemove, bool destroyComponentMachines, bool deleteVolumes, IdentityToken identityToken)
        {
            // A token is required only when destroying machines. A plain detach may pass null.
            if (destroyComponentMachines && identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }
            Collection<WorkflowOperationArgument> workflowArguments = new Collection<WorkflowOperationArgument>();
            workflowArguments.Add(new WorkflowOperationArgument() { Name = "MasterMachineId", Value = masterMachineId.ToString() });
            // The ids are materialized and serialized into a single argument. A null sequence
            // throws here.
            workflowArguments.Add(new WorkflowOperationArgument() { Name = "IDsToRemove", Value = SerializeUtils.SerializeEntity(idsOfComponentMachinesToRemove.ToList<Guid>()) });
            workflowArguments.Add(new WorkflowOperationArgument() { Name = "destroyComponents", Value = destroyComponentMachines.ToString() });
            workflowArguments.Add(new WorkflowOperationArgument() { Name = "deleteVolumes", Value = deleteVolumes.ToString() });

            OperationHelpers.AddIdentityTokenToWorkflowArguments(identityToken, workflowArguments);

            OperationHelpers.CreateWorkflowOperation(dataContext, "RemoveComponentMachines", workflowArguments, true);
        }

        /// <summary>
        /// Called by the App Service master machine to add new components
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="masterMachineId"></param>
        /// <param name="newComponentMachineIds"></param>
        /// <param name="componentTemplateId">the id of the component template that the new component machines will use</param>
        /// <param name="requestingUser"></param>
        /// <param name="auditLog"></param>
        public static void AddMachinesToAppService(ManagementModelEntities dataContext, Guid masterMachineId, IEnumerable<Guid> newComponentMachineIds, int componentTemplateId, String requestingUser, bool auditLog)
        {
            VirtualMachine masterMachine = dataContext.VirtualMachines
                .Expand(vm => vm.Components.First().AppServiceComponentTemplate)
                .Expand(vm => vm.Components.First().VirtualMachine)
                .Expand(vm => vm.Owner)
                .Expand(vm => vm.HostReservation.ProvisioningGroup)
                .Where(vm => vm.VirtualMachineID == masterMachineId && true).FirstOrDefault();
            AppServiceComponentTemplate componentTemplate = dataContext.AppServiceComponentTemplates
                .Expand(templ => templ.VirtualMachineTemplate)
                .Where(templ => templ.Id == componentTemplateId && true).FirstOrDefault();
            string strLogNewComponents = string.Empty;

            // The finally block writes the audit entry for the machines already added, even when a
            // later machine throws partway through the loop.
            try
            {
                foreach (Guid newComponentMachineId in newComponentMachineIds)
                {
                    VirtualMachine newComponentMachine = dataContext.VirtualMachines
                        .Expand(vm => vm.VirtualMachineTemplate)
                        .Expand(vm => vm.Owner)
                        .Expand(vm => vm.VirtualMachineProperties)
                        .Expand(vm => vm.AppServiceComponent.AppServiceVirtualMachine)
                        .Where(vm => vm.VirtualMachineID == newComponentMachineId && true).FirstOrDefault();
                    // Throws on the first machine that can't be added. Earlier machines have
                    // already been saved by their own SaveChanges call.
                    AddMachineToAppService(dataContext, masterMachine, newComponentMachine, componentTemplate);
                    // The name is appended only after the add succeeds, so the audit lists just
                    // the machines that were really attached.
                    strLogNewComponents += string.Format(CultureInfo.InvariantCulture, "{0}, ", newComponentMachine.VirtualMachineName);
                }
            }
            finally
            {
                if (auditLog)
                {
                    // Auditing is skipped when the master or template lookup found nothing, or
                    // when no machine was added before a failure.
                    if (masterMachine != null && componentTemplate != null && !string.IsNullOrEmpty(strLogNewComponents.ToString()))
                    {
                        // Removes the trailing separator that each loop pass appends after a name.
                        strLogNewComponents = strLogNewComponents.TrimEnd(new char[] { ',', ' ' });
                        int auditActionId = 10256;
                        string auditData = string.Format(CultureInfo.InvariantCulture,
                            AppServiceStrings.AuditLogAddComponents,
                            masterMachine.VirtualMachineName, strLogNewComponents.ToString(), componentTemplate.Name, GetComponentNames(masterMachine, false));
                        RepoAuditing.WriteAction(
                            auditActionId,
                            auditData,
                            requestingUser,
                            masterMachine.VirtualMachineID.ToString(),
                            masterMachine.VirtualMachineName,
                            masterMachine.GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Attempt to provision a machine to add as a new component to an existing App Service master machine
        /// </summary>
        /// <param name="dataContext">the data context to use to create the Provision workflow request on behalf of the MA user</param>
        /// <param name="masterMachineId">the id of the app service master machine</param>
        /// <param name="componentTemplateId">the id of the AppServiceComponentTemplate for the app service template to which the new component machine should belong 
        /// (must already be an associated component template on the existing master machine)</param>
        /// <param name="machineProperties">a collection of machine properties to use for provisioning the new machines, or null if no special 
        /// settings/deviations from normal provisioning are required</param>
        /// <param name="numberOfMachines">Number of machines to create</param>
        /// <param name="identityToken">the identity token to use on behalf of the MA user to create the Provision workflow request for the new component machine</param>
        /// <param name="reason">The reason that the machines were requested to be provisioned</param>
        public static void ProvisionNewComponentMachines(ManagementModelEntities dataContext, Guid masterMachineId, int componentTemplateId, Collection<NameValue> machineProperties, int numberOfMachines, IdentityToken identityToken, string reason)
        {
            VirtualMachine masterMachine = dataContext.VirtualMachines
                .Expand(vm => vm.Components.First().AppServiceComponentTemplate)
                .Expand(vm => vm.Owner)
                .Expand(vm => vm.HostReservation.ProvisioningGroup)
                .Expand(vm => vm.VirtualMachineTemplate)
                .Where(vm => vm.VirtualMachineID == masterMachineId && true).FirstOrDefault();
            AppServiceComponentTemplate componentTemplate = dataContext.AppServiceComponentTemplates
                .Expand(templ => templ.VirtualMachineTemplate)
                .Where(templ => templ.Id == componentTemplateId && true).FirstOrDefault();

            // Throws rather than returning false when the template maximum would be exceeded, so
            // the workflow is only created within limits.
            if (CanAddComponents(masterMachine, componentTemplate, numberOfMachines))
            {
                Collection<WorkflowOperationArgument> workflowArguments = new Collection<WorkflowOperationArgument>();
                workflowArguments.Add(new WorkflowOperationArgument() { Name = "MasterMachineId", Value = masterMachine.VirtualMachineID.ToString() });
                workflowArguments.Add(new WorkflowOperationArgument() { Name = "ComponentTemplateId", Value = componentTemplate.Id.ToString(CultureInfo.InvariantCulture) });
                workflowArguments.Add(new WorkflowOperationArgument() { Name = "NumberRequested", Value = numberOfMachines.ToString(CultureInfo.InvariantCulture) });
                workflowArguments.Add(new WorkflowOperationArgument() { Name = "Reason", Value = reason });
                
                // A null collection is replaced with an empty one so the master id property can
                // still be added.
                if (machineProperties == null)
                {
                    machineProperties = new Collection<NameValue>();
                }

                // for send over the identity of the master machine and keep it in the machine properties for now since the machine requests and workflows
                // are different entities
                NameValue masterMachineProperty = new NameValue
                {
                    Name = "__MultiMachine.Provision.AppServiceMasterMachineId",
                    Value = masterMachine.VirtualMachineID.ToString()
                };
                // The master id rides in the machine properties because the workflow and the
                // machine request are separate entities. It is added before the properties are
                // copied into the workflow arguments.
                machineProperties.Add(masterMachineProperty);

                OperationHelpers.AddMachinePropertiesToWorkflowArguments(machineProperties, workflowArguments);
                OperationHelpers.AddIdentityTokenToWorkflowArguments(identityToken, workflowArguments);

                OperationHelpers.CreateWorkflowOperation(dataContext, "ProvisionNewComponentMachine", workflowArguments, true);

                // The added entry is taken out again so a collection passed in by the caller comes
                // back without the master id property.
                machineProperties.Remove(masterMachineProperty);
            }
        }

        /// <summary>
        /// Check if the specified number of new components can be added to the specified master Machine.
        /// Throws an exception if they cannot.
        /// </summary>
        /// <param name="masterMachine">The master machine to add the new components to</param>
        /// <param name="componentTemplate">The component template for the new component machines</param>
        /// <param name="numberOfComponents">The number of new component machines</param>
        /// <returns>True if the new components can be added</returns>
        public static bool CanAddComponents(VirtualMachine masterMachine, AppServiceComponentTemplate componentTemplate, int numberOfComponents) 
        {
            string errorMessage;
            if (!CanAddComponents(masterMachine, componentTemplate, numberOfComponents, out errorMessage))
            {
                throw new InvalidOperationException(errorMessage);
            }
            return true;
        }

        /// <summary>
        /// Check if the specified number of new components can be added to the specified master Machine.
        /// </summary>
        /// <param name="masterMachine">The master machine to add the new components to</param>
        /// <param name="componentTemplate">The component template for the new component machines</param>
        /// <param name="numberOfComponents">The number of new component machines</param>
        /// <param name="errorMessage">If the components cannot be added, this is set to a descriptive error message</param>
        /// <returns>true if the new components can be added</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        public static bool CanAddComponents(VirtualMachine masterMachine, AppServiceComponentTemplate componentTemplate, int numberOfComponents, out string errorMessage)
        {
            List<AppServiceComponent> existingComponents = null;
            errorMessage = null;

            existingComponents = masterMachine.Components
                .Where(comp => comp.AppServiceComponentTemplate.Id == componentTemplate.Id)
                .ToList();

            // Only components made from this same component template count toward its limit;
            // components of other templates on the master are ignored.
            int totalNonMasterMachines = existingComponents.Count + numberOfComponents;

            // check that the total of all component machines and the number of new machines being created does not exceed the maximum 
            // for the component type as defined by the template
            if (totalNonMasterMachines > componentTemplate.MaximumInstances && componentTemplate.MaximumInstances != null)
            {
                errorMessage = string.Format(CultureInfo.InvariantCulture, AppServiceStrings.AddFailedTooManyComponents,
                    masterMachine.VirtualMachineName,
                    numberOfComponents,
                    componentTemplate.Name,
                    existingComponents.Count,
                    componentTemplate.MaximumInstances);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if the specified number of components can be removed from the specified master Machine.
        /// Throws an exception if they cannot.
        /// </summary>
        /// <param name="masterMachine">The master machine from which the components are being removed</param>
        /// <param name="componentTemplate">The component template for the component machines being removed</param>
        /// <param name="numberOfComponents">The number of component machines being removed</param>
        /// <returns>True if the components can be removed</returns>
        public static bool CanRemoveComponents(VirtualMachine masterMachine, AppServiceComponentTemplate componentTemplate, int numberOfComponents)
        {
            string errorMessage;
            if (!CanRemoveComponents(masterMachine, componentTemplate, numberOfComponents, out errorMessage))
            {
                throw new InvalidOperationException(errorMessage);
            }
            return true;
        }

        /// <summary>
        /// Check if the specified number of components can be removed from the specified master Machine.
        /// </summary>
        /// <param name="masterMachine">The master machine from which the components are being removed</param>
        /// <param name="componentTemplate">The component template for the component machines being removed</param>
        /// <param name="numberOfComponents">The number of component machines being removed</param>
        /// <param name="errorMessage">If the components cannot be removed, this is set to a descriptive error message</param>
        /// <returns>true if the components can be removed</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
        public static bool CanRemoveComponents(VirtualMachine masterMachine, AppServiceComponentTemplate componentTemplate, int numberOfComponents, out string errorMessage)
        {
            List<AppServiceComponent> existingComponents = null;
            errorMessage = null;

            // Counts only components of this template. The requested number is not checked against
            // the actual count, so a number larger than the count gives a negative remainder.
            existingComponents = masterMachine.Components
                .Where(comp => comp.AppServiceComponentTemplate.Id == componentTemplate.Id)
                .ToList();

            // check that the number of components after removing those being removed will not be less than the minimum specified by the component template
            if ((existingComponents.Count - numberOfComponents) < componentTemplate.MinimumInstances)
            {
                errorMessage = string.Format(CultureInfo.InvariantCulture, AppServiceStrings.RemoveFailedTooFewComponents,
                    masterMachine.VirtualMachineName,
                    numberOfComponents,
                    componentTemplate.Name,
                    existingComponents.Count,
                    componentTemplate.MinimumInstances);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Write any discrepencies in provisioning of component machines to the user log
        /// </summary>
        /// <param name="masterMachine"></param>
        /// <param name="dataContext"></param>
        public static void LogMachineProvisioned(ManagementModelEntities dataContext, VirtualMachine masterMachine)
        {
            string missingComponentsMessages = string.Empty;

            List<AppServiceComponent> existingComponents = dataContext.AppServiceComponents.Expand(comp=>comp.AppServiceComponentTemplate).Where(comp => comp.AppServiceVirtualMachine.VirtualMachineID == masterMachine.VirtualMachineID).ToList();
            VirtualMachineProperty numberOfInstancesProperty = dataContext.VirtualMachineProperties
                .Where(prop => prop.VirtualMachine.VirtualMachineID == masterMachine.VirtualMachineID &&
                prop.PropertyName == "__MultiMachine.Provision.NumberOfInstances")
                .FirstOrDefault();
            // Without the requested-instance property there is nothing to compare against, so no
            // warning is written.
            if (numberOfInstancesProperty == null)
            {
                return;
            }
            // The property holds a serialized map from component template id to requested instance
            // count. If it can't be deserialized to a map, nothing is logged.
            Dictionary<int, int> numberOfInstancesRequested = SerializeUtils.DeserializeEntity<Dictionary<int, int>>(numberOfInstancesProperty.PropertyValue);
            if (numberOfInstancesRequested == null)
            {
                return;
            }

            // Uses the master's template set, not its current components, so a template with no
            // live components still gets checked against the requested count.
            foreach (AppServiceComponentTemplate componentTemplate in masterMachine.VirtualMachineTemplate.AppServiceTemplate.AppServiceComponentTemplates)
            {
                int numberOfExistingComponents = existingComponents.Where(comp => comp.AppServiceComponentTemplate.Id == componentTemplate.Id).ToList().Count;

                // Templates missing from the requested map are skipped. A count above the request
                // is not reported; only shortfalls are. Example: 3 requested and 1 existing gives
                // a message with 3 and 1.
                if ((numberOfInstancesRequested.ContainsKey(componentTemplate.Id))
                    && (numberOfExistingComponents < numberOfInstancesRequested[componentTemplate.Id]) 
                   )
                {
                    missingComponentsMessages = missingComponentsMessages + string.Format(CultureInfo.InvariantCulture, AppServiceStrings.NotProvisionedComponents,
                        componentTemplate.Name,
                        numberOfInstancesRequested[componentTemplate.Id],
                        numberOfExistingComponents);
                }
            }

            // One user log entry is written holding all shortfalls joined together, and only when
            // at least one template is short.
            if (!string.IsNullOrEmpty(missingComponentsMessages))
            {
                LogUserLogsHelpers.WriteToUserLog(dataContext, masterMachine.Owner.UserName, masterMachine.HostReservation.ProvisioningGroup, UserLogSeverity.Warning, string.Format(
                           CultureInfo.InvariantCulture,
                           AppServiceStrings.UserLogMachineMessage,
                           masterMachine.VirtualMachineName,
                           missingComponentsMessages));
            }
        }

        /// <summary>
        /// Get a comma separated list of the machines names and states of the components of the specified master machine
        /// </summary>
        /// <param name="masterMachine">The master machine to generate the list for</param>
        /// <param name="addState">if true, the state of the machine should be added to each name with a colon to separate the name from the state</param>
        /// <returns></returns>
        public static string GetComponentNames(VirtualMachine masterMachine, bool addState)
        {
            Collection<string> componentNames = new Collection<string>();
            foreach (AppServiceComponent component in masterMachine.Components)
            {
                if (addState)
                {
                    componentNames.Add(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", component.VirtualMachine.VirtualMachineName, component.VirtualMachine.VirtualMachineState));
                }
                else
                {
                    componentNames.Add(component.VirtualMachine.VirtualMachineName);
                }
            }

            // The order follows the master's Components collection. The names come from each
            // component's VirtualMachine, which must be loaded.
            return Strings.CreateCommaSeparatedList(componentNames);
        }

        /// <summary>
        /// Add an existing machine as a new component to an existing App Service master machine
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="masterMachine">the app service master machine</param>
        /// <param name="newComponentMachine">the machine that should be added as the new component machine</param>
        /// <param name="componentTemplate">the full AppServiceComponentTemplate for the app service template to which the new component machine should belong 
        /// (must already be an associated component template on the existing master machine)</param>
        private static void AddMachineToAppService(ManagementModelEntities dataContext, VirtualMachine masterMachine, VirtualMachine newComponentMachine, AppServiceComponentTemplate componentTemplate)
        {
            // A machine already attached to a master can't join a second one. The error message
            // names the master it belongs to now.
            if (newComponentMachine.IsComponent && newComponentMachine.AppServiceComponent != null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        AppServiceStrings.AddComponentFailureMachineIsComponent,
                        masterMachine.VirtualMachineName,
                        newComponentMachine.VirtualMachineName,
                        newComponentMachine.AppServiceComponent.AppServiceVirtualMachine.VirtualMachineName));
                
            }

            // The machine must be built from the same virtual machine template that the component
            // template points to.
            if (newComponentMachine.VirtualMachineTemplate.VirtualMachineTemplateID != componentTemplate.VirtualMachineTemplate.VirtualMachineTemplateID)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        AppServiceStrings.AddComponentFailureTemplateMismatch,
                        masterMachine.VirtualMachineName,
                        newComponentMachine.VirtualMachineName,
                        newComponentMachine.VirtualMachineTemplate.VirtualMachineTemplateName,
                        componentTemplate.Name,
                        componentTemplate.VirtualMachineTemplate.VirtualMachineTemplateName));
            }

            // Each add checks the limit for one more component against the master's Components
            // collection, which grows at the end of this method. Within a batch, each later
            // machine is therefore checked against the ones added before it.
            if (AppServiceHelpers.CanAddComponents(masterMachine, componentTemplate, 1))
            {
                // Components must have the same owner as the master.
                if(newComponentMachine.Owner.UserID != masterMachine.Owner.UserID )
                {
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            AppServiceStrings.AddComponentFailureOwnerMismatch,
                            masterMachine.VirtualMachineName,
                            newComponentMachine.VirtualMachineName));
                }

               string strLog = string.Format(CultureInfo.CurrentCulture,
                        AppServiceStrings.AddingComponentFromExistingMachine,
                        masterMachine.VirtualMachineName,
                        newComponentMachine.VirtualMachineName);
                LogUserLogsHelpers.WriteToUserLog(dataContext, masterMachine.Owner.UserName, masterMachine.HostReservation.ProvisioningGroup, UserLogSeverity.Info, strLog);

                AppServiceComponent newComponent = new AppServiceComponent()
                {
                    VirtualMachine = newComponentMachine,
                    AppServiceComponentTemplate = componentTemplate,
                    AppServiceVirtualMachine = masterMachine
                };
                // Adding the entity does not link it. Each navigation property needs its own
                // SetLink so the data service client sends the relationships.
                dataContext.AddToAppServiceComponents(newComponent);
                dataContext.SetLink(newComponent, comp => comp.VirtualMachine, newComponentMachine);
                dataContext.SetLink(newComponent, comp => comp.AppServiceComponentTemplate, componentTemplate);
                dataContext.SetLink(newComponent, comp => comp.AppServiceVirtualMachine, masterMachine);

                // if this machine has not yet been marked as a component, make it a component and set its expiration date to the same as the master machine
                if (!newComponentMachine.VirtualMachineProperties.Any(
                    (prop)
                        =>
                        prop.PropertyName == "MultiMachine.Component.Added" &&
                        prop.PropertyValue == "True"))
                {
                    newComponentMachine.IsComponent = true;
                    newComponentMachine.Expires = masterMachine.Expires;
                    VirtualMachineProperty componentProperty = new VirtualMachineProperty()
                    {
                        PropertyName = "MultiMachine.Component.Added",
                        PropertyValue = "True",
                        VirtualMachine = newComponentMachine
                    };
                    dataContext.AddToVirtualMachineProperties(componentProperty);
                    dataContext.SetLink(componentProperty, vmp => vmp.VirtualMachine, newComponentMachine);
                }

                // The parent id is set every time, even when the marker already exists, so the
                // machine always points at its current master.
                newComponentMachine.ParentMachineID = masterMachine.VirtualMachineID;
                dataContext.UpdateObject(newComponentMachine);

                // Added to the in-memory collection so later limit checks and component names in
                // this batch include it.
                masterMachine.Components.Add(newComponent);
                dataContext.SaveChanges();
            }
        }
    }
}
