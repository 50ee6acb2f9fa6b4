namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Define different states of a host object 
    /// </summary>
    /// <remarks>
    /// This enum copied from the database. It has to be the same.
    /// </remarks>
    public enum HostStateType : byte
    {
        /// <summary>
        /// Indicates an active host
        /// </summary>
        Active = 0,

        /// <summary>
        /// Indicates a host in maintenance mode
        /// </summary>
        Maintenance = 1,

        /// <summary>
        /// Indicates a host which is being drained
        /// </summary>
        DrainStop = 2,

        /// <summary>
        /// Indicates a disabled host
        /// </summary>
        Disabled = 3,

        /// <summary>
        /// Indicates a host which is being shutdown
        /// </summary>
        Deleted = 4,
    }
}
