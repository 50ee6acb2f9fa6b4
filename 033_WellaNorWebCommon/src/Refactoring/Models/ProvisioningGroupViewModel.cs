using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// View model for provision groups that holds information about quotas, memory, and storage
    /// </summary>
    public class ProvisioningGroupViewModel : ProvisioningGroupInputModel
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        public ProvisioningGroupViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProvisioningGroupViewModel"/> class. This version
        /// accepts the managemet model components and converts them to this simpler model structure
        /// </summary>
        /// <param name="group">
        /// The provisioning group.
        /// </param>
        /// <param name="administrators">
        /// The list of group administrators.
        /// </param>
        /// <param name="support">
        /// The list of support users.
        /// </param>
        /// <param name="users">
        /// The list of normal group users.
        /// </param>
        internal ProvisioningGroupViewModel(ProvisioningGroup group, IList<string> administrators, IList<string> support, IList<string> users)
            : base(group, administrators, support, users)
        {
            // The loop adds to whatever the base constructor left in the totals, so all seven
            // start at zero only if the base sets none of them.
            if(group.HostReservations != null && group.HostReservations.Any())
            {
                foreach(var res in group.HostReservations)
                {
                    // Caluclate total machines and quota at the same time
                    if(res.MaxVMsPowerOn.GetValueOrDefault() == 0)
                    {
                        // A reservation with no power-on limit (null or zero) means unlimited
                        // quota, so the total becomes infinity and later additions leave it there.
                        this.TotalQuota = float.PositiveInfinity;
                    }
                    else
                    {
                        // Quotas add up only while every reservation so far had a limit, e.g.
                        // limits 5 and 10 give 15.
                        this.TotalQuota += res.MaxVMsPowerOn.GetValueOrDefault();
                    }

                    // Reservations without stats still count toward the quota above but add
                    // nothing to machines, memory or storage.
                    if(res.HostReservationStats != null)
                    {
                        this.TotalMachines += res.HostReservationStats.MachinesTotal;
                        this.AllocatedQuota += res.HostReservationStats.MachinesAllocated;

                        if(res.MachineType == (byte)MachineTypeT.Virtual)
                        {
                            // Reserved memory is held in MB and shown in GB, e.g. 2048 MB adds
                            // 2.0; only VM reservations count.
                            this.TotalMemory += (res.ReservationMemorySizeMB.GetValueOrDefault() / 1024.0f);
                            this.AllocatedMemory += (res.HostReservationStats.MemoryAllocated / 1024.0f);

                            // Storage is already in GB, so it is added as is.
                            this.TotalStorage += res.ReservationStorageSizeGB.GetValueOrDefault();
                            this.AllocatedStorage += res.HostReservationStats.StorageAllocated;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the total number of machines
        /// </summary>
        public int TotalMachines { get; set; }

        /// <summary>
        /// Gets or sets the allocated machine quota
        /// </summary>
        public float AllocatedQuota { get; set; }

        /// <summary>
        /// Gets or sets the total machine quota
        /// </summary>
        public float TotalQuota { get; set; }

        /// <summary>
        /// Gets or sets the allocated memory in GB
        /// </summary>
        public float AllocatedMemory { get; set; }

        /// <summary>
        /// Gets or sets the total memory in GB
        /// </summary>
        public float TotalMemory { get; set; }

        /// <summary>
        /// Gets or sets the allocated storage in GB
        /// </summary>
        public float AllocatedStorage { get; set; }

        /// <summary>
        /// Gets or sets the total storage in GB
        /// </summary>
        public float TotalStorage { get; set; }
    }
}
