using WellaNor.ManagementModel.Common.AllocationPolicyService;

namespace WellaNor.ManagementModel.Common.Requests
{
    /// <summary>
    ///   A StorageRequest class
    /// </summary>
    public class StorageRequest
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="StorageRequest"/> class.
        /// </summary>
        public StorageRequest()
        {
            // A bool auto-property starts as false, so this line makes allocation the default: a
            // request skips allocation only when a caller sets this to false. An object
            // initializer runs after the constructor, so { IsPerformAllocation = false } still
            // takes effect. IsDiskStorageRequest and IsMemoryStorageRequest get no such default
            // and stay false until set, so a new request is neither a disk nor a memory request
            // but still asks for allocation.
            IsPerformAllocation = true;
        }

        /// <summary>
        ///   Gets or sets the external disk ID.
        /// </summary>
        public string ExternalDiskID { get; set; }

        /// <summary>
        ///   Gets or sets the index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        ///   Gets or sets the name of the disk.
        /// </summary>
        public string DiskName { get; set; }

        /// <summary>
        ///   Gets or sets the name of the path.
        /// </summary>
        public string PathName { get; set; }

        /// <summary>
        ///   Gets or sets the policy.
        /// </summary>
        public string Policy { get; set; }

        /// <summary>
        ///   Gets or sets the mode.
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        ///   Gets or sets the used capacity in GB.
        /// </summary>
        public decimal UsedCapacityInGB { get; set; }

        /// <summary>
        ///   Gets or sets the requested capacity in GB.
        /// </summary>
        public decimal RequestedCapacityInGB { get; set; }

        /// <summary>
        ///   Gets or sets the host storage reservation ID.
        /// </summary>
        public string HostStorageReservationID { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether this instance is disk storage request.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is disk storage request; otherwise, <c>false</c>.
        /// </value>
        public bool IsDiskStorageRequest { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether this instance is memory storage request.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is memory storage request; otherwise, <c>false</c>.
        /// </value>
        public bool IsMemoryStorageRequest { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether perform allocation should be done
        /// </summary>
        /// <value>
        ///  <c>true</c> if allocation should be performed; otherwise, <c>false</c>.
        ///  default value is true
        /// </value>
        public bool IsPerformAllocation { get; set; }
    }
}
