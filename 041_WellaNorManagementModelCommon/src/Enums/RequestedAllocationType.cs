namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// This enum defines the AllocationType for memory and other resources. This also 
    /// specifies the interpretation of the reservation and limit values,in 
    /// particular :
    /// Guaranteed: reservation=limit
    /// Limited: reservation &lt; limit
    /// Unlimited: limit=0
    /// </summary>
    /// <remarks>
    /// This enum copied from the database. It has to be the same. 
    /// tab1.Allocation=Guarenteed means not overcommitted-
    /// </remarks>
    public enum RequestedAllocationType : byte
    {
        /// <summary>
        /// Indicates a guaranteed allocation
        /// </summary>
        Guaranteed,

        /// <summary>
        /// Indicates a limited allocation
        /// </summary>
        Limited,

        /// <summary>
        /// Indicates an unlimited allocation
        /// </summary>
        Unlimited,

        /// <summary>
        /// indicating that a hostavailability created with this allocation type should
        /// be used when the RequestedAllocationType is indifferent
        /// </summary>
        Indifferent,
        Cheapest,
    }
}
