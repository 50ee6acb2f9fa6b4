namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// This enum defines the allocation type for a storage allocation
    /// </summary>
    /// <remarks>
    /// This enum copied from the database. It has to be the same.
    /// </remarks>
    public enum StorageAllocationType : byte
    {
        /// <summary>
        /// Collected allocation means storage on a host is allocated on a single storage path 
        /// to a single data-store and all volumes are created on that data-store
        /// </summary>
        Collected = 0, 

        /// <summary> 
        /// Distributed allocation means storage on a host is allocated on multiple paths connected 
        /// to multiple data-stores and volumes are created on different data-stores
        /// </summary>
        Distributed,

        /// <summary>
        /// Spreaded allocation means storage on a host is allocated from multiple paths connected 
        /// to multiple data-stores and volumes are created on a single data-store (which type 
        /// of data-stores is accessible to all vms machines references).
        /// </summary>
        Spreaded
    }
}
