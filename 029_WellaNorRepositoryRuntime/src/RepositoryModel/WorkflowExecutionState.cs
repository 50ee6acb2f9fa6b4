namespace WellaNor.Repository.Runtime.RepositoryModel
{
    /// <summary>
    /// WorkflowInstance.ExecutionState values (the client's WorkflowExecutionStateCodes).
    /// </summary>
    public enum WorkflowExecutionState : short
    {
        Pending = 0,
        Ready = 1,
        Claimed = 2,
        Closed = 3,
    }
}
