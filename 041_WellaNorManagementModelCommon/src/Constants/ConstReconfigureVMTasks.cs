namespace WellaNor.ManagementModel.Common.Constants
{
   /// <summary>
    /// Constants for the different types of reconfigure vm
    /// pending tasks.
    /// </summary>
    public class ConstReconfigureVMTasks
    {
        /// <summary>
        /// The text of these values is the task status itself, so changing it breaks matching with
        /// stored or shown statuses.
        /// </summary>
        public const string Pending = "Reconfigure pending";
        public const string WaitingForExecution = "Reconfigure paused, waiting for execution";
        public const string Reconfiguring = "Reconfiguring";
        public const string Scheduled = "Reconfigure scheduled";
        public const string WaitingForRetry = "Reconfigure failed, waiting to retry";
    }

    /// <summary>
    /// Constants for the Reconfigure Power action
    /// </summary>
    public class ConstReconfigurePowerAction
    {
        /// <summary>
        /// Byte codes; the values may be stored, so existing numbers must not be changed.
        /// </summary>
        public const byte  UserConfigured = 0;
        public const byte Yes = 1;
        public const byte No = 2;
    }
}
