namespace WellaNor.Repository.Runtime.Common
{
    /// <summary>
    /// Integration switches read once at start (global property Extensibility.DisableIntegration).
    /// </summary>
    internal static class FeatureSwitchCache
    {
        /// <summary>
        /// Entity events are sent to the event broker.
        /// </summary>
        public static bool EventBrokerIntegration
        {
            get { return EventBrokerConfig.EnableIntegration; }
        }

        /// <summary>
        /// Audit events of entity changes are sent to the event broker, which the audit log reads.
        /// </summary>
        public static bool AuditLogIntegration
        {
            get { return EventBrokerConfig.EnableIntegration; }
        }
    }
}
