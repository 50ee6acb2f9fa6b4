namespace WellaNor.Repository.ApiModel
{
    /// <summary>
    /// Values of WorkflowInstance.ExecutionState as a new instance is given them: Created (0) waits,
    /// Running (1) is ready for a DEM to claim.
    /// </summary>
    public static class ExecutionState
    {
        public const short Created = 0;
        public const short Running = 1;
    }
}
