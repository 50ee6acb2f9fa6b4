/*
 * Declares the contract for working out which user actions apply to a virtual machine, a
 * reclamation request or an owner-approval item. It also maps a user action id to its task, its
 * action type or its action name. The methods that take an IPrincipal are given the user whose
 * allowed actions are wanted.
 */
using System.Collections.Generic;
using WellaNor.Web.Common.Models;
using WellaNor.ManagementModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;

namespace WellaNor.Web.SelfService.Services {
    public interface  IUserActionService {
        IEnumerable<UserAction> GetAllowedMachineUserActions(IPrincipal user, VirtualMachine machine, bool isInAdminInterface);
        UserAction GetMachineUserAction(string userActionId, VirtualMachine machine);
        /// <summary>
        /// CA1024 is suppressed so that GetGenericMoreDetailsAction can stay a method instead of
        /// becoming a property.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        UserAction GetGenericMoreDetailsAction();
        string GetTaskForMachineUserAction(string userActionId, VirtualMachine machine);
        UserActionType GetMachineUserActionType(string userActionId);
        IEnumerable<UserAction> GetAllowedReclamationRequestUserActions(IPrincipal user, ReclamationRequest request);
        IEnumerable<UserAction> GetOwnerApprovalRequestUserActions(Request request);
        IEnumerable<UserAction> GetOwnerApprovalRequestUserActions(ApprovalInstanceItem approvalItem);
        bool IsDestroyTask(string taskName);
        string GetActionNameFromUserActionId(UserActionType actionType, string userActionId);
    }
}
