/*
 * Maps HostReservation entities into posted input models and read-only view models for
 * reservations. There is one input/view pair for each machine kind (virtual, physical, cloud), all
 * layered on a shared base. Each entity constructor copies fields and reduces related objects to
 * their IDs or names, turning absent links into null and absent numbers into zero. View-model
 * constructors run the input-model constructor first and then add names and usage statistics.
 * Parameterless constructors are used for binding and give a new Id plus empty collections where a
 * type needs them, and memory held in MB on the entity is divided by 1024 to give whole GB.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// Base for every reservation model; its Id ties a posted model to the entity it edits.
    /// </summary>
    public class ReservationInputModel : ValidatableObject<ReservationInputModel>
    {
        public ReservationInputModel()
        {
            Id = Guid.NewGuid(); // Model operates on model state, i.e. to create new reservation should be posted with new Guid
            Properties = new List<CustomPropertyInputModel>(); // does not render any props, required to be instantiated
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so only the fields set here are filled,
        /// and Id is copied from the entity rather than generated.
        /// </summary>
        internal ReservationInputModel(HostReservation reservation)
        {
            Id = reservation.HostReservationID;
            Name = reservation.HostReservationName;
            MachineType = (MachineTypeT)reservation.MachineType;
            // A stored quota of null or 0 both become positive infinity, read as no limit; for
            // example 5 gives 5, while 0 or null gives float.PositiveInfinity.
            TotalMachineQuota = reservation.MaxVMsPowerOn is int maxVmsPoweron && maxVmsPoweron != 0 ? maxVmsPoweron : float.PositiveInfinity;
            // A missing priority becomes 0.
            Priority = reservation.ReservationPriority.GetValueOrDefault();
            // Related objects are reduced to their IDs, and a missing link leaves the ID null.
            HostId = reservation.Host?.HostID;
            ProvisioningGroupId = reservation.ProvisioningGroup?.GroupID;
            ReservationPolicyId = reservation.HostReservationPolicy?.id;
            IsFileLevelCloningEnabled = reservation.IsFileLevelCloningEnabled.GetValueOrDefault();
            // Each stored property becomes its own CustomPropertyInputModel in a new list.
            Properties = reservation.HostReservationProperties.Select(prop => new CustomPropertyInputModel(prop)).ToList();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public MachineTypeT MachineType { get; set; }

        public float? TotalMachineQuota { get; set; }

        public int Priority { get; set; }

        public Guid? HostId { get; set; }

        public Guid? ProvisioningGroupId { get; set; }

        public Guid? ReservationPolicyId { get; set; }

        public bool IsFileLevelCloningEnabled { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<CustomPropertyInputModel> Properties { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class ReservationViewModel : ReservationInputModel
    {
        public ReservationViewModel()
        {
        }

        /// <summary>
        /// Adds display names and machine counts on top of the input fields; without a stats row
        /// both counts stay 0.
        /// </summary>
        internal ReservationViewModel(HostReservation reservation)
            : base(reservation)
        {
            this.HostName = reservation.Host?.HostName;
            this.ProvisioningGroupName = reservation.ProvisioningGroup?.GroupName;
            if (reservation.HostReservationStats != null)
            {
                this.TotalMachines = reservation.HostReservationStats.MachinesTotal;
                this.AllocatedMachines = reservation.HostReservationStats.MachinesAllocated;
            }
        }

        public string HostName { get; set; }

        public string ProvisioningGroupName { get; set; }

        public int TotalMachines { get; set; }

        public int AllocatedMachines { get; set; }
    }

    public class VirtualReservationInputModel : ReservationInputModel
    {
        public VirtualReservationInputModel()
        {
            // Only the parameterless constructor forces the Virtual type; the entity constructor
            // keeps whatever type the base constructor cast from the entity.
            this.MachineType = MachineTypeT.Virtual;
            this.Storages = new List<ReservationStorageInputModel>();
            this.Networks = new List<ReservationNetworkInputModel>();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one creates no empty lists, so Storages and
        /// Networks stay null unless the branch below fills them.
        /// </summary>
        internal VirtualReservationInputModel(HostReservation reservation)
            : base(reservation)
        {
            // Integer division truncates: 1536 MB gives 1 GB, and a null size gives 0.
            this.TotalMemoryGB = reservation.ReservationMemorySizeMB.GetValueOrDefault() / 1024;
            // Networks are read only inside this branch, so a reservation with no storage links
            // gets neither list, even if it has NICs.
            if (reservation.HostReservationToStorages != null && reservation.HostReservationToStorages.Any())
            {
                // Storage entries are built as view models so they carry allocated storage, then
                // typed as input models; every element passes OfType because the view model
                // derives from the input model.
                this.Storages = reservation.HostReservationToStorages.Select(resStorage => new ReservationStorageViewModel(resStorage))
                    .OfType<ReservationStorageInputModel>().ToList();
                this.Networks = reservation.HostNicToReservations
                    .Select(resNic => new ReservationNetworkInputModel(resNic)).ToList();
            }

            // ResourcePoolId stays null when no pool is linked.
            if (reservation.ResourcePool != null)
            {
                this.ResourcePoolId = reservation.ResourcePool.ResourcePoolID;
            }
        }

        public long TotalMemoryGB { get; set; }

        public Guid? ResourcePoolId { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<ReservationStorageInputModel> Storages { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<ReservationNetworkInputModel> Networks { get; set; }
    }

    public class VirtualReservationViewModel : VirtualReservationInputModel
    {
        public VirtualReservationViewModel()
        {
        }

        internal VirtualReservationViewModel(HostReservation reservation)
            : base(reservation)
        {
            // A null storage size becomes 0.
            this.TotalStorageGB = reservation.ReservationStorageSizeGB ?? 0;
            // Without a stats row AllocatedMemoryGB and AllocatedStorageGB stay 0.
            if (reservation.HostReservationStats != null)
            {
                // For example 3072 gives 3, and any remainder below 1024 MB is dropped.
                this.AllocatedMemoryGB = reservation.HostReservationStats.MemoryAllocated / 1024; // Memory allocated is in MB
                this.AllocatedStorageGB = reservation.HostReservationStats.StorageAllocated;
            }
        }

        public long AllocatedMemoryGB { get; set; }

        public long TotalStorageGB { get; set; }

        public long AllocatedStorageGB { get; set; }
    }

    /// <summary>
    /// The physical and cloud models add no fields of their own; they only give the shared base
    /// mapping a distinct type.
    /// </summary>
    public class PhysicalReservationInputModel : ReservationInputModel
    {
        public PhysicalReservationInputModel()
        {
        }

        internal PhysicalReservationInputModel(HostReservation reservation)
            : base(reservation)
        {
        }
    }

    public class PhysicalReservationViewModel : PhysicalReservationInputModel
    {
        public PhysicalReservationViewModel()
        {
        }

        internal PhysicalReservationViewModel(HostReservation reservation)
            : base(reservation)
        {
        }
    }

    public class CloudReservationInputModel : ReservationInputModel
    {
        public CloudReservationInputModel()
        {
        }

        internal CloudReservationInputModel(HostReservation reservation)
            : base(reservation)
        {
        }
    }

    public class CloudReservationViewModel : CloudReservationInputModel
    {
        public CloudReservationViewModel()
        {
        }

        internal CloudReservationViewModel(HostReservation reservation)
            : base(reservation)
        {
        }
    }
}
