/*
 * Models reservation policies and storage reservation policies as an Id, a name and a description.
 * These are copied from the entity, or for a new policy the model is given a fresh Id. The view
 * models add usage counts over the entity's related collections. Each count is set only when its
 * collection is non-empty, so an unused policy shows null rather than 0. Counts have private
 * setters and are filled only by the entity constructors.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    public class ReservationPolicyInputModel : ValidatableObject<ReservationPolicyInputModel>
    {
        public ReservationPolicyInputModel()
        {
            Id = Guid.NewGuid(); // Model operates on model state, i.e. to create new policy should be posted with new Guid
        }

        internal ReservationPolicyInputModel(HostReservationPolicy policy)
        {
            Id = policy.id;
            Name = policy.name;
            Description = policy.description;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class ReservationPolicyViewModel : ReservationPolicyInputModel
    {
        public ReservationPolicyViewModel()
        {
        }

        internal ReservationPolicyViewModel(HostReservationPolicy policy)
            : base(policy)
        {
            // A policy with 3 reservations gives ReservationsCount 3; with none the property stays
            // null.
            if (policy.HostReservations.Any())
            {
                this.ReservationsCount = policy.HostReservations.Count();
            }

            if (policy.VirtualMachineTemplates.Any())
            {
                this.BlueprintsCount = policy.VirtualMachineTemplates.Count();
            }
        }

        public int? ReservationsCount { get; private set; }

        public int? BlueprintsCount { get; private set; }
    }

    /// <summary>
    /// Same shape as ReservationPolicyInputModel but mapped from HostStorageReservationPolicy,
    /// whose ID field has a different name.
    /// </summary>
    public class StorageReservationPolicyInputModel : ValidatableObject<StorageReservationPolicyInputModel>
    {
        public StorageReservationPolicyInputModel()
        {
            Id = Guid.NewGuid(); // Model operates on model state, i.e. to create new policy should be posted with new Guid
        }

        /// <summary>
        /// Copies the entity's own ID rather than generating one, unlike the parameterless
        /// constructor.
        /// </summary>
        internal StorageReservationPolicyInputModel(HostStorageReservationPolicy policy)
        {
            Id = policy.HostStorageReservationPolicyID;
            Name = policy.Name;
            Description = policy.Description;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class StorageReservationPolicyViewModel : StorageReservationPolicyInputModel
    {
        public StorageReservationPolicyViewModel()
        {
        }

        internal StorageReservationPolicyViewModel(HostStorageReservationPolicy policy)
            : base(policy)
        {
            // Same pattern as the reservation policy: each count is set only when its collection
            // has items, and otherwise stays null.
            if (policy.HostReservationToStorages.Any())
            {
                this.ReservationsToStoragesCount = policy.HostReservationToStorages.Count();
            }

            if (policy.HostToStorages.Any())
            {
                this.HostToStoragesCount = policy.HostToStorages.Count();
            }
        }

        public int? ReservationsToStoragesCount { get; private set; }

        public int? HostToStoragesCount { get; private set; }
    }
}
