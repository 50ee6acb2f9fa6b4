namespace WellaNor.Web.Common.Refactoring.Logic
{
    using System.Collections.Generic;
    using System.Linq;
    using WellaNor.Web.Common.Refactoring.Models;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// Logic related to Cloud reservations
    /// </summary>
    public class CloudReservationLogic : IBaseLogic<CloudReservationViewModel, CloudReservationInputModel>
    {
        /// <summary>
        /// Factory to create unit of work and repository
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;
        
        /// <summary>
        /// Creates a new CloudReservationLogic
        /// </summary>
        /// <param name="unitOfWorkFactory">
        /// Factory to create unit of  work and repository
        /// </param>
        public CloudReservationLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Get all Cloud reservations
        /// </summary>
        /// <param name="tasks">
        /// Array of tasks like expand childs
        /// </param>
        /// <returns>
        /// All the Cloud reservations
        /// </returns>
        public IEnumerable<CloudReservationViewModel> GetAll(params string[] tasks)
        {
            // Each call opens its own unit of work and disposes it on return.
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Identical to the physical listing except for the MachineType value, 2 here and 1
                // there. Changing either value moves rows between the two listings.
                var reservations = unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservation>()
                    .GetQueryable()
                    .Expand(res => res.HostReservationStats)
                    .Expand(res => res.ProvisioningGroup)
                    .Where(res => res.MachineType == 2 && true);

                // The query runs inside the using block; building the view models is deferred
                // until enumeration over the loaded list.
                return reservations.ToList().Select(res => new CloudReservationViewModel(res));
            }
        }

        /// <summary>
        /// Gets a specific Cloud reservation by id
        /// </summary>
        /// <param name="id">Id of the Reservation</param>
        /// <returns>
        /// A specific Cloud reservation
        /// </returns>
        public CloudReservationViewModel GetById(object id)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Unlike the physical lookup, virtual machine details are not expanded, so
                // CloudReservationViewModel gets no VirtualMachines data from this query.
                var reservation = unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservation>()
                .GetQueryable()
                    .Expand(res => res.Host)
                    .Expand(res => res.HostReservationPolicy)
                    .Expand(res => res.HostReservationProperties)
                    .Expand(res => res.HostReservationStats)
                    .Expand(res => res.ProvisioningGroup)
                    .Expand(res => res.Alert.AlertEmailAddresses)
                    .Expand(res => res.Alert.AlertItems)
                    .Where(res => res.HostReservationID == (id as System.Guid?) && true)
                    .FirstOrDefault();

                // A missing id, or an id that is not a Guid, gives null here rather than an
                // exception.
                return reservation == null ? null :
                    new CloudReservationViewModel(reservation);
            }
        }

        /// <summary>
        /// Create a new Cloud Reservation
        /// </summary>
        /// <param name="item">
        /// Cloud Reservation to be created
        /// </param>
        public void Create(CloudReservationInputModel item)
        {
            // Cloud reservations are read-only through this logic.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Update a Cloud Reservation
        /// </summary>
        /// <param name="item">
        /// Cloud Reservation to be updated
        /// </param>
        public void Update(CloudReservationInputModel item)
        {
            // Updates are not offered for cloud reservations through this logic.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Delete a Cloud Reservation
        /// </summary>
        /// <param name="item">
        /// Cloud Reservation to be deleted
        /// </param>
        public void Delete(CloudReservationInputModel item)
        {
            // Deletes are not offered for cloud reservations through this logic.
            throw new System.NotSupportedException();
        }
    }
}
