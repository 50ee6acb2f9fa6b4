/*
 * Explicit values zero to eight pin each action type's number, so reordering members changes no
 * value.
 */
namespace WellaNor.Web.Common.Models
{
    public enum UserActionType
    {
        Standard = 0,
        WorkflowEvent = 1,
        MachineOperation = 2,
        ReclamationEvent = 3,
        PendingRequest = 4,
        PendingApproval = 5,
        MachineRequest = 6,
        OwnerApproval = 7,
        OwnerApprovalMultiLevel = 8
    }
}
