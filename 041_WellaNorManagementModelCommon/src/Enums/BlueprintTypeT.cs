namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Specifies the high level behavior of the blueprint
    /// </summary>
    /// <remarks>
    /// This enum copied from the database. It has to be the same.
    /// </remarks>
    public enum BlueprintTypeT : byte
    {
        /// <summary>
        /// Indicates a general purpose workstation blueprint
        /// </summary>
        GeneralWorkstation = 0, 

        /// <summary>
        /// Indicates a general purpose server blueprint
        /// </summary>
        GeneralServer,

        /// <summary>
        /// Indicates a hypervisor blueprint
        /// </summary>
        Hypervisor,
    };
}
