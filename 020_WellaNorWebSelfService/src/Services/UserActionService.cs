namespace WellaNor.Web.SelfService.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Mvc;
    using WellaNor.AmazonWSModel;
    using WellaNor.Common.Enums;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Services;
    using WellaNor.Web.Common.Utilities;

    #endregion

    /// <summary>
    /// User Action Service.
    /// </summary>
    public class UserActionService : IUserActionService
    {
        #region Standard Actions

        /// <summary>
        /// String representation of the Export Certificate user action.
        /// </summary>
        private const string StandardExportCertificate = "ExportCertificate";

        /// <summary>
        /// String representation of the New Snapshot user action.
        /// </summary>
        private const string StandardNewSnapshot = "NewSnapshot";

        /// <summary>
        /// String representation of the ReconfigureMachine user action.
        /// </summary>
        private const string StandardReconfigureMachine = "ReconfigureMachine";

        /// <summary>
        /// String representation of the AddComponents user action.
        /// </summary>
        private const string StandardAddComponents = "AddComponents";

        /// <summary>
        /// String representation of the RemoveComponent user action.
        /// </summary>
        private const string StandardRemoveComponent = "RemoveComponent";

        /// <summary>
        /// String representation of the ShowConsoleTicket user action.
        /// </summary>
        private const string StandardShowConsoleTicket = "ShowConsoleTicket";

        /// <summary>
        /// String representation of the Change Lease machine event.
        /// </summary>
        private const string WorkflowChangeLease = "ChangeLease";

        /// <summary>
        /// String representation of the Change Lease Reactivate machine event.
        /// </summary>
        private const string WorkflowChangeLeaseReactivate = "ChangeLease_Reactivate";

        /// <summary>
        /// String representation of the Change Lease Extend machine event.
        /// </summary>
        private const string WorkflowChangeLeaseExtendLease = "ChangeLease_Extend";

        /// <summary>
        /// String representation of the Destroy Physical machine event.
        /// </summary>
        private const string WorkflowDestroyPhysical = "Destroy_Physical";

        /// <summary>
        /// String representation of the Approve request action.
        /// </summary>
        private const string RequestApprove = "Approve";

        /// <summary>
        /// String representation of the Reject request action.
        /// </summary>
        private const string RequestReject = "Reject";

        #endregion

        #region Machine States

        /// <summary>
        /// Gets a list of states for an active machine.
        /// </summary>
        private static readonly string[] activeStates = new string[] { "On", "Off", "Active", "Expired" };

        /// <summary>
        /// Gets all leased states.
        /// </summary>
        private static readonly string[] leasedStates = new string[]
        {
            "On", 
            "Off", 
            "TurningOn", 
            "TurningOff", 
            "Suspending", 
            "ShuttingDown", 
            "Rebooting", 
            "Resetting", 
            "InstallTools", 
            "Expired"
        };

        /// <summary>
        /// Gets all remote console states.
        /// </summary>
        private static readonly string[] remoteConsoleStates = new string[]
        {
            "On", 
            "TurningOn", 
            "TurningOff", 
            "Rebooting", 
            "ShuttingDown"
        };

        /// <summary>
        /// Gets all reconfigure pending states.
        /// </summary>
        private static readonly string[] reconfigurePendingStates = new string[]
        {
            "ReconfigureVM.WaitingForExecution", 
            "ReconfigureVM.QueuedForOwner", 
            "ReconfigureVM.FailedWaitingForRetry"
        };

        #endregion

        /// <summary>
        /// Initializes a new instance of the UserActionService class.
        /// </summary>
        /// <param name="sessionFactory">The business session factory.</param>
        /// <param name="appAppearanceService">App appearance service instance.</param>
        public UserActionService(IBusinessSessionFactory sessionFactory, IAppAppearanceService appAppearanceService)
        {
            this.SessionFactory = sessionFactory;
            this.AppAppearanceService = appAppearanceService;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the business session factory.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Gets or sets the service instance for getting the app appearance settings.
        /// </summary>
        protected IAppAppearanceService AppAppearanceService { get; set; }

        #endregion

        #region IUserActionService

        /// <summary>
        /// Returns all user actions allowed for the given machine instance.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="isInAdminInterface">Indicates whether this method is being called from the admin interface code.</param>
        /// <returns>A list of user actions for the given machine.</returns>
        public virtual IEnumerable<UserAction> GetAllowedMachineUserActions(IPrincipal user, VirtualMachine machine, bool isInAdminInterface)
        {
            var actions = new List<UserAction>();
            AppAppearance appAppearance = this.AppAppearanceService.GetAppAppearance();

            // Create a context (for Amazon only atm) to be used throughout this user action call
            IBusinessSession session = this.SessionFactory.CreateSession();
            // Only cloud machines get a model context; for every other type it stays null, and the
            // SSH builder then falls back to the machine name as the address.
            AmazonWSModelEntities amazonContext = null;
            if (machine.MachineType == (byte)MachineType.Cloud)
            {
                amazonContext = session.GetContext<AmazonWSModelEntities>();
            }

            // Add standard user actions.
            actions.AddRange(GetAllowedStandardMachineUserActions(user, machine, amazonContext, isInAdminInterface, appAppearance));

            // Add dynamic workflow events.
            actions.AddRange(this.GetAllowedWorkflowEventUserActions(user, machine));

            // Add dynamic machine operations.
            actions.AddRange(GetAllowedMachineOperationUserActions(user, machine));

            return actions;
        }

        /// <summary>
        /// Returns a built user action for the given user action id.
        /// </summary>
        /// <param name="userActionId">The user action id.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>A user action.</returns>
        public virtual UserAction GetMachineUserAction(string userActionId, VirtualMachine machine)
        {
            if (machine != null && userActionId != null)
            {
                UserActionType actionType = this.GetMachineUserActionType(userActionId);
                if (actionType == UserActionType.WorkflowEvent)
                {
                    // Re-derive the user action so that our update of the friendly text is applicable.
                    return this.BuildWorkflowEventUserAction(userActionId, machine.VirtualMachineExt.VirtualMachineID);
                }
                else if (actionType == UserActionType.MachineOperation)
                {
                    // Re-derive the user action so that out update of the friendly text is applicable.
                    MachineOperation operation = this.GetMachineOperationForUserAction(machine, userActionId);
                    if (operation != null)
                    {
                        return BuildMachineOperationUserAction(machine, operation);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a built more details User Action.
        /// </summary>
        /// <returns>A user action.</returns>
        public virtual UserAction GetGenericMoreDetailsAction()
        {
            UserAction userAction = new UserAction();

            userAction.UserActionId = BuildUserActionId(UserActionType.Standard, "MoreDetails");
            // The text comes from the resource file using the full id as the key; an id with no
            // entry gives null text.
            userAction.Text = Resources.UserActions.ResourceManager.GetString(userAction.UserActionId);
            userAction.GroupIndex = 0;
            userAction.Image = UserActionService.BuildImageUrl(new UrlHelper(HttpContext.Current.Request.RequestContext), "viewProperties.png");
            userAction.ResultType = UserActionResultType.PartialView;

            return userAction;
        }

         /// <summary>
        /// Returns the user friendly name of the task for the user action specified by the given id. 
        /// Returns null if a user action with the given id cannot be found.
        /// </summary>
        /// <param name="userActionId">The user action id.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>The task for the user action specified by the given id.</returns>
        public virtual string GetTaskForMachineUserAction(string userActionId, VirtualMachine machine)
        {
            if (!string.IsNullOrEmpty(userActionId))
            {
                UserActionType actionType = this.GetMachineUserActionType(userActionId);
                if (actionType == UserActionType.WorkflowEvent)
                {
                    string actionName = this.GetActionNameFromUserActionId(UserActionType.WorkflowEvent, userActionId);
                    if (!string.IsNullOrEmpty(actionName))
                    {
                        // Every lease variant reports as "Change Lease". The other names are
                        // returned as they are, so event names with spaces removed show without
                        // spaces.
                        if (string.Equals(actionName, UserActionService.WorkflowChangeLease, StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(actionName, UserActionService.WorkflowChangeLeaseExtendLease, StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(actionName, UserActionService.WorkflowChangeLeaseReactivate, StringComparison.OrdinalIgnoreCase))
                        {
                            return "Change Lease";
                        }
                        else if (string.Equals(actionName, UserActionService.WorkflowDestroyPhysical, StringComparison.OrdinalIgnoreCase))
                        {
                            return "Destroy";
                        }
                        else if (string.Equals(actionName, "TurnOn", StringComparison.OrdinalIgnoreCase))
                        {
                            return "Turn On";
                        }
                        else if (string.Equals(actionName, "TurnOff", StringComparison.OrdinalIgnoreCase))
                        {
                            return "Turn Off";
                        }
                        else
                        {
                            return actionName;
                        }
                    }
                }
                else if (actionType == UserActionType.MachineOperation)
                {
                    MachineOperation operation = this.GetMachineOperationForUserAction(machine, userActionId);
                    if (operation != null)
                    {
                        return operation.Name;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the user action type for the given user action id.
        /// </summary>
        /// <param name="userActionId">The user action id.</param>
        /// <returns>The user action type.</returns>
        public virtual UserActionType GetMachineUserActionType(string userActionId)
        {
            if (userActionId != null)
            {
                // Prefix matching ignores case. Any id without a workflow or operation prefix
                // counts as Standard, and so does a null id.
                if (userActionId.StartsWith(UserActionType.WorkflowEvent.ToString() + "_", StringComparison.OrdinalIgnoreCase))
                {
                    return UserActionType.WorkflowEvent;
                }

                if (userActionId.StartsWith(UserActionType.MachineOperation.ToString() + "_", StringComparison.OrdinalIgnoreCase))
                {
                    return UserActionType.MachineOperation;
                }
            }

            return UserActionType.Standard;
        }

        /// <summary>
        /// Returns all user actions allowed for the given reclamation request instance.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="request">The reclamation request instance.</param>
        /// <returns>A list of user actions for the given request.</returns>
        public virtual IEnumerable<UserAction> GetAllowedReclamationRequestUserActions(IPrincipal user, ReclamationRequest request)
        {
            List<UserAction> actions = new List<UserAction>();

            // This query gets a list of available transitions for requests currently waiting owner approval.
            List<WorkflowStateEvent> events = this.GetAllWorkflowStateEvents().Where(wse => 
                wse.WorkflowInfo.WorkflowID == request.WorkflowID.Value && 
                wse.StateName == request.RequestState && 
                wse.UserEvent == true).ToList();

            UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
            foreach (WorkflowStateEvent e in events)
            {
                string action = e.EventName;

                switch (action)
                {
                    case UserActionService.RequestReject:
                    case UserActionService.RequestApprove:
                        // Build the User Action object.
                        UserAction userAction = new UserAction();
                        userAction.UserActionId = BuildUserActionId(UserActionType.ReclamationEvent, action);
                        userAction.Text = Resources.UserActions.ResourceManager.GetString(userAction.UserActionId);
                        // The icon file name is the action name in lower case, for example
                        // "approve.png".
                        userAction.Image = UserActionService.BuildImageUrl(urlHelper, string.Format(CultureInfo.CurrentCulture, "{0}.png", action.ToLower(CultureInfo.CurrentCulture)));
                        userAction.ResultType = UserActionResultType.PartialView;
                        userAction.ItemId = request.RequestID;

                        string machineAction = action == UserActionService.RequestReject ? MVCCore.Request.ActionNames.RejectReclamationRequest : MVCCore.Request.ActionNames.ApproveReclamationRequest;
                        userAction.ActionRoute = urlHelper.Action(machineAction, MVCCore.Request.Name);
                        actions.Add(userAction);
                        break;
                    default:
                        break;
                }
            }

            return actions;
        }

        /// <summary>
        /// Returns all user actions allowed for the given machine request instance.
        /// </summary>
        /// <param name="request">The machine request instance.</param>
        /// <returns>A list of user actions for the given request.</returns>
        public virtual IEnumerable<UserAction> GetOwnerApprovalRequestUserActions(Request request)
        {
            List<UserAction> actions = new List<UserAction>();

            string[] actionNames = new string[] { UserActionService.RequestApprove, UserActionService.RequestReject };
            UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
            foreach (string action in actionNames)
            {
                string userActionId = BuildUserActionId(UserActionType.OwnerApproval, action);

                UserAction userAction = new UserAction();
                userAction.UserActionId = userActionId;
                userAction.Text = Resources.UserActions.ResourceManager.GetString(userAction.UserActionId);
                userAction.Image = UserActionService.BuildImageUrl(urlHelper, string.Format(CultureInfo.CurrentCulture, "{0}.png", action.ToLower(CultureInfo.CurrentCulture)));
                userAction.ItemId = request.RequestID;

                string machineAction = action == UserActionService.RequestReject ? MVCCore.Request.ActionNames.RejectNewMachineRequest : MVCCore.Request.ActionNames.ApproveNewMachineRequest;
                userAction.ResultType = UserActionResultType.PartialView;
                // The id goes into the route so that the controller can tell which choice was
                // made. The same two choices are always offered, whatever the request state.
                userAction.ActionRoute = urlHelper.Action(machineAction, MVCCore.Request.Name, new { userAction = userActionId });

                actions.Add(userAction);
            }

            return actions;
        }

        /// <summary>
        /// Returns all user actions allowed for the given approval item instance.
        /// </summary>
        /// <param name="approvalItem">The approval item instance.</param>
        /// <returns>A list of user actions for the given approval item.</returns>
        public virtual IEnumerable<UserAction> GetOwnerApprovalRequestUserActions(ApprovalInstanceItem approvalItem)
        {
            List<UserAction> actions = new List<UserAction>();

            string[] actionNames = new string[] { UserActionService.RequestApprove, UserActionService.RequestReject };
            UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
            foreach (string action in actionNames)
            {
                string userActionId = BuildUserActionId(UserActionType.OwnerApprovalMultiLevel, action);

                UserAction userAction = new UserAction();
                userAction.UserActionId = userActionId;
                userAction.Text = Resources.UserActions.ResourceManager.GetString(userAction.UserActionId);
                userAction.Image = UserActionService.BuildImageUrl(urlHelper, string.Format(CultureInfo.CurrentCulture, "{0}.png", action.ToLower(CultureInfo.CurrentCulture)));
                userAction.ItemId = approvalItem.Id;

                string machineAction = action == UserActionService.RequestReject ? MVCCore.Request.ActionNames.RejectReconfigureRequest : MVCCore.Request.ActionNames.ApproveReconfigureRequest;
                userAction.ResultType = UserActionResultType.PartialView;
                userAction.ActionRoute = urlHelper.Action(machineAction, MVCCore.Request.Name, new { userAction = userActionId });

                actions.Add(userAction);
            }

            return actions;
        }

        /// <summary>
        /// Returns true if the given machine user action is destroy.
        /// </summary>
        /// <param name="taskName">The user friendly name of the task.</param>
        /// <returns>True if the given task name is destroy.</returns>
        public virtual bool IsDestroyTask(string taskName)
        {
            // The comparison is exact and case-sensitive against the name
            // GetTaskForMachineUserAction returns for destroy events.
            return string.Equals(taskName, "Destroy");
        }

        /// <summary>
        /// Returns the user action name from the given user action id.
        /// </summary>
        /// <param name="actionType">The user action type.</param>
        /// <param name="userActionId">The user action id.</param>
        /// <returns>The user action name.</returns>
        public virtual string GetActionNameFromUserActionId(UserActionType actionType, string userActionId)
        {
            // The prefix length is the type name plus an underscore. For example, "WorkflowEvent_"
            // is 14 characters, so "WorkflowEvent_TurnOff" gives "TurnOff". An id no longer than
            // the prefix gives null. The prefix itself is not checked, so the caller must pass the
            // matching type.
            int actionIdStart = ((actionType).ToString() + "_").Length;
            if (!string.IsNullOrEmpty(userActionId) && userActionId.Length > actionIdStart)
            {
                return userActionId.Substring(actionIdStart);
            }

            return null;
        }

        #endregion

        #region Standard Machine Actions

        /// <summary>
        /// Returns the current machine state.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>The current machine state.</returns>
        private static string CurrentVMState(VirtualMachine machine)
        {
            if (machine == null)
            {
                return string.Empty;
            }

            // A running task takes priority over the stored state. For example, a machine stored
            // as "On" with task "Rebooting" counts as "Rebooting" in every state check.
            return machine.CurrentTask ?? machine.VirtualMachineState;
        }

        #region Determiners

        #region Roles

        /// <summary>
        /// Returns true if the given user is a machine group manager.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="groupName">The group name.</param>
        /// <returns>True if the given user is a machine group manager</returns>
        private static bool IsUserGroupManager(IPrincipal user, string groupName)
        {
            if (groupName != null)
            {
                // A null group gives false. The support-user and lease role checks, which build
                // the same kind of name, have no such guard.
                string groupAdminRoleName = groupName.ToGroupScopedTaskName("Manage Any Group Virtual Machine");
                return user.IsInRole(groupAdminRoleName);
            }
                
            return false;
        }

        /// <summary>
        /// Returns true if the given user is an enterprise admin.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <returns>True if the given user is an enterprise admin</returns>
        private static bool IsUserEnterpriseAdmin(IPrincipal user)
        {
            // An "Enterprise Admin" is a system user with the "Manage Hosts" role.
            return user.IsInRole("Manage Hosts");
        }

        /// <summary>
        /// Returns true if the given user a support user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="groupName">The group name.</param>
        /// <returns>True if the given user is support user</returns>
        private static bool IsUserSupportUser(IPrincipal user, string groupName)
        {
            // groupName must not be null here, because the extension is called on it.
            return user.IsInRole(groupName.ToGroupScopedTaskName("Operate On Behalf Of User"));
        }

        /// <summary>
        /// Returns true if the given user is the machine owner.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The virtual machine instance.</param>
        /// <returns>True if the given user is the machine owner.</returns>
        private static bool IsUserOwner(IPrincipal user, VirtualMachine machine)
        {
            return (user != null && machine != null && machine.VirtualMachineExt.UserName == user.Identity.Name);
        }

        /// <summary>
        /// Returns true if the given user has an elevated role such as group manager, enterprise admin, or support user.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the user has an elevated role.</returns>
        private static bool IsMoreThanBasicUser(IPrincipal user, VirtualMachine machine)
        {
            string groupName = machine.VirtualMachineExt.GroupName;
            return IsUserGroupManager(user, groupName) || IsUserEnterpriseAdmin(user) || IsUserSupportUser(user, groupName);
        }

        /// <summary>
        /// Returns true if the VM is active.
        /// </summary>
        /// <param name="machine">The virtual machine instance.</param>
        /// <returns>True if the VM is active.</returns>
        private static bool IsVMActive(VirtualMachine machine)
        {
            return machine != null && activeStates.Contains(CurrentVMState(machine));
        }

        /// <summary>
        /// Returns true if the VM is in a leased state.
        /// </summary>
        /// <param name="machine">The virtual machine instance.</param>
        /// <returns>True if the VM is in a leased state.</returns>
        private static bool IsVMLeased(VirtualMachine machine)
        {
            return machine != null && leasedStates.Contains(CurrentVMState(machine));
        }

        /// <summary>
        /// Returns whether or not the given machine is archived.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>Whether or not the given machine is archived.</returns>
        private static bool IsVMArchived(VirtualMachine machine)
        {
            // "Archived" means the expiry date has passed, compared with DateTime.Now, so the
            // result depends on the server's local clock.
            return machine != null && machine.Expires != null && machine.Expires.Value < DateTime.Now;
        }

        /// <summary>
        /// Returns true if the virtual machine is a hypervisor.
        /// </summary>
        /// <param name="machine">The virtual machine instance.</param>
        /// <returns>True if the virtual machine is a hypervisor.</returns>
        private static bool IsHypervisor(VirtualMachine machine)
        {
            return machine.BlueprintType == (byte)BlueprintType.Hypervisor;
        }

        /// <summary> 
        /// Returns true if the host is available to join cluster.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the host is available to join cluster.</returns>
        private static bool IsHostAvailableToJoinCluster(VirtualMachine machine)
        {
            if (machine != null)
            {
                var vmTemplateProperty = machine.VirtualMachineTemplate.VirtualMachineTemplateProperties.Where(vmtp => vmtp.PropertyName == "__menusecurity_joinvc").FirstOrDefault();

                if (vmTemplateProperty != null)
                {
                    // Unlike the custom-action check, this compares the text with "True" ignoring
                    // case, so "1" counts as false.
                    return vmTemplateProperty.PropertyValue.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
                }

                // If the property is not present then the default is false.
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns whether or not the given virtual machine contains the given property.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>True if the machine is contains the property, false otherwise.</returns>
        private static bool IsPropertyPresentInVirtualMachine(VirtualMachine machine, string propertyName)
        {
            // A property with an empty value counts as absent.
            return machine.VirtualMachineProperties.Any(p => p.PropertyName == propertyName && !string.IsNullOrEmpty(p.PropertyValue));
        }

        /// <summary>
        /// Returns true if the user can only have the action if it is allowed by the template.
        /// If the user is more than a basic user allow action.
        /// Else if the hidden property is present use the value from property table to allow action.
        /// If the hidden property is not present or its value is invalid deny the action.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The virtual machine.</param>
        /// <param name="hiddenPropertyName">The property.</param>
        /// <returns>True if the user can have the action.</returns>
        private static bool IsCustomActionPermittedByTemplate(bool isMoreThanBasicUser, VirtualMachine machine, string hiddenPropertyName)
        {
            // If the user is more than a basic user then they are allowed to perform the action.
            if (isMoreThanBasicUser)
            {
                return true;
            }

            // Find the hidden property.
            var vmTemplateProperty = machine.VirtualMachineTemplate.VirtualMachineTemplateProperties.Where(vmtp => vmtp.PropertyName == hiddenPropertyName).FirstOrDefault();

            bool performAction = false;

            // If the property does not exist then the action is not allowed.
            if (vmTemplateProperty != null)
            {
                // TryParse sets performAction to false when it fails, so the final return also
                // denies in that case.
                bool tryResult = bool.TryParse(vmTemplateProperty.PropertyValue, out performAction);

                if (tryResult)
                {
                    return performAction;
                }
            }

            // The value of the property cannot be determined so return false (deny the action).
            return performAction;
        }

        #endregion

        #region Machine State

        /// <summary>
        /// Returns true if the machine is manageable.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>
        /// True if the machine is manageable.
        /// </returns>
        private static bool CanEditMachine(VirtualMachine machine)
        {
            return machine != null && machine.IsManaged;
        }

        /// <summary>
        /// Returns true if the given machine can reconfigure in its current state.
        /// </summary>
        /// <param name="isAdmin">Is admin indicator.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can reconfigure in its current state.</returns>
        private static bool CanReconfigureMachine(bool isAdmin, VirtualMachine machine)
        {
            // Only vSphere machines, or proxy components, can be reconfigured. Admins skip the
            // template's IsReconfigureAllowed flag but not the state checks.
            if (machine != null && (machine.VirtualMachineExt.EndpointInterfaceType == "vSphere" || (machine.MachineType == (byte)MachineType.Proxy && machine.IsComponent)))
            {
                if (machine.VirtualMachineTemplate != null)
                {
                    if (isAdmin || machine.VirtualMachineTemplate.IsReconfigureAllowed)
                    {
                        // The machine must be active, not missing, and not expired.
                        if (IsVMActive(machine)
                            && !machine.IsMissing && (machine.Expires == null || machine.Expires >= DateTime.Now)
                            && !reconfigurePendingStates.Contains(machine.CurrentTask))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can execute a reconfiguration operation in its current state.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can execute a reconfiguration in its current state.</returns>
        private static bool CanExecuteReconfigure(VirtualMachine machine)
        {
            if (machine != null)
            {
                string currentVmState = CurrentVMState(machine);

                // Execute is offered for retry, waiting and scheduled. Cancel adds
                // waiting-for-approval and queued-for-owner, so a request awaiting approval can be
                // cancelled but not run.
                return currentVmState == "Reconfigure.WaitingForRetry" || currentVmState == "Reconfigure.WaitingForExecution" || currentVmState == "Reconfigure.Scheduled";
            }

            return false;
        }

        /// <summary>
        /// Returns true if the machine can cancel a reconfiguration operation in its current state.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can cancel a reconfiguration operation in its current state.</returns>
        private static bool CanCancelReconfigure(VirtualMachine machine)
        {
            if (machine != null)
            {
                string currentVmState = CurrentVMState(machine);

                return currentVmState == "Reconfigure.WaitingForRetry" || currentVmState == "Reconfigure.WaitingForExecution" || currentVmState == "Reconfigure.WaitingForApproval" || currentVmState == "Reconfigure.QueuedForOwner" || currentVmState == "Reconfigure.Scheduled";
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine is add components state.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can add components in its current state.</returns>
        private static bool CanAddComponents(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            return machine != null
                && machine.IsManaged
                && machine.MachineType == (byte)MachineType.AppManager
                && UserActionService.IsVMActive(machine)
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_addmachines");
        }

        /// <summary>
        /// Returns true if the given machine is a removeable component state.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can remove components in its current state.</returns>
        private static bool CanRemoveComponent(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            if (machine != null
                && machine.IsManaged
                && machine.IsComponent
                && machine.MachineType != (byte)MachineType.Proxy
                && UserActionService.IsVMActive(machine)
                && (machine.CurrentTask == null || machine.IsMissing))
            {
                return IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_destroy");
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine registration can be updated.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>        
        /// <returns>True if the given machine can update registration.</returns>
        private static bool CanUpdateRegistration(IPrincipal user, VirtualMachine machine)
        {
            return machine != null && (machine.MachineType == (byte)MachineType.Virtual && user.IsInRole("Register Virtual Machine"));
        }

        /// <summary>
        /// Returns true if the given machine can be provisioned.
        /// </summary>
        /// <param name="isGroupManager">Is group manager indicator.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be provisioned.</returns>
        private static bool CanProvisionMachine(bool isGroupManager, VirtualMachine machine)
        {
            if (isGroupManager && machine != null && machine.MachineType == (byte)MachineType.Physical && !machine.IsManaged)
            {
                // UCS machines without a service profile property can be provisioned and those
                // with one can be imported, so the two actions are exclusive for UCS hardware.
                // Other endpoints offer both.
                var managementEndpoint = machine.PhysicalMachine == null || machine.PhysicalMachine.PhysicalController == null ? null : machine.PhysicalMachine.PhysicalController.ManagementEndpoint;

                if (managementEndpoint != null && managementEndpoint.InterfaceType == "CiscoUcs")
                {
                    // Determine if the machine is a Unallocated or Assigned Specialized Service Profile
                    return !machine.VirtualMachineProperties.Any(p => p.PropertyName == "Cisco.ServiceProfile.Dn");
                }

                // Not a Cisco UCS interface, therefore the machine can be provisioned.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can be imported.
        /// </summary>
        /// <param name="isGroupManager">Is group manager indicator.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be imported.</returns>
        private static bool CanImportMachine(bool isGroupManager, VirtualMachine machine)
        {
            if (isGroupManager && machine != null && machine.MachineType == (byte)MachineType.Physical && !machine.IsManaged)
            {
                var managementEndpoint = machine.PhysicalMachine == null || machine.PhysicalMachine.PhysicalController == null ? null : machine.PhysicalMachine.PhysicalController.ManagementEndpoint;

                if (managementEndpoint != null && managementEndpoint.InterfaceType == "CiscoUcs")
                {
                    // Determine if the machine is a Unallocated or Assigned Specialized Service Profile
                    return machine.VirtualMachineProperties.Any(p => p.PropertyName == "Cisco.ServiceProfile.Dn");
                }

                // Not a Cisco UCS interface, therefore the machine can be imported.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can connect back to its endpoint.
        /// </summary>
        /// <param name="isGroupManager">Is group manager indicator.</param>
        /// <param name="isEnterpriseAdmin">Is enterprise admin indicator.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can connect back to its endpoint.</returns>
        private static bool CanConnectToEndpoint(bool isGroupManager, bool isEnterpriseAdmin, VirtualMachine machine)
        {
            if (machine != null)
            {
                if (isGroupManager || isEnterpriseAdmin)
                {
                    return machine.MachineType == (byte)MachineType.Physical;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can connect via Rdp.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can connect via Rdp.</returns>
        private static bool CanConnectViaRdp(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            return
                // The machine must be turned on
                CurrentVMState(machine) == "On" 
                
                // If the template is set as applicable to more than basic users, proceed.
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_connect")
                
                // The machine doesn't have the SSH property (mutually-exclusive operating systems)
                && !UserActionService.IsPropertyPresentInVirtualMachine(machine, "Machine.SSH")

                // The guest os is not set or set to something other than linux
                && (string.IsNullOrEmpty(machine.GuestOSFamily) || machine.GuestOSFamily.StartsWith("Win", StringComparison.OrdinalIgnoreCase))

                // This item is not available for proxied systems or app managers
                && machine.MachineType != (byte)MachineType.Proxy
                && machine.MachineType != (byte)MachineType.AppManager;
        }

        /// <summary>
        /// Returns true if the given machine can connect via Ssh.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can connect via Ssh.</returns>
        private static bool CanConnectViaSsh(VirtualMachine machine)
        {
            return
                // We have allowed configurations
                machine != null
                && AppSettings.ShowConnectUsingSsh
                
                // The machine is on and has the SSH property
                && CurrentVMState(machine) == "On"
                && IsPropertyPresentInVirtualMachine(machine, "Machine.SSH")

                // This item is not available for app managers
                && machine.MachineType != (byte)MachineType.AppManager;
        }

        /// <summary>
        /// Returns true if the given machine is connect to VDI state.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>
        /// True if the given machine is connect to VDI state.
        /// </returns>
        private static bool CanConnectToVdiServer(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            return machine != null
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_connectVdi")
 
                // This item is not available for proxied systems or app managers
                && machine.MachineType != (byte)MachineType.AppManager
                && machine.MachineType != (byte)MachineType.Proxy
 
                // The VM is a component
                && machine.IsComponent

                // Machine does not belong to Kvm Endpoint
                && machine.VirtualMachineExt.EndpointInterfaceType != "Kvm"

                // It's leased
                && IsVMLeased(machine)
 
                // It's a VDI connect
                && IsPropertyPresentInVirtualMachine(machine, "VirtualMachine.VDI.Type");
        }

        /// <summary>
        /// Returns true if the given machine can be connected to via ICA.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be connected to via ICA.</returns>
        private static bool CanConnectViaIca(VirtualMachine machine)
        {
            return machine != null && AppSettings.ShowConnectUsingIca && machine.MachineType != (byte)MachineType.AppManager;
        }

        /// <summary>
        /// Returns true if the given machine can be connected to via Vmrc.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be connected to via Vmrc.</returns>
        private static bool CanConnectViaVmrc(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            // VMRC needs a proxied component in a console-capable state. VNC needs a Kvm endpoint.
            // KVM machines are kept out of VDI connect and Install Tools.
            return remoteConsoleStates.Contains(CurrentVMState(machine)) 
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_connect") 
                && machine.MachineType == (byte)MachineType.Proxy && machine.IsComponent;
        }

        /// <summary>
        /// Returns true if the given machine can be connected to via Vnc.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be connected to via Vnc.</returns>
        private static bool CanConnectViaVnc(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            return machine != null && remoteConsoleStates.Contains(CurrentVMState(machine)) 
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_connectVdi") 
                && machine.VirtualMachineExt.EndpointInterfaceType == "Kvm";
        }

        /// <summary>
        /// Returns true if the given machine can export certificate.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the machine is Amazon machine.</returns>
        private static bool CanExportCertificate(VirtualMachine machine)
        {
            return machine != null && machine.MachineType == (byte)MachineType.Cloud;
        }

        /// <summary>
        /// Returns true if the given machine can manage snapshot.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="appAppearance">The app appearance.</param>
        /// <returns>True if the given machine can manage snapshot.</returns>
        private static bool CanManageSnapshot(bool isMoreThanBasicUser, VirtualMachine machine, AppAppearance appAppearance)
        {
            string blueprintType = machine.VirtualMachineTemplate.InterfaceTypeId;
            if (appAppearance.EnableSnapshotManagement 
                && !machine.IsMissing 
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_snapshotmanagement")
                && (CurrentVMState(machine) == "On" || CurrentVMState(machine) == "Off"))
            {
                // Only vSphere blueprints can use snapshots, and only when the machine is on or
                // off. Both snapshot actions are added together.
                return blueprintType == "vSphere";
            }

            return false;
        }

        /// <summary>
        /// Returns true if it is possible to get an expiration reminder for the given machine.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the user can have an expiration reminder.</returns>
        private static bool CanGetExpirationReminder(IPrincipal user, VirtualMachine machine)
        {
            // Only the owner of a standalone machine whose expiry date is still in the future gets
            // a reminder.
            if (user != null && machine != null
                && IsUserOwner(user, machine) // User is the owner
                && machine.Expires != null // Machine as an expiration date
                && !IsVMArchived(machine) // Machine is not archived
                && CurrentVMState(machine) != "Disposing" // Machine's disposition state isn't disposing
                && CurrentVMState(machine) != "Expired" // Machine's current state isn't expired
                && !machine.IsComponent) // Machine is not a component of another
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the user can change lease.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="groupName">The group name.</param>
        /// <returns>True if the user can change lease.</returns>
        private static bool CanChangeLeaseAsGroupAdmin(IPrincipal user, VirtualMachine machine, string groupName)
        {
            // Uses the wider leased state list, which includes transitional states such as
            // TurningOn, while the user path requires an active state.
            return user != null && machine != null
                && IsVMLeased(machine) // Underlying state supports lease changes
                && user.IsInRole(groupName.ToGroupScopedTaskName("Change Machine Lease")) // User is a Group Admin
                && !machine.IsComponent; // Machine is not a component of another
        }

        /// <summary>
        /// Returns true if the virtual machine can be Join to logical cluster.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <param name="isEnterpriseAdmin">Is the user an enterprise admin.</param>
        /// <param name="isGroupManager">Is the user an group manager.</param>
        /// <param name="isSupportUser">Is the user a support user.</param>
        /// <returns>True if the virtual machine can join to logical cluster.</returns>
        private static bool CanJoinCluster(VirtualMachine machine, bool isEnterpriseAdmin, bool isGroupManager, bool isSupportUser)
        {
            if (machine != null && IsHypervisor(machine) && IsHostAvailableToJoinCluster(machine) && CurrentVMState(machine) == "On")
            {
                // Enterprise admins and group managers always qualify, and other users only as
                // support users. The effect is a plain OR of the three roles.
                if (!isEnterpriseAdmin && !isGroupManager)
                {
                    return isSupportUser;
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the user can change lease.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="groupName">The group name.</param>
        /// <returns>True if the user can change lease.</returns>
        private static bool CanChangeLease(IPrincipal user, VirtualMachine machine, string groupName)
        {
            // The negated role check hands lease changes by group admins to
            // CanChangeLeaseAsGroupAdmin, so this path is only for users without that role.
            return IsVMActive(machine) // Underlying state supports lease changes 
                   && !user.IsInRole(groupName.ToGroupScopedTaskName("Change Machine Lease")) // User is not a Group Admin
                   && !machine.IsComponent; // Machine is not a component of another
        }

        /// <summary>
        /// Returns true if the user can Vdi register or Vdi unregister.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the user can Vdi register or Vdi unregister.</returns>
        private static bool CanVdiRegisterOrUnregister(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            // Needs a more-than-basic user in addition to the VDI connect conditions. The Proxy
            // check here is already implied by CanConnectToVdiServer.
            return machine.MachineType != (byte)MachineType.Proxy
                   && CanConnectToVdiServer(isMoreThanBasicUser, machine)
                   && isMoreThanBasicUser;
        }

        /// <summary>
        /// Returns true if the user can install tools.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="groupName">The group name.</param>
        /// <returns>True if the user can install tools.</returns>
        private static bool CanInstallTools(IPrincipal user, VirtualMachine machine, string groupName)
        {
            return 
                // Only virtual and proxied machines
                (machine.MachineType == (byte)MachineType.Virtual || machine.MachineType == (byte)MachineType.Proxy) 
                
                // Group manager required
                && IsUserGroupManager(user, groupName)

                // VM has no existing task 
                && machine.CurrentTask == null 
                
                // VM not marked as missing
                && !machine.IsMissing
                
                // Not a Kvm Machine.
                && machine.VirtualMachineExt.EndpointInterfaceType != "Kvm";
        }

        /// <summary>
        /// Returns true if the given machine can be suspended.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be suspended.</returns>
        private static bool CanSuspendMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            if (machine.CurrentTask == null
                && (machine.MachineType == (byte)MachineType.Virtual || machine.MachineType == (byte)MachineType.Proxy)
                && !machine.IsMissing)
            {
                // Suspend uses the turn-off permission. Reset and reboot need both the turn-off
                // and turn-on permissions.
                return IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnoff");
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can be shutdown.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be shutdown.</returns>
        private static bool CanShutdownMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            return !machine.IsMissing && machine.CurrentTask == null && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnoff");
        }

        /// <summary>
        /// Returns true if the given machine can be reset.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be reset.</returns>
        private static bool CanResetMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            return !machine.IsMissing && machine.CurrentTask == null && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnoff") && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnon");
        }

        /// <summary>
        /// Returns true if the given machine can be reprovisioned.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be reprovisioned.</returns>
        private static bool CanReprovisionMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            if (machine.CurrentTask == null 
                && (machine.MachineType == (byte)MachineType.Virtual || machine.MachineType == (byte)MachineType.Physical))
            {
                return IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_reprovision");
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can be expired (archived).
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than a basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be expired (archived).</returns>
        private static bool CanExpireMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            if ((CurrentVMState(machine) == "On" || CurrentVMState(machine) == "Off") 
                && (machine.MachineType == (byte)MachineType.Virtual || machine.MachineType == (byte)MachineType.Proxy) // Only virtual (and VDI) machines can be expired
                && !IsVMArchived(machine) // Only machines not already archived can be Archived
                && !machine.IsComponent) // Only non-Components can be archived
            {
                return IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_expire");
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can destroyed.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be destroyed.</returns>
        private static bool CanDestroyMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            if (machine != null
                && (machine.CurrentTask == null || machine.IsMissing) 
                && !machine.IsComponent)
            {
                return IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_destroy");
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given machine can turn off - this is for physical machines only.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can turn off.</returns>
        private static bool CanTurnOffMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            // Physical machines do not have tasks.
            return (CurrentVMState(machine) == "Paused" || CurrentVMState(machine) == "On")
                && !machine.IsMissing
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnoff");
        }

        /// <summary>
        /// Returns true if the given machine can turn on - this is for physical machines only.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can turn on.</returns>
        private static bool CanTurnOnMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            // Physical machines do not have tasks.
            return (CurrentVMState(machine) == "Paused" || CurrentVMState(machine) == "Off")
                && !machine.IsMissing
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnon");
        }

        /// <summary>
        /// Returns true if the given machine can be reboot - this is for Virtual machine only.
        /// </summary>
        /// <param name="isMoreThanBasicUser">Is more than basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>True if the given machine can be reboot.</returns>
        private static bool CanRebootMachine(bool isMoreThanBasicUser, VirtualMachine machine)
        {
            return CurrentVMState(machine) == "On" 
                && !machine.IsMissing
                && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnoff") 
                   && IsCustomActionPermittedByTemplate(isMoreThanBasicUser, machine, "__menusecurity_turnon");
        }

        #endregion Machine State

        #endregion Determiners

        #region Builders

        /// <summary>
        /// Builds a standard user action id.
        /// </summary>
        /// <param name="actionType">The type of user action.</param>
        /// <param name="action">The system action (like ReconfigureMachine).</param>
        /// <returns>The standard user action id.</returns>
        private static string BuildUserActionId(UserActionType actionType, string action)
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}_{1}", (actionType).ToString(), action);
        }

        /// <summary>
        /// Builds a workflow user action id.
        /// </summary>
        /// <param name="eventName">The workflow state event name.</param>
        /// <returns>The workflow user action id.</returns>
        private static string BuildWorkflowUserActionId(string eventName)
        {
            // Spaces are removed so that an event named "Turn Off" gives the id
            // "WorkflowEvent_TurnOff". GetWorkflowEventImage and GetTaskForMachineUserAction match
            // against these space-free names.
            return UserActionService.BuildUserActionId(UserActionType.WorkflowEvent, eventName.Replace(" ", string.Empty));
        }

        /// <summary>
        /// Builds a action image url.
        /// </summary>
        /// <param name="urlHelper">Url helper instance.</param>
        /// <param name="image">Image file name.</param>
        /// <returns>Image url.</returns>
        private static string BuildImageUrl(UrlHelper urlHelper, string image)
        {
            return urlHelper.Content("~/Content/Images/Menu/" + image);
        }

        /// <summary>
        /// Returns all allowed standard machine user actions.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="amazonContext">When non-null, the AWS entities context to use inside the method call.</param>
        /// <param name="isInAdminInterface">Indicates whether this method is being called from the admin interface code.</param>
        /// <param name="appAppearance">The app appearance.</param>
        /// <returns>A list of standard machine user actions.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static IEnumerable<UserAction> GetAllowedStandardMachineUserActions(IPrincipal user, VirtualMachine machine, AmazonWSModelEntities amazonContext, bool isInAdminInterface, AppAppearance appAppearance)
        {
            List<UserAction> allowedActions = new List<UserAction>();

            if (machine != null)
            {
                // Calculated permissions used in the logic below
                string groupName = machine.VirtualMachineExt.GroupName;
                bool isUserGroupManager = UserActionService.IsUserGroupManager(user, groupName);
                bool isUserEnterpriseAdmin = UserActionService.IsUserEnterpriseAdmin(user);
                bool isUserSupportUser = UserActionService.IsUserSupportUser(user, groupName);
                bool isMoreThanBasicUser = IsMoreThanBasicUser(user, machine);
                bool isMachineManageable = CanEditMachine(machine);
                Guid machineID = machine.VirtualMachineExt.VirtualMachineID;

                if (isMachineManageable)
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.EditMachine.ToString(), "edit.png", MVCCore.Machine.ActionNames.EditMachine, 0, UserActionResultType.PartialView);
                }
                else
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ViewProperties.ToString(), "viewProperties.png", MVCCore.Machine.ActionNames.ViewProperties, 0, UserActionResultType.PartialView);
                }

                // For some reason this option not marked as IsAllowedToBulkMenuAction on the machine operation
                if (CanReconfigureMachine(isMoreThanBasicUser, machine))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, StandardReconfigureMachine, "viewProperties.png", MVCCore.Machine.ActionNames.ReconfigureMachine, 1, UserActionResultType.PartialView);
                }

                if (CanExecuteReconfigure(machine))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ExecuteReconfigureMachine.ToString(), "approve.png", MVCCore.Machine.ActionNames.ExecuteReconfigureMachine, 1, UserActionResultType.PartialView);
                }

                if (CanCancelReconfigure(machine))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.CancelReconfigureMachine.ToString(), "reject.png", MVCCore.Machine.ActionNames.CancelReconfigureMachine, 1, UserActionResultType.PartialView);
                }

                if (CanAddComponents(isMoreThanBasicUser, machine))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, UserActionService.StandardAddComponents, "installTools.png", MVCCore.AppService.ActionNames.AddComponents, 1, UserActionResultType.PartialView, false, MVCCore.AppService.Name);
                }

                if (CanRemoveComponent(isMoreThanBasicUser, machine))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, UserActionService.StandardRemoveComponent, "delete.png", MVCCore.AppService.ActionNames.RemoveComponent, 1, UserActionResultType.PartialView, true, MVCCore.AppService.Name);
                }

                if (isInAdminInterface)
                {
                    if (CanUpdateRegistration(user, machine))
                    {
                        UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.UpdateRegistration.ToString(), "edit.png", string.Empty, 0, UserActionResultType.ModalPopup);
                    }

                    if (CanProvisionMachine(isUserGroupManager, machine))
                    {
                        UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ProvisioningGroups.ToString(), "reprovision.png", string.Empty, 1, UserActionResultType.ModalPopup);
                    }

                    if (CanImportMachine(isUserGroupManager, machine))
                    {
                        UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ImportCiscoUcs.ToString(), "reprovision.png", string.Empty, 1, UserActionResultType.ModalPopup);
                    }

                    if (CanConnectToEndpoint(isUserGroupManager, isUserEnterpriseAdmin, machine))
                    {
                        UserAction userAction = BuildStandardUserAction(
                            machineID,
                            MachineAction.ConnectToEndpoint.ToString(),
                            "connect.png",
                            string.Empty,
                            1,
                            UserActionResultType.ModalPopup,
                            false,
                            false);

                        // The route is replaced with the external management URI, which may be
                        // empty when the controller URI cannot be parsed.
                        userAction.ActionRoute = GetEndpointActionRoute(machine);

                        allowedActions.Add(userAction);
                    }
                }

                bool connectViaRdp = CanConnectViaRdp(isMoreThanBasicUser, machine);
                bool connectToVdiServer = CanConnectToVdiServer(isMoreThanBasicUser, machine);

                // Wait until we know the value of these two before computing this property
                bool connectViaIca = UserActionService.CanConnectViaIca(machine) && (connectViaRdp || connectToVdiServer);

                // ICA overrides RDP.
                if (connectViaRdp && !connectViaIca && !connectToVdiServer)
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ConnectViaRdp.ToString(), "connect.png", MVCCore.Machine.ActionNames.ConnectViaRdp, 1, UserActionResultType.ModalPopup);
                }

                if (UserActionService.CanConnectViaSsh(machine))
                {
                    string address = string.Empty;
                    if (machine.MachineType == (byte)MachineType.Cloud && amazonContext != null)
                    {
                        // Compute the full address -- this is a complex computation based on the awsmodel assembly
                        address = amazonContext.GetConnectionAddress(machine);
                    }
                    else
                    {
                        // EvteTo can simply rely on the DNS name for the SSH action (only used for RHEL clones with TCP forwarding)
                        address = machine.VirtualMachineName;
                    }
                    
                    UserAction userAction = BuildStandardUserAction(
                        machineID,
                        MachineAction.ConnectViaSsh.ToString(),
                        "connect.png",
                        string.Empty,
                        1,
                        UserActionResultType.ModalPopup,
                        false,
                        false);
                    userAction.ActionRoute = string.Format(CultureInfo.CurrentCulture, "ssh://{0}", address);

                    allowedActions.Add(userAction);
                }


                if (connectViaIca)
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ConnectViaIca.ToString(), "connect.png", MVCCore.Machine.ActionNames.ConnectViaIca, 1, UserActionResultType.ModalPopup);
                }

                if (connectToVdiServer)
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ConnectToVdi.ToString(), "connect.png", MVCCore.Machine.ActionNames.ConnectToVdi, 1, UserActionResultType.Standard);
                }

                bool connectViaVmrc = UserActionService.CanConnectViaVmrc(isMoreThanBasicUser, machine);
                if (connectViaVmrc)
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ConnectViaVmrc.ToString(), "connect.png", MVCCore.Machine.ActionNames.ConnectViaVmrc, 1, UserActionResultType.Standard);
                }

                bool connectViaVnc = UserActionService.CanConnectViaVnc(isMoreThanBasicUser, machine);
                if (connectViaVnc)
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, UserActionService.StandardShowConsoleTicket, "connect.png", MVCCore.Machine.ActionNames.ShowConsoleTicket, 1, UserActionResultType.PartialView);
                }

                if (UserActionService.CanExportCertificate(machine))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, UserActionService.StandardExportCertificate, "export.png", MVCCore.Machine.ActionNames.ExportCertificate, 1, UserActionResultType.ModalPopup);
                }

                if (CanManageSnapshot(isMoreThanBasicUser, machine, appAppearance))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ManageSnapshots.ToString(), "snapshotmanager.png", MVCCore.Machine.ActionNames.ManageSnapshots, 1, UserActionResultType.PartialView);
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, UserActionService.StandardNewSnapshot, "newsnapshot.png", MVCCore.Machine.ActionNames.NewSnapshot, 1, UserActionResultType.PartialView);
                }

                if (UserActionService.CanGetExpirationReminder(user, machine))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ExpirationReminder.ToString(), "reminder.png", MVCCore.Machine.ActionNames.ExpirationReminder, 1, UserActionResultType.ModalPopup);
                }

                if (UserActionService.CanChangeLeaseAsGroupAdmin(user, machine, groupName))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.ChangeLease.ToString(), "extendLease.png", MVCCore.Machine.ActionNames.ChangeLease, 1, UserActionResultType.PartialView, true);
                }

                if (isInAdminInterface && CanJoinCluster(machine, isUserEnterpriseAdmin, isUserGroupManager, isUserSupportUser))
                {
                    UserActionService.AddAllowedStandardUserAction(allowedActions, machineID, MachineAction.JoinCluster.ToString(), "joinCluster.png", string.Empty, 1, UserActionResultType.ModalPopup);
                }
            }

            return allowedActions;
        }

        /// <summary>
        /// Builds a user action for the given standard action.
        /// </summary>
        /// <param name="machineID">The machine id.</param>
        /// <param name="action">The action name (like ReconfigureMachine).</param>
        /// <param name="image">The action image name.</param>
        /// <param name="controllerAction">The controller action (like Reconfigure).</param>
        /// <param name="groupIndex">The group index of the action.</param>
        /// <param name="resultType">The type of user action (like ModalPopup).</param>
        /// <param name="isBulkAllowed">True if the action can be bulk executed.</param>
        /// <param name="appendItems">Set to true if the action should append items to it's parent.</param>
        /// <param name="controllerName">The controller which contains the controller action.</param>
        /// <returns>User action.</returns>
        private static UserAction BuildStandardUserAction(Guid machineID, string action, string image, string controllerAction, int groupIndex, UserActionResultType resultType, bool isBulkAllowed, bool appendItems, string controllerName = null)
        {
            UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
            UserAction userAction = new UserAction();
            userAction.UserActionId = BuildUserActionId(UserActionType.Standard, action);
            userAction.Text = Resources.UserActions.ResourceManager.GetString(userAction.UserActionId);
            userAction.GroupIndex = groupIndex;
            userAction.Image = UserActionService.BuildImageUrl(urlHelper, image);
            userAction.ResultType = resultType;
            userAction.IsBulkAllowed = isBulkAllowed;
            // Actions added through AddAllowedStandardUserAction always append items. Only the
            // endpoint and SSH actions, which are built directly, do not.
            userAction.AppendItems = appendItems;
            userAction.ItemId = machineID;

            if (!string.IsNullOrEmpty(controllerAction))
            {
                // When no controller is given, the Machine controller is used. An empty controller
                // action leaves the route unset, which is the case for the modal actions that the
                // admin page handles itself.
                userAction.ActionRoute = urlHelper.Action(controllerAction, controllerName ?? MVCCore.Machine.Name);
            }

            return userAction;
        }

        /// <summary>
        /// Builds a dynamic user action for the given action.
        /// </summary>
        /// <param name="allowedActions">The allowed actions list to update.</param>
        /// <param name="machineID">The machine id.</param>
        /// <param name="action">The action name (like ReconfigureMachine).</param>
        /// <param name="image">The action image name.</param>
        /// <param name="controllerAction">The controller action (like Reconfigure).</param>
        /// <param name="groupIndex">The group index of the action.</param>
        /// <param name="resultType">The type of user action (like ModalPopup).</param>
        /// <param name="isBulkAllowed">True if the action can be bulk executed.</param>
        /// <param name="controllerName">The controller which contains the controller action.</param>
        private static void AddAllowedStandardUserAction(List<UserAction> allowedActions, Guid machineID, string action, string image, string controllerAction, int groupIndex, UserActionResultType resultType, bool isBulkAllowed = false, string controllerName = null)
        {
            var userAction = BuildStandardUserAction(
                machineID,
                action,
                image,
                controllerAction,
                groupIndex,
                resultType,
                isBulkAllowed,
                true,
                controllerName);
            allowedActions.Add(userAction);
        }

        /// <summary>
        /// Returns the endpoint uri for the given machine.
        /// </summary>
        /// <param name="machine">The given machine.</param>
        /// <returns>The endpoint uri.</returns>
        private static string GetEndpointActionRoute(VirtualMachine machine)
        {
            Uri webUri = null;
            // A machine without a physical machine record or controller gives an empty route.
            // CanConnectToEndpoint only checks the machine type before this runs.
            string actionRoute = machine.PhysicalMachine == null || machine.PhysicalMachine.PhysicalController == null ? null : machine.PhysicalMachine.PhysicalController.ManagementWebUri;

            if (!string.IsNullOrEmpty(actionRoute) && Uri.TryCreate(actionRoute, UriKind.RelativeOrAbsolute, out webUri))
            {
                actionRoute = webUri.ToString();

                if (!webUri.IsAbsoluteUri || !actionRoute.Contains(Uri.SchemeDelimiter))
                {
                    return string.Format(CultureInfo.CurrentCulture, @"http://{0}", actionRoute);
                }

                return webUri.ToString();
            }

            return string.Empty;
        }
        #endregion Builders

        #region Machine Operation Actions

        /// <summary>
        /// Returns all allowed machine operation user actions.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>A list of machine operation user actions.</returns>
        private static IEnumerable<UserAction> GetAllowedMachineOperationUserActions(IPrincipal user, VirtualMachine machine)
        {
            List<UserAction> actions = new List<UserAction>();
            var machineOperations = machine.VirtualMachineTemplate.MachineOperations;

            // Add all allowed machine operations.
            if (machineOperations != null && machineOperations.Count > 0)
            {
                // Operations are listed in MenuOrder. Those whose TaskName role the user lacks are
                // left out without notice.
                foreach (MachineOperation op in machine.VirtualMachineTemplate.MachineOperations.OrderBy(o => o.MenuOrder))
                {
                    // Perform security check based on machine op type -- handled differently
                    bool isUserInRole = ManagementModelSecurity.IsUserInRole(user, op.TaskName);
                    if (isUserInRole)
                    {
                        if (!string.IsNullOrEmpty(op.DisplayStates))
                        {
                            // DisplayStates is a list of bracketed states, such as "[On][Off]",
                            // and the current state must appear in it as "[state]". An empty
                            // DisplayStates shows the operation in every state. A null current
                            // state gives "[]", which matches only if the list contains that
                            // literal.
                            if (!op.DisplayStates.Contains(string.Format(CultureInfo.CurrentCulture, "[{0}]", CurrentVMState(machine))))
                            {
                                continue;
                            }
                        }

                        UserAction userAction = BuildMachineOperationUserAction(machine, op);
                        actions.Add(userAction);
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// Builds a machine operation user action.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <param name="operation">The machine operation instance.</param>
        /// <returns>A machine operation user action.</returns>
        private static UserAction BuildMachineOperationUserAction(VirtualMachine machine, MachineOperation operation)
        {
            // The id is "MachineOperation_" followed by the operation id, and
            // GetMachineOperationForUserAction matches it back ignoring case.
            string actionId = BuildUserActionId(UserActionType.MachineOperation, operation.Id.ToString());
            string uriTemplate = operation.UriTemplate;

            UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
            return new UserAction()
            {
                UserActionId = actionId,
                Text = operation.DefaultDisplayName,
                Image = UserActionService.BuildImageUrl(urlHelper, operation.IconUri),
                ActionRoute = GetMachineOperationsRoute(machine, operation, actionId),
                ResultType = string.IsNullOrEmpty(uriTemplate) ? UserActionResultType.PartialView : UserActionResultType.ModalPopup,
                IsBulkAllowed = string.IsNullOrEmpty(uriTemplate),
                ItemId = machine.VirtualMachineID,
                GroupIndex = 2
            };
        }

        /// <summary>
        /// Get the machine operation route for the given machine operation and machine.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <param name="operation">The machine operation instance.</param>
        /// <param name="userActionId">The user action id.</param>
        /// <returns>The route for the machine operation and machine combination.</returns>
        private static string GetMachineOperationsRoute(VirtualMachine machine, MachineOperation operation, string userActionId)
        {
            string route = operation.UriTemplate; // This was a relative path in previous versions.
            if (!string.IsNullOrEmpty(route))
            {
                // Placeholders are replaced case-sensitively and one at a time. Only the return
                // URLs are URL-encoded; machine, owner and group values go into the route exactly
                // as stored.
                route = route.Replace("{VirtualMachineId}", machine.VirtualMachineID.ToString());
                route = route.Replace("{VirtualMachineName}", machine.VirtualMachineName);
                route = route.Replace("{VirtualMachineDNSName}", machine.VMDNSName);
                route = route.Replace("{VirtualMachineTemplateName}", machine.VirtualMachineExt.BlueprintName);
                route = route.Replace("{HostName}", machine.VirtualMachineExt.HostName);
                route = route.Replace("{Owner}", machine.VirtualMachineExt.UserName);
                route = route.Replace("{ProvisioningGroupName}", machine.VirtualMachineExt.GroupName);
                route = route.Replace("{ReturnBaseUrl}", HttpUtility.UrlEncode(HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path)));
                route = route.Replace("{ReturnUrl}", HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl));
                return route;
            }
            else
            {
                UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
                // The confirm page gets the user action id back, so it can rebuild the operation
                // through GetMachineUserAction.
                return urlHelper.Action(MVCCore.Machine.ActionNames.ConfirmMachineAction, MVCCore.Machine.Name, new { userAction = userActionId });
            }
        }

        /// <summary>
        /// Returns the machine operation for the given user action id.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <param name="userActionId">The user action id.</param>
        /// <returns>The machine operation instance.</returns>
        private MachineOperation GetMachineOperationForUserAction(VirtualMachine machine, string userActionId)
        {
            string operationId = this.GetActionNameFromUserActionId(UserActionType.MachineOperation, userActionId);
            // This looks only at the machine's own blueprint, so an id from another blueprint
            // gives null.
            return machine.VirtualMachineTemplate.MachineOperations.FirstOrDefault(o => string.Equals(operationId, o.Id.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Workflow Event Actions

        /// <summary>
        /// Adds allowed change lease user actions.
        /// </summary>
        /// <param name="list">The allowed actions list to update.</param>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="groupName">The group name.</param>
        private void AddChangeLeaseWorkflowEventUserAction(List<UserAction> list, IPrincipal user, VirtualMachine machine, string groupName)
        {
            if (machine != null && CanChangeLease(user, machine, groupName))
            {
                Guid machineID = machine.VirtualMachineExt.VirtualMachineID;
                // The variants are checked in order. An archived machine, meaning one whose expiry
                // has passed, gets Reactivate even though it also has an expiry date. A machine
                // with a future expiry gets Extend, and one with no expiry gets the plain change.
                if (IsVMArchived(machine))
                {
                    this.AddAllowedWorkflowEventUserAction(list, machineID, UserActionService.WorkflowChangeLeaseReactivate);
                }
                else if (machine.Expires != null)
                {
                    this.AddAllowedWorkflowEventUserAction(list, machineID, UserActionService.WorkflowChangeLeaseExtendLease);
                }
                else
                {
                    this.AddAllowedWorkflowEventUserAction(list, machineID, UserActionService.WorkflowChangeLease);
                }
            }
        }

        /// <summary>
        /// Adds allowed destroy user actions -- plugins can choose if destroy removes and unregisters
        /// from vCenter or just unregisters and removes db presence.
        /// </summary>
        /// <param name="list">The allowed actions list to update.</param>
        /// <param name="isMoreThanBasicUser">Is more than basic user.</param>
        /// <param name="machine">The machine instance.</param>
        /// <param name="eventName">The event name.</param>
        private void AddDestroyWorkflowEventUserAction(List<UserAction> list, bool isMoreThanBasicUser, VirtualMachine machine, string eventName)
        {
            if (machine != null && CanDestroyMachine(isMoreThanBasicUser, machine))
            {
                Guid machineID = machine.VirtualMachineExt.VirtualMachineID;
                // Physical machines always use the physical destroy event, whatever name the
                // workflow gave the event.
                if (machine.MachineType == (byte)MachineType.Physical)
                {
                    this.AddAllowedWorkflowEventUserAction(list, machineID, UserActionService.WorkflowDestroyPhysical);
                }
                else
                {
                    AddAllowedWorkflowEventUserAction(list, machineID, eventName);
                }
            }
        }

        /// <summary>
        /// Adds an allowed workflow event user action.
        /// </summary>
        /// <param name="list">The allowed actions list to update.</param>
        /// <param name="machineID">The id of the machine to act on.</param>
        /// <param name="actionName">The name of the workflow action.</param>
        private void AddAllowedWorkflowEventUserAction(List<UserAction> list, Guid machineID, string actionName)
        {
            string userActionId = UserActionService.BuildWorkflowUserActionId(actionName);

            // Skips an id that is already in the list. Several workflow events can map to the same
            // id: "Change Lease" becomes one of three lease ids, and ids have their spaces
            // removed, so "Install Tools" and "InstallTools" both give WorkflowEvent_InstallTools.
            if (list.Select(mua => mua.UserActionId).Contains(userActionId))
            {
                return;
            }

            UserAction userAction = this.BuildWorkflowEventUserAction(userActionId, machineID);

            list.Add(userAction);
        }

        /// <summary>
        /// Returns a workflow event user action.
        /// </summary>
        /// <param name="userActionId">The user action id of the workflow event.</param>
        /// <param name="machineID">The id of the machine to act on.</param>
        /// <returns>A workflow event user action.</returns>
        private UserAction BuildWorkflowEventUserAction(string userActionId, Guid machineID)
        {
            return new UserAction()
            {
                UserActionId = userActionId,
                GroupIndex = 1,
                Text = GetWorkflowEventDisplayTextForAction(userActionId),
                Image = BuildImageUrl(new UrlHelper(HttpContext.Current.Request.RequestContext), this.GetWorkflowEventImage(userActionId)),
                ActionRoute = GetWorkflowActionRoute(userActionId),
                ResultType = UserActionResultType.PartialView,
                IsBulkAllowed = GetWorkflowActionIsBulkAllowed(userActionId),
                ItemId = machineID
            };
        }

        /// <summary>
        /// Returns the display text of a workflow event user action.
        /// </summary>
        /// <param name="userActionId">The workflow event user action id.</param>
        /// <returns>The display text of the workflow event user action.</returns>
        private string GetWorkflowEventDisplayTextForAction(string userActionId)
        {
            // Falls back to the raw action name when the resource file has no text for the id. For
            // example, an id for an unlisted event shows its event name with the spaces removed.
            return Resources.UserActions.ResourceManager.GetString(userActionId) ?? GetActionNameFromUserActionId(UserActionType.WorkflowEvent, userActionId);
        }

        /// <summary>
        /// Returns the image url of a workflow event user action.
        /// </summary>
        /// <param name="userActionId">The workflow event user action id.</param>
        /// <returns>The image of the workflow event user action.</returns>
        private string GetWorkflowEventImage(string userActionId)
        {
            string actionName = this.GetActionNameFromUserActionId(UserActionType.WorkflowEvent, userActionId);
            if (!string.IsNullOrEmpty(actionName))
            {
                switch (actionName)
                {
                    case UserActionService.WorkflowChangeLease:
                    case UserActionService.WorkflowChangeLeaseExtendLease:
                    case UserActionService.WorkflowChangeLeaseReactivate:
                        return "extendLease.png";
                    case "Destroy":
                    case UserActionService.WorkflowDestroyPhysical:
                        return "delete.png";
                    case "Reprovision":
                        return "reprovision.png";
                    case "InstallTools":
                        return "installTools.png";
                    case "VdiRegister":
                        return "userRegister.png";
                    case "VdiUnregister":
                        return "userUnregister.png";
                    case "Reset":
                        return "reset.png";
                    case "Reboot":
                        return "reboot.png";
                    case "Suspend":
                        return "suspend.png";
                    case "TurnOff":
                        return "off.png";
                    default:
                        // Any workflow event that is not listed here, including "TurnOn" and
                        // "Shutdown", gets the expire icon.
                        return "expire.png";
                }
            }

            // Reached only when the id is no longer than the "WorkflowEvent_" prefix, so there is
            // no name to look up.
            return string.Empty;
        }

        /// <summary>
        /// Returns the action url of a workflow event user action for the given user action id.
        /// </summary>
        /// <param name="userActionId">The workflow event user action id.</param>
        /// <returns>The action url of the given workflow event user action id.</returns>
        private string GetWorkflowActionRoute(string userActionId)
        {
            UrlHelper urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
            string action = GetActionNameFromUserActionId(UserActionType.WorkflowEvent, userActionId);
            if (string.Equals(action, UserActionService.WorkflowChangeLease, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(action, UserActionService.WorkflowChangeLeaseExtendLease, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(action, UserActionService.WorkflowChangeLeaseReactivate, StringComparison.OrdinalIgnoreCase))
            {
                // Every lease variant goes to the lease request page instead of the generic
                // confirmation, and that page does not receive the action id.
                return urlHelper.Action(MVCCore.Machine.ActionNames.RequestLeaseExtension, MVCCore.Machine.Name);
            }

            return urlHelper.Action(MVCCore.Machine.ActionNames.ConfirmMachineAction, MVCCore.Machine.Name, new { userAction = userActionId });
        }

        /// <summary>
        /// Returns true if the bulk allowed property should be true for a workflow user action.
        /// </summary>
        /// <param name="userActionId">The workflow event user action id.</param>
        /// <returns>True if the bulk allowed property should be true for a workflow user action.</returns>
        private bool GetWorkflowActionIsBulkAllowed(string userActionId)
        {
            string action = GetActionNameFromUserActionId(UserActionType.WorkflowEvent, userActionId);
            if (string.Equals(action, UserActionService.WorkflowChangeLease, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(action, UserActionService.WorkflowChangeLeaseExtendLease, StringComparison.OrdinalIgnoreCase) || 
                string.Equals(action, UserActionService.WorkflowChangeLeaseReactivate, StringComparison.OrdinalIgnoreCase) || 
                string.Equals(action, "Reprovision", StringComparison.OrdinalIgnoreCase))
            {
                // Lease changes and reprovisioning are kept out of bulk runs; every other workflow
                // event allows bulk.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns all allowed workflow event user actions.
        /// </summary>
        /// <param name="user">The user instance.</param>
        /// <param name="machine">The machine instance.</param>
        /// <returns>A list of workflow event user actions.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private IEnumerable<UserAction> GetAllowedWorkflowEventUserActions(IPrincipal user, VirtualMachine machine)
        {
            List<UserAction> actions = new List<UserAction>();
            if (machine != null)
            {
                // Calculated permissions used in the logic below
                string groupName = machine.VirtualMachineExt.GroupName;
                bool isMoreThanBasicUser = IsMoreThanBasicUser(user, machine);

                IEnumerable<WorkflowStateEvent> allEvents = this.GetUserMachineWorkflowStateEvents(machine);
                Guid machineID = machine.VirtualMachineExt.VirtualMachineID;

                foreach (WorkflowStateEvent stateEvent in allEvents)
                {
                    string eventName = stateEvent.EventName;

                    switch (eventName)
                    {
                        // There are some places where we need special handling for the destroy
                        case "Destroy":
                            this.AddDestroyWorkflowEventUserAction(actions, isMoreThanBasicUser, machine, eventName);
                            break;
                        case "Turn Off":
                            if (!CanTurnOffMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        case "Turn On":
                            if (!CanTurnOnMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        case "Shutdown":
                            if (!CanShutdownMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        case "Suspend":
                            if (!CanSuspendMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        case "Reset":
                            if (!CanResetMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        case "Reboot":
                            if (!CanRebootMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        case "Reprovision":
                            if (!CanReprovisionMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        case "Expire":
                            if (!CanExpireMachine(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        // Offered here only to users without the group "Change Machine Lease"
                        // role. Group admins get the standard ChangeLease action instead, so the
                        // two never appear together.
                        case "Change Lease":
                            this.AddChangeLeaseWorkflowEventUserAction(actions, user, machine, groupName);
                            break;
                        case "VdiRegister":
                        case "VdiUnregister":
                            if (!CanVdiRegisterOrUnregister(isMoreThanBasicUser, machine))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        // Both spellings map to the same id once the spaces are removed, and the
                        // duplicate check adds the action only once.
                        case "InstallTools":
                        case "Install Tools":
                            if (!CanInstallTools(user, machine, groupName))
                            {
                                break;
                            }

                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                        // An event that is not listed is offered with no state or role check
                        // beyond being a user event for the machine's current state.
                        default:
                            // All other actions are allowed -- may need to keep an eye open for future actions.
                            this.AddAllowedWorkflowEventUserAction(actions, machineID, eventName);
                            break;
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// Gets a list of all workflow state events.
        /// </summary>
        /// <returns>A list of all workflow state events.</returns>
        private IEnumerable<WorkflowStateEvent> GetAllWorkflowStateEvents()
        {
            // The event list is cached in application state for the life of the app, so workflow
            // state events added to the store later are not seen until the application restarts.
            // Two requests that both find the cache empty will each load the list and store it;
            // the last write wins.
            var events = (HttpContext.Current.Application["WorkflowStateEvents"]) as IList<WorkflowStateEvent>;
            if (events == null)
            {
                // Get the list of WorkflowStateEvents
                IBusinessSession session = this.SessionFactory.CreateSession();
                events = session.GetRepository<WorkflowStateEvent>().GetAll().ToList();

                // Keep it in the application state.
                HttpContext.Current.Application["WorkflowStateEvents"] = events;
            }

            return events;
        }

        /// <summary>
        /// Returns the allowed user workflow state events for the given machine instance.
        /// </summary>
        /// <param name="machine">The machine instance.</param>
        /// <returns>The workflow state events for the given machine.</returns>
        private IEnumerable<WorkflowStateEvent> GetUserMachineWorkflowStateEvents(VirtualMachine machine)
        {
            IEnumerable<WorkflowStateEvent> allEvents = this.GetAllWorkflowStateEvents();

            // This query gets a list of available workflow state events for the VMPSMasterWorkflow (managed machines)
            IEnumerable<WorkflowStateEvent> userMachineEvents = allEvents.Where(s => 
                s.WorkflowInfo.WorkflowName == "VMPSMasterWorkflow32" &&
                s.StateName == machine.VirtualMachineState &&
                s.UserEvent == true);

            // This query falls back to the workflow state events of the Provisioning state (unmanaged machines)
            if (userMachineEvents.Count() == 0)
            {
                // Falls back to the events of the "Provisioning" state when the machine's own
                // state has no user events. This lookup uses VirtualMachineState and not
                // CurrentTask, so a running task does not change which events are offered.
                userMachineEvents = allEvents.Where(s => s.WorkflowInfo.WorkflowName == "VMPSMasterWorkflow32" && s.StateName == "Provisioning" && s.UserEvent == true);
            }

            return userMachineEvents;
        }

        #endregion

        #endregion
    }
}
