/*
 * Flattens a host-reservation-to-storage entity and the host-to-storage link it belongs to into
 * view properties for display and editing. Reads walk the chain from the reservation to
 * HostToStorage and on to its Storage, Host or cost profile. When any link in that chain is
 * missing they fall back to null, an empty string, zero, false or Guid.Empty. Writes go straight
 * to the wrapped entity and are dropped when it is missing. Capacities are whole gigabytes, and
 * nullable values count as zero.
 */
using WellaNor.ManagementModel;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace WellaNor.Web.Common.Models
{
    public class HostReservationToStorageView
    {
        /// <summary>
        /// Creates empty entities so that setters write into them rather than being dropped.
        /// </summary>
        public HostReservationToStorageView()
        {
            this.HostReservationToStorage = new HostReservationToStorage();
            this.HostReservationToStorage.HostToStorage = new HostToStorage();
        }
        /// <summary>
        /// The argument may be null, in which case every getter returns its fallback and every
        /// setter does nothing.
        /// </summary>
        public HostReservationToStorageView(HostReservationToStorage hostReservationToStorage)
        {
            this.HostReservationToStorage = hostReservationToStorage;
        }

        public HostReservationToStorage HostReservationToStorage { get; private set; }

        public HostToStorage HostToStorage { get { return this.HostReservationToStorage == null ? null : this.HostReservationToStorage.HostToStorage; } }

        public string StoragePath
        {
            // Returns an empty string rather than null when the host-to-storage link is missing.
            get { return (this.HostToStorage == null) ? string.Empty : this.HostToStorage.StoragePath;}
        }
        
        /// <summary>
        /// get the DiskCost for this HostReservationToStorageView 
        /// </summary>
        public decimal DiskCost
        {
            // A cost profile on the storage link wins over the host's. For example, a link profile
            // of 5 and a host profile of 3 give 5, and with no link profile the host's 3 is used.
            // The result is zero when neither exists.
            get
            {
                if (this.HostToStorage != null)
                {
                    if (this.HostToStorage.StorageCostProfile != null)
                    {
                        return this.HostToStorage.StorageCostProfile.DiskCost;
                    }
                    if (this.HostToStorage.Host != null && this.HostToStorage.Host.CostProfile !=null)
                    {
                        return this.HostToStorage.Host.CostProfile.DiskCost;
                    }
                }
                return 0;
            }
        }

        public long StorageTotalGB
        {
            // A missing link, a missing storage or a null capacity all read as 0 GB.
            get { return this.HostToStorage == null || this.HostToStorage.Storage == null ? 0 : this.HostToStorage.Storage.StorageTotalCapacityGB.GetValueOrDefault(); }
        }

        public long StorageFreeGB
        {
            get { return this.HostToStorage == null || this.HostToStorage.Storage == null ? 0 : this.HostToStorage.Storage.StorageFreeCapacityGB.GetValueOrDefault(); }
        }

        public long StorageReservedGB
        {
            // Sums MaxCapacity across every reservation on the same host-to-storage link, counting
            // nulls as 0, so capacities of 100, null and 50 give 150.
            get { return this.HostToStorage == null || this.HostToStorage.HostReservationToStorages == null 
                ? 0 : this.HostToStorage.HostReservationToStorages.Sum(hrts => hrts.MaxCapacity.GetValueOrDefault()); 
            }
        }

        public long StorageAllocatedGB
        {
            get
            {
                // Taken from the reservation's stats record, and 0 when there is no such record.
                return this.HostReservationToStorage == null ||
                       this.HostReservationToStorage.HostReservationToStorageStats == null
                    ? 0
                    : this.HostReservationToStorage.HostReservationToStorageStats.StorageAllocated;
            }
        }

        public long ReservationReservedGB
        {
            // A null MaxCapacity reads as 0, and the setter always stores an explicit value.
            get { return this.HostReservationToStorage == null ? 0 : this.HostReservationToStorage.MaxCapacity.GetValueOrDefault(); }
            set { if (this.HostReservationToStorage != null) this.HostReservationToStorage.MaxCapacity = value; }
        }

        public int ReservationPriority
        {
            get { return this.HostReservationToStorage == null ? 0 : this.HostReservationToStorage.ReservationPriority.GetValueOrDefault(); }
            set { if (this.HostReservationToStorage != null) this.HostReservationToStorage.ReservationPriority = value; }
        }

        public bool Disabled
        {
            get
            {
                // This is the inverse of Enabled, so a null Enabled reads as disabled, while a
                // missing reservation reads as not disabled.
                return this.HostReservationToStorage != null &&
                       !this.HostReservationToStorage.Enabled.GetValueOrDefault();
            }

            set
            {
                // Stores an explicit true or false in Enabled, which replaces any null.
                if (this.HostReservationToStorage != null)
                    this.HostReservationToStorage.Enabled = !value;
            }
        }

        public System.Guid HostReservationToStorageId
        {
            get
            {
                // Guid.Empty stands for a missing reservation.
                return this.HostReservationToStorage == null
                    ? System.Guid.Empty
                    : this.HostReservationToStorage.HostReservationToStorageID;
            }
            set
            {
                if (this.HostReservationToStorage != null)
                    this.HostReservationToStorage.HostReservationToStorageID = value;
            }
        }

        /// <summary>
        /// Representation of Management Endpoint Entity.
        /// </summary>
        public ManagementEndpoint ManagementEndpoint
        {
            get
            {
                // Read from the storage the link points at, not from the reservation or the host.
                return this.HostToStorage == null || this.HostToStorage.Storage == null
                    ? null
                    : this.HostToStorage.Storage.ManagementEndpoint;
            }
            set
            {
                // Writes to the Storage entity rather than to the reservation, and the write is
                // dropped when the link or the storage is missing.
                if (this.HostToStorage != null && this.HostToStorage.Storage != null)
                    this.HostToStorage.Storage.ManagementEndpoint = value;
            }
        }
    }
}
