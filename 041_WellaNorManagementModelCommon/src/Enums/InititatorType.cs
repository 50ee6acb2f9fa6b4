namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Specifies the type of initiator for the task
    /// </summary>	
    public enum InititatorType : byte
    {
        /// <summary>
        /// Indicates a clone
        /// </summary>
        Clone = 0,
        /// <summary>
        /// Indicates a cloned
        /// </summary>
        Cloned,
        /// <summary>
        /// Indicates a destroyed
        /// </summary>
        Destroyed,
        /// <summary>
        /// Indicates a create
        /// </summary>
        Create,
        /// <summary>
        /// Indicates a created
        /// </summary>
        Created,
        /// <summary>
        /// Indicates a registration
        /// </summary>
        Registration,
        /// <summary>
        /// Indicates a reprovision
        /// </summary>
        Reprovision,
        /// <summary>
        /// Indicates a reprovision completed
        /// </summary>
        ReprovisionCompleted,
        /// <summary>
        /// Indicates a registered
        /// </summary>
        Registered
    }
}
