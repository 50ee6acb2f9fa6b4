using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Services.Common;
using System.Data.Services.Client;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using WellaNor.Common.Utils;
using WellaNor.ManagementModel.Common;
using WellaNor.ManagementModel.Common.Shim;
using WellaNor.Repository;

namespace WellaNor.ManagementModel.Shim
{
    /// <summary>
    /// ManagementModelShim Operations for Activity-based Workflow
    /// </summary>
    public static class OperationHelpers
    {
        #region public fields       
        /// <summary>
        /// The name of the WorkflowState for requests that are being processed.
        /// </summary>
        public const string RequestProcessingState = "Processing";

        /// <summary>
        /// The parameter that tells the workflow how many machines were submitted by a user.
        /// </summary>
        public const string NumberRequestedParameter = "NumberRequested";
        #endregion


        #region private fields        
        private const string Register = "Register";

        private const string Provision = "Provision";

        private const string FireReclamation = "FireReclamation";

        private const string FireVMEvent = "FireVMEvent";

        private const string UpdateMachineNotes = "UpdateMachineNotes";

        private const string UpdateMachineOwner = "UpdateMachineOwner";

        private const string NotifyAdminofExtensionRequest = "NotifyAdminofExtensionRequest";

        private const string ProcessLeaseExtRequests = "ProcessLeaseExtRequests";

        private const string ProcessRequests = "ProcessMachineRequests";

        private const string SubmitReclamationReq = "SubmitReclamationRequest";

        private const string TemplateIdParameter = "TemplateId";

        private const string VirtualMachineIdParameter = "VirtualMachineId";

        private const string ReservationIdParameter = "HostReservationId";

        private const string StorageReservationIdParameter = "HostStorageReservationId";

        private const string UserParameter = "User";

        private const string GroupIdParameter = "GroupId";

        private const string ReasonParameter = "Reason";

        private const string ImpersonatingUserParameter = "ImpersonatingUser";

        private const string IdentityUserParameter = "IdentityUser";

        private const string EventNameParameter = "EventName";

        private const string DataParameter = "Data";

        private const string RequestIdParameter = "RequestId";

        private const string LeaseExtensionRequestParameter = "LeaseExtensionRequest";

        private const string ReclamationRequestParameter = "ReclamationRequest";

        private const string RejectedRequestsParameter = "RejectedRequests";

        private const string ApprovedRequestsParameter = "ApprovedRequests";        
        #endregion


