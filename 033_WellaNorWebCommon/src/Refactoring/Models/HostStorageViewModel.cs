using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The view model for information about host storage
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class HostStorageViewModel : HostStorageInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public HostStorageViewModel()
        {
            // Nothing needed
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostStorageViewModel"/> class.
        /// </summary>
        /// <param name="storage">The host storage</param>
        internal HostStorageViewModel(HostToStorage storage) : base(storage)
        {
            // Name and cost stay null when no cost profile is loaded.
            var scp = storage.StorageCostProfile;
            if (scp != null)
            {
                this.StorageCostProfileName = scp.Name;
                this.StorageCost = scp.DiskCost;
            }

            if (storage.HostStorageReservationPolicy != null)
            {
                this.StorageReservationPolicyName = storage.HostStorageReservationPolicy.Name;
            }
 
            // Missing capacities read as zero, so an unknown storage shows 0 GB total and free.
            var sto = storage.Storage;
            if (storage.Storage != null)
            {
                this.TotalStorageGB = sto.StorageTotalCapacityGB.GetValueOrDefault();
                this.FreeStorageGB = sto.StorageFreeCapacityGB.GetValueOrDefault();
            }

            // Reserved storage is the sum of each reservation's maximum capacity, with nulls as
            // zero, e.g. 100 and none give 100; it stays zero with no reservations.
            if (storage.HostReservationToStorages != null && storage.HostReservationToStorages.Any())
            {
                this.ReservedStorageGB = storage.HostReservationToStorages.Sum(hrts => hrts.MaxCapacity.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Gets or sets the name of the storage cost profile
        /// </summary>
        public string StorageCostProfileName { get; set; }

        /// <summary>
        /// Gets or sets the storage cost
        /// </summary>
        public decimal? StorageCost { get; set; }

        /// <summary>
        /// Gets or sets the storage reservation policy friendly name,
        /// eg. "Not reserved" or "Actually reserved"
        /// </summary>
        public string StorageReservationPolicyName { get; set; }

        /// <summary>
        /// Gets or sets the total storage in GB
        /// </summary>
        public long TotalStorageGB { get; set; }

        /// <summary>
        /// Gets or sets the free storage in GB
        /// </summary>
        public long FreeStorageGB { get; set; }

        /// <summary>
        /// Gets or sets the reserved storage in GB
        /// </summary>
        public long ReservedStorageGB { get; set; }
    }
}
