namespace WellaNor.Common.Constants.DistributedTracing
{
    /// <summary>
    /// Every service must use the same HeaderName, or the trace context is not carried across
    /// calls.
    /// </summary>
    public static class ConstDistributedTracing
    {
        /// <summary>
        /// Name of the header used to transfer the distributed tracing context
        /// across services
        /// </summary>
        public const string HeaderName = "trace-id";

        /// <summary>
        /// Key for the value which will contain the transmitted value along with the thread context
        /// </summary>
        public const string ContextKeyName = "context";
    }
}
