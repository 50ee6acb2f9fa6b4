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
    public enum AllocationType : byte
    {
        /// <summary>
        /// Guaranteed allocation type
        /// </summary>
        Guaranteed,
        /// <summary>
        /// Limited allocation type
        /// </summary>
        Limited,
        /// <summary>
        /// Unlimited allocation type
        /// </summary>
        Unlimited
    };
}