        #region public methods		
        /// <summary>
        /// Submits VMM machine requests with the associated parameters. This is used when the number of machines is greater than 1. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="templateId"></param>
        /// <param name="groupId"></param>
        /// <param name="requestingUser"></param>
        /// <param name="owner"></param>
        /// <param name="reason"></param>
        /// <param name="numberOfMachines"></param>
        /// <param name="machineProperties"></param>
        /// <returns> the workflow operation id that has been started </returns>
        public static int SubmitVirtualMachineRequests(
            ManagementModelEntities context,
            Guid templateId,
            Guid groupId,
            string requestingUser,
            string owner,
            string reason,
            int numberOfMachines,
            IEnumerable<NameValue> machineProperties)
        {
            // check the arguments
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (requestingUser == null)
            {
                throw new ArgumentNullException("requestingUser");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            if (reason == null)
            {
                // A null reason is stored as an empty string so the Reason argument always carries
                // a value.
                reason = string.Empty;
            }

            if (machineProperties == null)
            {
                // A null property list is treated as empty, so no property arguments are added and
                // async provisioning is not forced.
                machineProperties = new List<NameValue>();
            }

            // if the number of machines is ONE and an async workflow is not forced, submit the request directly and return 0.
            if (numberOfMachines < 2)
            {
                // A single-machine request still goes through the workflow when the property
                // "VirtualMachine.Provision.ForceAsyncWorkflow" is "True" in any letter case; any
                // other value, or no such property, keeps the direct path.
                if (!machineProperties.Any(prop => prop.Name == "VirtualMachine.Provision.ForceAsyncWorkflow" && prop.Value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase)))
                {
                    // We dont fire an event for a simple provision request.
                    context.SubmitVirtualMachineRequest(templateId, groupId, requestingUser, owner, reason, machineProperties);
                    // Zero means no workflow operation was created, because the request was
                    // submitted directly; callers cannot treat 0 as an operation id.
                    return 0;
                }
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            // This literal matches TemplateIdParameter, so the workflow reads the same argument
            // name as for registration.
            arguments.Add(new WorkflowOperationArgument { Name = "TemplateId", Value = templateId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = GroupIdParameter, Value = groupId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = ReasonParameter, Value = reason });
            // The count is formatted with the invariant culture so the workflow can parse it
            // whatever the server's culture is.
            arguments.Add(new WorkflowOperationArgument { Name = NumberRequestedParameter, Value = numberOfMachines.ToString(CultureInfo.InvariantCulture) });
            // The workflow's User argument is the machine owner, while the requesting user goes in
            // as the identity user.
            arguments.Add(new WorkflowOperationArgument { Name = UserParameter, Value = owner });
            arguments.Add(new WorkflowOperationArgument { Name = IdentityUserParameter, Value = requestingUser });
            AddMachinePropertiesToWorkflowArguments(machineProperties, arguments);
            // The operation is saved together with its arguments by the SaveChanges call that
            // follows, so the operation id is assigned only after that call.
            WorkflowOperation operation = CreateWorkflowOperation(context, Provision, arguments, false);
            context.SaveChanges();
            return operation.Id;
        }

        /// <summary>
        /// Registers an existing virtual machine with the management model.
        /// </summary>
        /// <param name="context">The management model context</param>
        /// <param name="virtualMachineTemplateId">The id of the VM's associated template</param>
        /// <param name="virtualMachineId">The id of the VM to register</param>
        /// <param name="identityToken">The user information</param>
        /// <param name="hostReservationId">The id of the associated host reservation</param> 
        /// <param name="hostStorageReservationId">The id of the associated host storage reservation</param>   
        /// <param name="user">The user requesting the operation</param>
        /// <exception cref="System.ArgumentNullException">Thrown if one of the required parameters is null or empty</exception>
        /// <exception cref="System.ArgumentException">thrown if the template is not licensed</exception>
        public static void RegisterExistingMachine(
            ManagementModelEntities context,
            Guid virtualMachineTemplateId,
            Guid virtualMachineId,
            IdentityToken identityToken,
            Guid hostReservationId,
            Guid hostStorageReservationId,
            string user)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // The license check and template lookup run on a separately created model context, so
            // nothing queued on the caller's context is touched or saved by the validation.
            var vmmContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            // validate the template
            if (!vmmContext.CheckTemplateIsLicensedRequest(virtualMachineTemplateId))
            {
                var template = vmmContext.VirtualMachineTemplates
                    .Where(vmt => vmt.VirtualMachineTemplateID == virtualMachineTemplateId)
                    .FirstOrDefault();

                // A template that fails the license check is reported as a workstation or server
                // licensing error depending on its blueprint type; the lookup assumes the template
                // id exists in the model.
                if(template.BlueprintTypeT == BlueprintTypeT.GeneralWorkstation)
                {
                    throw new ArgumentException(ManagementStrings.WorkstationNotLicensed);
                }
                throw new ArgumentException(ManagementStrings.ServerNotLicensed);
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            
            arguments.Add(new WorkflowOperationArgument { Name = TemplateIdParameter, Value = virtualMachineTemplateId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = VirtualMachineIdParameter, Value = virtualMachineId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = ReservationIdParameter, Value = hostReservationId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = StorageReservationIdParameter, Value = hostStorageReservationId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = UserParameter, Value = user });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);
            CreateWorkflowOperation(context, Register, arguments, false);
            context.SaveChanges();
        }

        /// <summary>
        /// Fires an event for a request for vm reclamation. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="requestId"></param>
        /// <param name="eventName"></param>
        /// <param name="identityToken"></param>
        /// <param name="data"></param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "We respect CRUD for database entities")]
        public static void FireReclamationRequest(
            ManagementModelEntities context,
            Guid requestId,
            string eventName,
            IdentityToken identityToken,
            Object data)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            if (eventName == null)
            {
                throw new ArgumentNullException("eventName");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument { Name = RequestIdParameter, Value = requestId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = EventNameParameter, Value = eventName });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);
            // The Data argument is added only when data is present, so the workflow must handle it
            // being absent.
            if (data != null)
            {
                arguments.Add(new WorkflowOperationArgument { Name = DataParameter, Value = data.ToString() });
            }

