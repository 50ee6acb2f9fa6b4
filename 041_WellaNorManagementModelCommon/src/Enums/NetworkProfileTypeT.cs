namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// The type of network profile managed by Provision
    /// </summary>
    /// <remarks>
    /// This enum copied from the database. It has to be the same.
    /// </remarks>
    public enum NetworkProfileTypeT : byte
    {
        /// <summary>
        /// External network profile
        /// </summary>
        External = 0,

        /// <summary>
        /// Private network profile
        /// </summary>
        Private,

        /// <summary>
        /// NAT network profile
        /// </summary>
        Nat,

        /// <summary>
        /// Routed network profile
        /// </summary>
        Routed,
    }
}
