namespace EvteTo.RaldaVik.Utilities
{
    /// <summary>
    /// CafeRegistrationStatus request
    /// </summary>
    public class CafeRegistrationStatus
    {
        /// <summary>
        /// Gets or sets Whether execute was with success
        /// </summary>
        public bool ExecuteWithSuccess { get; set; }

        /// <summary>
        /// Gets or sets Status info on the execution
        /// </summary>
        public string ExecuteStatusInfo { get; set; }
    }
}
