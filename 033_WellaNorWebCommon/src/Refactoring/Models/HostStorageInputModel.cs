using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Input model for information about host storage
    /// </summary>
    public class HostStorageInputModel : ValidatableObject <HostStorageInputModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HostStorageInputModel"/> class.
        /// </summary>
        public HostStorageInputModel()
        {
            // A new storage entry gets a fresh ID before it is saved.
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostStorageInputModel"/> class.
        /// </summary>
        /// <param name="storage">The host storage to use</param>
        internal HostStorageInputModel(HostToStorage storage)
        {
            this.Id = storage.HostToStorageID;
            // The storage path is used as the display name.
            this.Name = storage.StoragePath;
            // Each related ID stays null when that related record is not loaded.
            if (storage.StorageCostProfile != null)
            {
                this.StorageCostProfileId = storage.StorageCostProfile.Id;
            }
            if (storage.HostStorageReservationPolicy != null)
            {
                this.StorageReservationPolicyId = storage.HostStorageReservationPolicy.HostStorageReservationPolicyID;
            }
            if (storage.Host != null)
            {
                this.HostId = storage.Host.HostID;
            }
        }

        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the storage cost profile
        /// </summary>
        public Guid? StorageCostProfileId { get; set; }

        /// <summary>
        /// Gets or sets the storage reservation policy
        /// </summary>
        public Guid? StorageReservationPolicyId { get; set; }

        /// <summary>
        /// Gets or sets the host id
        /// </summary>
        public Guid? HostId { get; set; }
    }
}
