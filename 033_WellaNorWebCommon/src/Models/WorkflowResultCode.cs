namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// Represents a resulting code of a completed workflow.
    /// </summary>
    public enum WorkflowResultCode
    {
        /// <summary>
        /// This workflow's result is unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// This workflow succeeded.
        /// </summary>
        Succeeded = 1,
        /// <summary>
        /// This workflow failed.
        /// </summary>
        Failed = 2,
        /// <summary>
        /// The user has indicated that this workflow should be stopped.
        /// </summary>
        Stopped = 3
    }
}
