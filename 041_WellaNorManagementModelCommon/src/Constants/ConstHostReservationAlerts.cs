namespace WellaNor.ManagementModel.Common.Constants
{
    /// <summary>
    /// Constants related to Host Reservation Alerts
    /// </summary>
    public static class ConstHostReservationAlerts
    {
        /// <summary>
        /// Storage hard limit name
        /// </summary>
        public const string StorageLimitName = "storage";

        /// <summary>
        /// Memory hard limit name
        /// </summary>
        public const string MemoryLimitName = "memory";

        /// <summary>
        /// Cpu hard limit name
        /// </summary>
        public const string CpuLimitName = "cpu";

        /// <summary>
        /// Machine limit name
        /// </summary>
        public const string MachinelimitName = "machine";

        /// <summary>
        /// Name of alert in Provision_ServerAlertType table
        /// </summary>
        public const string AlertTypeName = "hostReservation";

        /// <summary>
        /// Name of email template to use for the Host Reservation Alert
        /// </summary>
        public const string EmailTemplateName = "Alerts.HostReservationAlert";
    }
}
