/*
 * Wraps a HostReservation as a reservation with MachineType value 0 and exposes its storage and
 * NIC link collections, its resource pool, and memory and storage figures. Memory is kept in
 * megabytes on the HostReservation and its Host and shown here in gigabytes by dividing by 1024;
 * the setter multiplies back. Usage percentages compare the HostReservationStats allocation with
 * the reserved size. Getters return null or zero when HostReservation or Host is missing, and
 * alert items are looked up by a fixed resource name.
 */
#region

using System.Collections.ObjectModel;
using System.Linq;
using WellaNor.ManagementModel;

#endregion

namespace WellaNor.Web.Common.Models
{
    public class VirtualReservation : BaseReservation
    {
        public VirtualReservation(HostReservation hostReservation)
            : base(hostReservation)
        {
            // IT loops in the designer when Common.Enums.MachineType is used as designer tries to locate those assembly too
            MachineType = (WellaNor.Common.Enums.MachineType) (0);
        }

        public Collection<HostReservationToStorage> HostReservationToStorages
        {
            get
            {
                // Creates an empty collection on first read so callers can add links directly.
                // Returns null only when no HostReservation is set.
                if (HostReservation != null)
                {
                    if (HostReservation.HostReservationToStorages == null)
                    {
                        HostReservation.HostReservationToStorages = new Collection<HostReservationToStorage>();
                    }
                    return HostReservation.HostReservationToStorages;
                }
                return null;
            }
        }

        public Collection<HostNicToReservation> HostNicToReservations
        {
            get
            {
                if (HostReservation != null)
                {
                    if (HostReservation.HostNicToReservations == null)
                    {
                        HostReservation.HostNicToReservations = new Collection<HostNicToReservation>();
                    }
                    return HostReservation.HostNicToReservations;
                }
                return null;
            }
        }

        public ResourcePool ResourcePool
        {
            get { return HostReservation == null ? null : HostReservation.ResourcePool; }
            // Without a HostReservation, the assignment is dropped without any error.
            set
            {
                if (HostReservation != null)
                {
                    HostReservation.ResourcePool = value;
                }
            }
        }

        // Fields, exposed as GB, designed to be mapped into MB in DB
        public double? ReservationMemorySizeGB
        {
            get
            {
                if (HostReservation != null)
                {
                    // A null MB size is passed as 0, so the getter returns a number rather than
                    // null whenever a HostReservation exists.
                    return DivideSafely(HostReservation.ReservationMemorySizeMB ?? 0, 1024);
                }
                return null;
            }

            set
            {
                if (HostReservation != null)
                {
                    if (value != null)
                    {
                        // The cast truncates toward zero. For example, 1.5 GB becomes 1536 MB, and
                        // 0.0005 GB (0.512 MB) becomes 0.
                        HostReservation.ReservationMemorySizeMB = (long) (((double) value)*1024);
                    }
                    else
                    {
                        HostReservation.ReservationMemorySizeMB = null;
                    }
                }
            }
        }

        // Fields, exposed as GB, designed to be mapped from MB in DB
        public double HostTotalMemoryGB
        {
            get { return (Host != null) ? DivideSafely(Host.HostTotalMemoryMB ?? 0, 1024) : 0; }
        }

        public double HostAllocatedMemoryGB
        {
            get
            {
                // Sums the MemoryAllocated statistics of every reservation on the same host, so
                // each entry is expected to have HostReservationStats.
                return (Host != null && Host.HostReservations != null)
                           ? DivideSafely(Host.HostReservations.Sum(hr => hr.HostReservationStats.MemoryAllocated),
                                          1024)
                           : 0;
            }
        }

        public double HostReservedMemoryGB
        {
            get
            {
                return (Host != null && Host.HostReservations != null)
                           ? DivideSafely(Host.HostReservations.Sum(hr => hr.ReservationMemorySizeMB ?? 0), 1024)
                           : 0;
            }
        }

        public float TotalMemoryGB
        {
            // The cast to float happens before the division by 1024, so 1536 MB gives 1.5.
            get { return (HostReservation != null) ? ((float) (HostReservation.ReservationMemorySizeMB ?? 0)/1024) : 0; }
        }

        public float UsedMemoryGB
        {
            get { return (HostReservationStats != null) ? ((float) HostReservationStats.MemoryAllocated/1024) : 0; }
        }

        public int PercentMemoryReserved
        {
            // Guarded against a zero total. For example, 0.75 GB used of 1.5 GB gives 50.
            get { return TotalMemoryGB != 0 ? (int) System.Math.Round((UsedMemoryGB/TotalMemoryGB)*100) : 0; }
        }

        public float TotalStorageGB
        {
            get { return (HostReservation != null) ? (HostReservation.ReservationStorageSizeGB ?? 0) : 0; }
        }

        public float UsedStorageGB
        {
            get { return (HostReservationStats != null) ? HostReservationStats.StorageAllocated : 0; }
        }

        public int PercentStorageReserved
        {
            // Math.Round uses its default round-half-to-even rule here. For example, 25 GB used of
            // 200 gives 12.5, which becomes 12.
            get { return TotalStorageGB != 0 ? (int) System.Math.Round((UsedStorageGB/TotalStorageGB)*100) : 0; }
        }

        public AlertItem StorageLimitAlertItem
        {
            // The three alert properties differ only in the resource name passed to GetAlertItem.
            get { return GetAlertItem("storage"); }
        }

        public AlertItem MemoryLimitAlertItem
        {
            get { return GetAlertItem("memory"); }
        }

        public AlertItem CpuLimitAlertItem
        {
            get { return GetAlertItem("cpu"); }
        }
    }
}
