namespace EvteTo.RaldaVik.Utilities
{
    /// <summary>
    /// Contains all constants for the vCAC commands.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>
        /// The output key for the command execution output.
        /// </summary>
        public const string ExecutionOutputKey = "executionOutput";

        /// <summary>
        /// The output key for the command execution progress.
        /// </summary>
        public const string ProgressKey = "progress";

        /// <summary>
        /// Command output key.
        /// </summary>
        public const string CurrentStepKey = "step";

        /// <summary>
        /// The default timeout for starting and stopping services in seconds.
        /// </summary>
        public const int DefaultServiceStartStopTimeoutSeconds = 3 * 60;

        /// <summary>
        /// The default timeout for tasks that is raising a warning for timeouts.
        /// </summary>
        public const int DefaultRemediationTaskTimeoutSeconds = 30 * 60;

        /// <summary>
        /// Virtual appliance management interface port number.
        /// </summary>
        public const int VirtualApplianceManagementInterfacePort = 5480;

        /// <summary>
        /// Timeout for stopping and starting windows services (in seconds).
        /// </summary>
        public const int StartStopWindowsServiceTimeout = 3 * 60;

        /// <summary>
        /// The Trusted Root Certification Authorites store name is missing from the .NET framework Framework.
        /// </summary>
        public const string TrustedRootCAStoreName = "Trusted Root Certification Authorities";

        /// <summary>
        /// Intermediate certification authority store name is missing from the .NET framework.
        /// </summary>
        public const string IntermediateCAStoreName = "Intermediate Certification Authorities";
    }
}
