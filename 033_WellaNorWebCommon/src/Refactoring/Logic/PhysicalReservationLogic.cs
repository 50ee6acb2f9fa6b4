namespace WellaNor.Web.Common.Refactoring.Logic
{
    using System.Collections.Generic;
    using System.Linq;
    using WellaNor.Web.Common.Refactoring.Models;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// Logic related to Physical reservations
    /// </summary>
    public class PhysicalReservationLogic : IBaseLogic<PhysicalReservationViewModel, PhysicalReservationInputModel>
    {
        /// <summary>
        /// Factory to create unit of work and repository
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;
        
        /// <summary>
        /// Creates a new PhysicalReservationLogic
        /// </summary>
        /// <param name="unitOfWorkFactory">
        /// Factory to create unit of  work and repository
        /// </param>
        public PhysicalReservationLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Get all Physical reservations
        /// </summary>
        /// <param name="tasks">
        /// Array of tasks like expand childs
        /// </param>
        /// <returns>
        /// All the Physical reservations
        /// </returns>
        public IEnumerable<PhysicalReservationViewModel> GetAll(params string[] tasks)
        {
            // Each call opens its own unit of work and disposes it on return, so no context is
            // shared between calls.
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Only stats and provisioning group are expanded here, so the list view model gets
                // just these related entities; the detail expansions are left to GetById.
                var reservations = unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservation>()
                    .GetQueryable()
                    .Expand(res => res.HostReservationStats)
                    .Expand(res => res.ProvisioningGroup)
                    .Where(res => res.MachineType == 1 && true);

                // ToList runs the query while the unit of work is still open. The Select over the
                // in-memory list is deferred, so view models are built when the caller enumerates,
                // after disposal.
                return reservations.ToList().Select(res => new PhysicalReservationViewModel(res));
            }
        }

        /// <summary>
        /// Gets a specific Physical reservation by id
        /// </summary>
        /// <param name="id">Id of the Reservation</param>
        /// <returns>
        /// A specific Physical reservation
        /// </returns>
        public PhysicalReservationViewModel GetById(object id)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The expand paths through First() name the related entities of the reservation's
                // virtual machines to be fetched in the same request as the reservation.
                var reservation = unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservation>()
                .GetQueryable()
                    .Expand(res => res.Host)
                    .Expand(res => res.HostReservationPolicy)
                    .Expand(res => res.HostReservationProperties)
                    .Expand(res => res.HostReservationStats)
                    .Expand(res => res.ProvisioningGroup)
                    .Expand(res => res.Alert.AlertEmailAddresses)
                    .Expand(res => res.Alert.AlertItems)
                    .Expand(res => res.VirtualMachines.First().VirtualMachineExt)
                    .Expand(res => res.VirtualMachines.First().PhysicalMachine.PhysicalController.ManagementEndpoint)
                    .Where(res => res.HostReservationID == (id as System.Guid?) && true)
                    .FirstOrDefault();

                // A missing id, or an id that is not a Guid, gives null here rather than an
                // exception.
                return reservation == null ? null :
                    new PhysicalReservationViewModel(reservation);
            }
        }

        /// <summary>
        /// Create a new Physical Reservation
        /// </summary>
        /// <param name="item">
        /// Physical Reservation to be created
        /// </param>
        public void Create(PhysicalReservationInputModel item)
        {
            // Physical reservations are read-only through this logic; callers must not route
            // writes here.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Update a Physical Reservation
        /// </summary>
        /// <param name="item">
        /// Physical Reservation to be updated
        /// </param>
        public void Update(PhysicalReservationInputModel item)
        {
            // Updates are not offered for physical reservations through this logic.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Delete a Physical Reservation
        /// </summary>
        /// <param name="item">
        /// Physical Reservation to be deleted
        /// </param>
        public void Delete(PhysicalReservationInputModel item)
        {
            // Deletes are not offered for physical reservations through this logic.
            throw new System.NotSupportedException();
        }
    }
}
