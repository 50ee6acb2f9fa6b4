/*
 * Short-backed codes for workflow execution state and result; Closed is 3 in both enums, yet they
 * are separate types, so comparing one with the other needs an explicit cast.
 */
namespace WellaNor.Repository.RepositoryModel
{
    /// <summary>
    /// WorkflowInstance.ExecutionState values.
    /// </summary>
    public enum WorkflowExecutionStateCodes : short
    {
        Pending = 0,
        Ready = 1,
        Claimed = 2,
        Closed = 3,
    }

    /// <summary>
    /// WorkflowHistoryResult.ResultCode values.
    /// </summary>
    public enum WorkflowExecutionResultCodes : short
    {
        Successful = 1,
        Failed = 2,
        Closed = 3,
    }
}
