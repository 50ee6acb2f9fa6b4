namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Static IP address states.
    /// </summary>
    public enum StaticIPv4AddressState
    {
        /// <summary>
        /// Indicates address is allocated to a virtual machine
        /// </summary>
        Allocated = 0,

        /// <summary>
        /// Indicates address is free to be allocated
        /// </summary>
        Unallocated = 1,

        /// <summary>
        /// Indicates address has been destroyed after machine's removal
        /// </summary>
        Destroyed = 2,

        /// <summary>
        /// Indicates address has expired after network profile removal
        /// </summary>
        Expired = 3
    }
}