            CreateWorkflowOperation(context, FireReclamation, arguments, false);
            context.SaveChanges();
        }

        /// <summary>
        /// Fires an event for a virtual machine.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="virtualMachineId"></param>
        /// <param name="eventName"></param>
        /// <param name="identityToken"></param>
        /// <param name="data"></param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "We respect CRUD for database entities")]
        public static void FireVirtualMachineEvent(
            ManagementModelEntities context,
            Guid virtualMachineId,
            string eventName,
            IdentityToken identityToken,
            Object data)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            if (eventName == null)
            {
                throw new ArgumentNullException("eventName");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument { Name = VirtualMachineIdParameter, Value = virtualMachineId.ToString() });
            arguments.Add(new WorkflowOperationArgument { Name = EventNameParameter, Value = eventName });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);

            if (data != null)
            {
                string dataString;
                // Dates use the sortable "s" pattern in the invariant culture, for example
                // 2010-03-05T14:30:00, so the workflow can parse them independent of the server's
                // culture.
                if (data is DateTime)
                {
                    dataString = ((DateTime)data).ToString("s", CultureInfo.InvariantCulture);
                }
                else
                {
                    // Any other data is sent as its ToString result.
                    dataString = data.ToString();
                }
                arguments.Add(new WorkflowOperationArgument { Name = DataParameter, Value = dataString });
            }

            CreateWorkflowOperation(context, FireVMEvent, arguments, false);
            context.SaveChanges();
        }

        /// <summary>
        /// Triggers an event to update notes of a virtual machine
        /// </summary>
        /// <param name="context"></param>
        /// <param name="identityToken"></param>
        /// <param name="virtualMachineId"></param>
        public static void TriggerUpdateMachineNotesRequest(
            ManagementModelEntities context,
            IdentityToken identityToken,
            Guid virtualMachineId)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument { Name = VirtualMachineIdParameter, Value = virtualMachineId.ToString() });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);

            // Queue an workflow operation for updating the notes field
            CreateWorkflowOperation(context, UpdateMachineNotes, arguments, false);

            context.SaveChanges();
        }

        /// <summary>
        /// Triggers an event to update Machine Owner
        /// </summary>
        /// <param name="context"></param>
        /// <param name="identityToken"></param>
        /// <param name="virtualMachineId"></param>
        public static void TriggerUpdateMachineOwnerRequest(
            ManagementModelEntities context,
            IdentityToken identityToken,
            Guid virtualMachineId)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument { Name = VirtualMachineIdParameter, Value = virtualMachineId.ToString() });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);

            // Queue an workflow operation to change the owner of the VM
            CreateWorkflowOperation(context, UpdateMachineOwner, arguments, false);

            context.SaveChanges();
        }

        /// <summary>
        /// Notify Group Admins of Lease Extension request
        /// </summary>
        /// <param name="context"></param>
        /// <param name="identityToken"></param>
        /// <param name="request">Lease Request to notify Admin about.</param>
        public static void NotifyGroupAdminOfLeaseExtensionRequest(
            ManagementModelEntities context,
            IdentityToken identityToken,    
            LeaseExtension request)
        { 
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            // The lease extension is serialized whole into a single argument value.
            arguments.Add(new WorkflowOperationArgument
                              {
                                  Name = LeaseExtensionRequestParameter,
                                  Value = SerializeUtils.SerializeEntity(request),
                              });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);
            CreateWorkflowOperation(context, NotifyAdminofExtensionRequest, arguments, false);
            context.SaveChanges();
        }


        /// <summary>
        /// Submit a request for reclamation
        /// </summary>
        /// <param name="context"></param>
        /// <param name="identityToken"></param>
        /// <param name="request">Reclamation request to submit.</param>
        public static void SubmitReclamationRequest(ManagementModelEntities context, IdentityToken identityToken, ReclamationRequest request)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument
            {
                Name = ReclamationRequestParameter,
                Value = SerializeUtils.SerializeEntity(request),
            });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);
            CreateWorkflowOperation(context, SubmitReclamationReq, arguments, false);
            context.SaveChanges();
        }

        /// <summary>
        /// Process Lease Extension Requests
        /// </summary>
        /// <param name="context">ManagementModelEntities to peform the operation</param>
        /// <param name="identityToken">Admin identity Token</param>
        /// <param name="approvedRequests">Approved lease extension requests.</param>
        /// <param name="rejectedRequests">Rejected lease extension requests.</param>
        public static void ProcessLeaseExtensionRequests(
            ManagementModelEntities context,
            IdentityToken identityToken,
            List<LeaseUpdate> approvedRequests,
            List<LeaseUpdate> rejectedRequests)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            if (approvedRequests == null)
            {
                throw new ArgumentNullException("approvedRequests");
            }

            if (rejectedRequests == null)
            {
                throw new ArgumentNullException("rejectedRequests");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument
                              {
                                  Name = ApprovedRequestsParameter,
                                  Value = SerializeUtils.SerializeEntity(approvedRequests),
                              });
            arguments.Add(new WorkflowOperationArgument
                              {
                                  Name = RejectedRequestsParameter,
                                  Value = SerializeUtils.SerializeEntity(rejectedRequests),
                              });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);

            // Queue an workflow operation to process the lease extension requests.
            CreateWorkflowOperation(context, ProcessLeaseExtRequests, arguments, false);
            // Approved requests are marked first and then rejected ones; a request id that matches
            // no stored request is skipped.
            foreach (var request in Enumerable.Concat(approvedRequests, rejectedRequests))
            { 
                SetRequestToProcessingState(context, request.RequestID, false);    
            }

            // The operation, its arguments and the state changes are saved in one call, so the
            // queued operation and the Processing state are written together.
            context.SaveChanges();
        }

        /// <summary>
        /// Process Requests that are awaiting physical approval.
        /// </summary>
        /// <param name="context">ManagementModelEntities to peform the operation</param>
        /// <param name="identityToken">Admin identity Token</param>
        /// <param name="approvedRequests">Approved provision (and any associated power action) requests.</param>
        /// <param name="rejectedRequests">Rejected provision (and any associated power action) requests.</param>
        public static void ProcessMachineRequests(
            ManagementModelEntities context,
            IdentityToken identityToken,
            List<RequestUpdate> approvedRequests,
            List<RequestUpdate> rejectedRequests)
        { 
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            if (approvedRequests == null)
            {
                throw new ArgumentNullException("approvedRequests");
            }

            if (rejectedRequests == null)
            {
                throw new ArgumentNullException("rejectedRequests");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument
                              {
                                  Name = ApprovedRequestsParameter,
                                  Value = SerializeUtils.SerializeEntity(approvedRequests),
                              });
            arguments.Add(new WorkflowOperationArgument
                              {
                                  Name = RejectedRequestsParameter,
                                  Value = SerializeUtils.SerializeEntity(rejectedRequests),
                              });
            AddIdentityTokenToWorkflowArguments(identityToken, arguments);

            // Queue an workflow operation to process the requests
            CreateWorkflowOperation(context, ProcessRequests, arguments, false);
            // Each listed request is marked Processing before the single save, so the workflow
            // operation and the state changes are written together.
            foreach (var request in Enumerable.Concat(approvedRequests, rejectedRequests))
            {
                SetRequestToProcessingState(context, request.RequestID, false);
            }

            context.SaveChanges();
        }

        /// <summary>
        /// Fire an event for a virtual machine Id.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="virtualMachineId"></param>
        /// <param name="eventName"></param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "We respect CRUD for database entities")]
        public static void FireMachineOperationEvent(
            ManagementModelEntities context,
            Guid virtualMachineId,
            string eventName)
        {
            // With no dictionary, only the virtual machine id is passed as an argument.
            FireMachineOperationEvent(context, virtualMachineId, eventName, null);
        }

        /// <summary>
        /// Fire an event for a virtual machine Id.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="virtualMachineId"></param>
        /// <param name="eventName"></param>
        /// <param name="objectDictionary"></param>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "We respect CRUD for database entities")]
        public static void FireMachineOperationEvent(
            ManagementModelEntities context, 
            Guid virtualMachineId, 
            string eventName, 
            IDictionary<string, object> objectDictionary)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (eventName == null)
            {
                throw new ArgumentNullException("eventName");
            }

            var arguments = new Collection<WorkflowOperationArgument>();
            arguments.Add(new WorkflowOperationArgument { Name = VirtualMachineIdParameter, Value = virtualMachineId.ToString() });
            // Each dictionary entry becomes its own argument named by its key, with the value
            // serialized; keys that match built-in names such as VirtualMachineId produce
            // duplicate argument names.
            if (objectDictionary != null)
            {
                foreach (var kvp in objectDictionary)
                {
                    arguments.Add(new WorkflowOperationArgument { Name = kvp.Key, Value = SerializeUtils.SerializeEntity(kvp.Value) });
                }
            }

            // The event name itself is used as the operation name, unlike the other methods, which
            // use fixed operation names, and no identity arguments are added.
            CreateWorkflowOperation(context, eventName, arguments, false);
            context.SaveChanges();
        }

        /// <summary>
        /// Creates a workflow operation to be run.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="operationName"></param>
        /// <param name="arguments"></param>
        /// <param name="saveContext"></param>
        /// <returns> The submitted workflow operation</returns>
        public static WorkflowOperation CreateWorkflowOperation(
            ManagementModelEntities context,
            string operationName,
            IEnumerable<WorkflowOperationArgument> arguments)
        {
            // Saved at once, so the caller has the operation's id.
            return CreateWorkflowOperation(context, operationName, arguments, true);
        }

        public static WorkflowOperation CreateWorkflowOperation(
            ManagementModelEntities context,
            string operationName,
            IEnumerable<WorkflowOperationArgument> arguments,
            bool saveContext)
        {
            // add the operation to the context
            var operation = new WorkflowOperation { OperationName = operationName };
            // The operation must be added before the arguments are linked to it, because SetLink
            // needs both entities tracked by the context.
            context.AddToWorkflowOperations(operation);

            // add the arguments to the context, and link them to the operation.
            foreach (var argument in arguments)
            {
                context.AddToWorkflowOperationArguments(argument);
                // Linking sets the argument's WorkflowOperation navigation, so saving writes the
                // argument against this operation.
                context.SetLink(argument, "WorkflowOperation", operation);
            }

            // if the flag was set to true, save the context
            if (saveContext)
            {
                context.SaveChanges();
            }

            return operation;
        }

        /// <summary>
        /// Adds the machine properties to the given arguments.
        /// </summary>
        /// <param name="machineProperties"></param>
        /// <param name="arguments"></param>
        public static void AddMachinePropertiesToWorkflowArguments(IEnumerable<NameValue> machineProperties, Collection<WorkflowOperationArgument> arguments)
        {
            // build the list of additional properties
            foreach (var property in machineProperties)
            {
                // Each property yields two arguments: its value, and a companion named with an
                // ".isRuntime" suffix holding the runtime flag. For example Memory with IsRuntime
                // true gives "Memory" and "Memory.isRuntime" = "True".
                arguments.Add(new WorkflowOperationArgument { Name = property.Name, Value = property.Value });
                // The flag text comes from Convert.ToString of a boolean, which gives "True" or
                // "False".
                arguments.Add(new WorkflowOperationArgument { Name = string.Format(CultureInfo.CurrentCulture, "{0}.isRuntime", property.Name), Value = Convert.ToString(property.IsRuntime, CultureInfo.CurrentCulture) });
            }
        }

        /// <summary>
        /// Adds the identity token to the workflow arguments.
        /// </summary>
        /// <param name="identityToken"></param>
        /// <param name="arguments"></param>
        public static void AddIdentityTokenToWorkflowArguments(IdentityToken identityToken, Collection<WorkflowOperationArgument> arguments)
        {
            if (identityToken == null)
            {
                throw new ArgumentNullException("identityToken");
            }

            // The identity user is always added; the impersonating user is added only when it is
            // non-empty, so the workflow must handle its absence.
            arguments.Add(new WorkflowOperationArgument { Name = IdentityUserParameter, Value = identityToken.User });
            if (!string.IsNullOrEmpty(identityToken.ImpersonatingUser))
            {
                arguments.Add(new WorkflowOperationArgument { Name = ImpersonatingUserParameter, Value = identityToken.ImpersonatingUser });
            }
        }

        /// <summary>
        /// Sets a stored request's state to Processing when the id is found; an unknown id is
        /// ignored. It saves only when saveChanges is true, otherwise the change waits for the
        /// caller's save.
        /// </summary>
        private static void SetRequestToProcessingState(ManagementModelEntities ctx, Guid reqId, bool saveChanges)
        {
            // The request is looked up through the data service query, so each call makes a round
            // trip to the service.
            var req = ctx.Requests.Where(r => r.RequestID == reqId).FirstOrDefault();
            if (req != null)
            {
                req.RequestState = RequestProcessingState;
                // UpdateObject marks the tracked request as modified; without it the new state
                // would not be sent when the context is saved.
                ctx.UpdateObject(req);
            }

            if (saveChanges)
            {
                ctx.SaveChanges();
            }
        }

        #endregion
    }
}
