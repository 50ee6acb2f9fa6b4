namespace WellaNor.Common.Constants.DEM
{
    /// <summary>
    /// Pending is 0, the int default, so an unset status reads as Pending. Stopped shares the value
    /// 3 with the result code.
    /// </summary>
    public static class ConstWorkflowExecutionStatus
    {
        /// <summary>
        /// Workflow is waiting
        /// </summary>
        public const int Pending = 0;
        /// <summary>
        /// Workflow is ready to be worked
        /// </summary>
        public const int Ready = 1;
        /// <summary>
        /// Workflow has been claimed
        /// </summary>
        public const int Claimed = 2;
        /// <summary>
        /// Workflow has been stopped
        /// </summary>
        public const int Stopped = 3;
    }
}
