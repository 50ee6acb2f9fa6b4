#region Using Directives

using System.Collections.Generic;
using WellaNor.ManagementModel;

#endregion

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// Used as a view model. Contains extra information on the provisioning group object.
    /// </summary>
    public class ProvisioningGroupView : BaseGroupView<ProvisioningGroup>
    {
        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>The group.</value>
        public override ProvisioningGroup Group
        {
            get
            {
                return base.Group;
            }
            set
            {
                // Any assignment, including null, recomputes the stats. The totals are added onto
                // the current values and are not reset first, so setting Group twice adds the
                // reservations twice.
                base.Group = value;
                this.InitializeGroupData();
            }
        }

        /// <summary>
        /// Gets or sets the support users.
        /// </summary>
        /// <value>The support users.</value>
        public IEnumerable<string> SupportUsers { get; set; }

        /// <summary>
        /// Gets or sets the group users.
        /// </summary>
        /// <value>The group users.</value>
        public IEnumerable<string> GroupUsers { get; set; }

        #region stats

        /// <summary>
        /// Gets the machine quota allocated.
        /// </summary>
        /// <value>The machine quota allocated.</value>
        public float MachineQuotaAllocated { get; private set; }

        /// <summary>
        /// Gets the machine quota total available.
        /// </summary>
        /// <value>The machine quota total available.</value>
        public float MachineQuotaTotalAvailable { get; private set; }

        /// <summary>
        /// Gets the machine quota percentage.
        /// </summary>
        /// <value>The machine quota percentage.</value>
        public int MachineQuotaPercentage
        {
            get
            {
                // Infinity is checked here alone because only the machine total is ever set to
                // unlimited; the percentage then shows 0.
                return this.MachineQuotaTotalAvailable != 0 && !float.IsPositiveInfinity(this.MachineQuotaTotalAvailable)
                    ? (int)System.Math.Round((this.MachineQuotaAllocated / this.MachineQuotaTotalAvailable) * 100)
                    : 0;
            }
        }

        /// <summary>
        /// Gets the memory allocated.
        /// </summary>
        /// <value>The memory allocated.</value>
        public float MemoryAllocated { get; private set; }

        /// <summary>
        /// Gets the memory total available.
        /// </summary>
        /// <value>The memory total available.</value>
        public float MemoryTotalAvailable { get; private set; }

        /// <summary>
        /// Gets the machine memory percentage.
        /// </summary>
        /// <value>The machine memory percentage.</value>
        public int MemoryPercentage
        {
            get
            {
                return this.MemoryTotalAvailable != 0
                    ? (int)System.Math.Round((this.MemoryAllocated / this.MemoryTotalAvailable) * 100)
                    : 0;
            }
        }

        /// <summary>
        /// Gets the storage allocated.
        /// </summary>
        /// <value>The storage allocated.</value>
        public float StorageAllocated { get; private set; }

        /// <summary>
        /// Gets the storage total available.
        /// </summary>
        /// <value>The storage total available.</value>
        public float StorageTotalAvailable { get; private set; }

        /// <summary>
        /// Gets the storage percentage.
        /// </summary>
        /// <value>The storage percentage.</value>
        public int StoragePercentage
        {
            get
            {
                return this.StorageTotalAvailable != 0
                    ? (int)System.Math.Round((this.StorageAllocated / this.StorageTotalAvailable) * 100)
                    : 0;
            }
        }

        /// <summary>
        /// Gets the storage used.
        /// </summary>
        /// <value>The storage used.</value>
        public float StorageUsed { get; private set; }

        /// <summary>
        /// Gets the storage used percentage.
        /// </summary>
        /// <value>The storage used percentage.</value>
        public int StorageUsedPercentage
        {
            get
            {
                return this.StorageTotalAvailable != 0
                    ? (int)System.Math.Round((this.StorageUsed / this.StorageTotalAvailable) * 100)
                    : 0;
            }
        }

        /// <summary>
        /// Gets the storage savings.
        /// </summary>
        /// <value>The storage savings.</value>
        public float StorageSavings { get; private set; }

        /// <summary>
        /// Gets the storage savings percentage.
        /// </summary>
        /// <value>The storage savings percentage.</value>
        public float StorageSavingsPercentage
        {
            get
            {
                return this.StorageTotalAvailable != 0
                    ? (this.StorageSavings / this.StorageTotalAvailable) * 100
                    : 0;
            }
        }

        /// <summary>
        /// Gets the total machines available.
        /// </summary>
        /// <value>The total machines available.</value>
        public float TotalMachinesAvailable { get; private set; }

        /// <summary>
        /// Gets the total percentage.
        /// </summary>
        /// <value>The total percentage.</value>
        public int TotalPercentage
        {
            get
            {
                return this.TotalMachinesAvailable != 0
                    ? (int)System.Math.Round((this.MachineQuotaAllocated / this.TotalMachinesAvailable) * 100)
                    : 0;
            }
        }

        #endregion

        #region Private Methods

        private void InitializeGroupData()
        {
            if (this.Group != null && this.Group.HostReservations != null)
            {
                // Reservation types 1 and 2 add only machine figures; every other type also adds
                // memory and storage.
                foreach (var hostReservation in this.Group.HostReservations)
                {
                    // based on the type of reservation calculate what will be shown on the reservations table
                    if (hostReservation.MachineType == 1)
                    {
                        // just show machine quota
                        if (hostReservation.MaxVMsPowerOn.GetValueOrDefault() == 0)
                        {
                            // A power-on limit of 0 or null means unlimited. Once the total is
                            // infinite, later additions keep it infinite.
                            this.MachineQuotaTotalAvailable = float.PositiveInfinity;
                        }
                        else
                        {
                            this.MachineQuotaTotalAvailable += hostReservation.MaxVMsPowerOn.GetValueOrDefault();
                        }

                        if (hostReservation.HostReservationStats != null)
                        {
                            this.TotalMachinesAvailable += hostReservation.HostReservationStats.MachinesTotal;
                            this.MachineQuotaAllocated += hostReservation.HostReservationStats.MachinesAllocated;
                        }
                    }
                    else if (hostReservation.MachineType == 2)
                    {
                        // just show machine quota
                        if (hostReservation.MaxVMsPowerOn.GetValueOrDefault() == 0)
                        {
                            this.MachineQuotaTotalAvailable = float.PositiveInfinity;
                        }
                        else
                        {
                            this.MachineQuotaTotalAvailable += hostReservation.MaxVMsPowerOn.GetValueOrDefault();
                        }

                        if (hostReservation.HostReservationStats != null)
                        {
                            this.TotalMachinesAvailable += hostReservation.HostReservationStats.MachinesTotal;
                            this.MachineQuotaAllocated += hostReservation.HostReservationStats.MachinesAllocated;
                        }
                    }
                    else
                    {
                        // show machine quota, memory, and storage
                        if (hostReservation.MaxVMsPowerOn.GetValueOrDefault() == 0)
                        {
                            this.MachineQuotaTotalAvailable = float.PositiveInfinity;
                        }
                        else
                        {
                            this.MachineQuotaTotalAvailable += hostReservation.MaxVMsPowerOn.GetValueOrDefault();
                        }

                        if (hostReservation.HostReservationStats != null)
                        {
                            this.TotalMachinesAvailable += hostReservation.HostReservationStats.MachinesTotal;
                            this.MachineQuotaAllocated += hostReservation.HostReservationStats.MachinesAllocated;
                            // Memory is converted from MB to GB; for example 4096 MB gives 4.0.
                            this.MemoryTotalAvailable += (hostReservation.ReservationMemorySizeMB.GetValueOrDefault() / 1024f);
                            // Memory and storage are only added when stats exist, so a reservation
                            // without stats also leaves its capacity out of the totals.
                            this.MemoryAllocated += hostReservation.HostReservationStats.MemoryAllocated / 1024f;
                            this.StorageTotalAvailable += hostReservation.ReservationStorageSizeGB.GetValueOrDefault();
                            this.StorageAllocated += hostReservation.HostReservationStats.StorageAllocated;
                            this.StorageUsed += (float)hostReservation.HostReservationStats.StorageUsed;
                            this.StorageSavings += (float)hostReservation.HostReservationStats.StorageSaved;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
