namespace WellaNor.Common.Constants.DEM
{
    /// <summary>
    /// No code is 0, so a default int matches no result here.
    /// </summary>
    public static class ConstWorkflowResultCode
    {
        /// <summary>
        /// Workflow has completed successfully
        /// </summary>
        public const int Successful = 1;

        /// <summary>
        /// Workflow has failed
        /// </summary>
        public const int Failed = 2;
        /// <summary>
        /// Workflow was stopped
        /// </summary>
        public const int Stopped = 3;
    }
}
