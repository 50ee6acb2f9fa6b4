namespace WellaNor.Web.Common.Refactoring.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using WellaNor.Web.Common.Refactoring.Models;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// Logic related to Reservation Policies
    /// </summary>
    public class ReservationPolicyLogic : IBaseLogic<ReservationPolicyViewModel, ReservationPolicyInputModel>
    {
        /// <summary>
        /// Factory to create UnitOfWork and Repository
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReservationPolicyLogic"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">Factory to create UnitOfWork and Repository</param>
        public ReservationPolicyLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Gets all reservation policies
        /// </summary>
        /// <param name="tasks">Reservation policy tasks</param>
        /// <returns>Listing of reservation policies</returns>
        public IEnumerable<ReservationPolicyViewModel> GetAll(params string[] tasks)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Both collections are expanded so that the view model can read reservations and
                // templates without further requests after the context is disposed.
                var policies = unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservationPolicy>()
                    .GetQueryable()
                    .Expand(pol => pol.HostReservations)
                    .Expand(pol => pol.VirtualMachineTemplates);

                // ToList runs the query before the unit of work is disposed; the view models are
                // built lazily from the loaded list.
                return policies.ToList().Select(policy => new ReservationPolicyViewModel(policy));
            }
        }

        /// <summary>
        /// Gets a reservation policy by its id
        /// </summary>
        /// <param name="id">Identifier of the policy</param>
        /// <returns>Reservation policy</returns>
        public ReservationPolicyViewModel GetById(object id)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The entity stays tracked by this unit of work's context, which LoadProperty
                // below requires.
                var policy = unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservationPolicy>()
                    .GetById(id);
                if (policy == null)
                {
                    return null;
                }

                // The two collections are loaded one by one, each with its own request, and must
                // finish before the using block disposes the context.
                unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>()
                    .LoadProperty(policy, pol => pol.HostReservations);

                unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>()
                    .LoadProperty(policy, pol => pol.VirtualMachineTemplates);

                return new ReservationPolicyViewModel(policy);
            }
        }

        /// <summary>
        /// Create a new reservation policy
        /// </summary>
        /// <param name="item">Reservation policy input</param>
        public void Create(ReservationPolicyInputModel item)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The entity is built only from the input fields, not loaded from the store.
                var policy = Convert(item);

                // Nothing is written until Commit runs; if Commit throws, the context is still
                // disposed.
                unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservationPolicy>().Create(policy);
                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Update a reservation policy
        /// </summary>
        /// <param name="item">Reservation policy input</param>
        public void Update(ReservationPolicyInputModel item)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Update needs an existing Id in the input. An empty Id makes Convert generate a
                // new key that matches no stored policy.
                var policy = Convert(item);

                // Fields not set by Convert are sent with their default values.
                unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservationPolicy>().Update(policy);
                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Delete a reservation policy
        /// </summary>
        /// <param name="item">Reservation policy input</param>
        public void Delete(ReservationPolicyInputModel item)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Delete also needs the existing Id; only the key of the built entity identifies
                // the row.
                var policy = Convert(item);

                unitOfWork.GetRepository<WellaNor.ManagementModel.HostReservationPolicy>().Delete(policy);
                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Maps a <c>ReservationPolicyInputModel</c> to <c>HostReservationPolicy</c>
        /// </summary>
        /// <param name="policy">Reservation policy input</param>
        /// <returns>Reservation policy</returns>
        private static WellaNor.ManagementModel.HostReservationPolicy Convert(ReservationPolicyInputModel policy)
        {
            // The key is kept when given and generated when it equals Guid.Empty, so Create works
            // without an id. The modification time is stamped with local time on every conversion,
            // including for Delete.
            return new WellaNor.ManagementModel.HostReservationPolicy
            {
                id = policy.Id == default(Guid) ? Guid.NewGuid() : policy.Id,
                name = policy.Name,
                description = policy.Description,
                lastmodified = DateTime.Now
            };
        }
    }
}
