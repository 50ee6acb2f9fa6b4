/*
 * Models one link between a reservation and a host storage: capacity in GB, priority, an enabled
 * flag and the related host-storage and policy IDs. The view model adds allocated storage from the
 * link's stats. VirtualReservationInputModel builds these view models when mapping a reservation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    public class ReservationStorageInputModel : ValidatableObject<ReservationStorageInputModel>
    {
        public ReservationStorageInputModel()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Nullable entity values fall back to defaults: no capacity gives 0 GB, no priority gives
        /// 0 and an unset flag gives false, while missing related objects give null IDs.
        /// </summary>
        public ReservationStorageInputModel(HostReservationToStorage reservationStorage)
        {
            // Id is the link's own ID, so it stays the same across loads.
            Id = reservationStorage.HostReservationToStorageID;
            ReservedStorageGB = reservationStorage.MaxCapacity.GetValueOrDefault();
            Priority = reservationStorage.ReservationPriority.GetValueOrDefault();
            Enabled = reservationStorage.Enabled.GetValueOrDefault();
            HostStorageId = reservationStorage.HostToStorage?.HostToStorageID;
            StorageReservationPolicyId = reservationStorage.HostStorageReservationPolicy?.HostStorageReservationPolicyID;
        }

        public Guid Id { get; set; }
        
        public Guid? HostStorageId { get; set; }

        public long ReservedStorageGB { get; set; }

        public int Priority { get; set; }

        public bool Enabled { get; set; }

        public Guid? StorageReservationPolicyId { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class ReservationStorageViewModel : ReservationStorageInputModel
    {
        public ReservationStorageViewModel()
        {
        }

        public ReservationStorageViewModel(HostReservationToStorage reservationStorage)
            : base(reservationStorage)
        {
            // Without a stats row AllocatedStorageGB stays 0.
            if (reservationStorage.HostReservationToStorageStats != null)
            {
                this.AllocatedStorageGB = reservationStorage.HostReservationToStorageStats.StorageAllocated;
            }
        }

        public long AllocatedStorageGB { get; set; }
    }
}
