namespace WellaNor.Web.Common.Refactoring.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Models;
    using WellaNor.Web.Common.Refactoring.Repositories;

    /// <summary>
    /// Logic related to Storage Reservation Policies
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class StorageReservationPolicyLogic : IBaseLogic<StorageReservationPolicyViewModel, StorageReservationPolicyInputModel>
    {
        /// <summary>
        /// Factory to create UnitOfWork and Repository
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageReservationPolicyLogic"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">Factory to create UnitOfWork and Repository</param>
        public StorageReservationPolicyLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Gets all storage reservation policies
        /// </summary>
        /// <param name="tasks">Reservation policy tasks</param>
        /// <returns>Listing of storage reservation policies</returns>
        public IEnumerable<StorageReservationPolicyViewModel> GetAll(params string[] tasks)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Both link collections are expanded so that ToViewModel can read them after the
                // context is disposed.
                var policies = unitOfWork.GetRepository<HostStorageReservationPolicy>()
                    .GetQueryable()
                    .Expand(cp => cp.HostToStorages)
                    .Expand(cp => cp.HostReservationToStorages);

                // The method group ToViewModel is applied lazily over the materialized list, after
                // the unit of work is gone.
                return policies.ToList().Select(ToViewModel);
            }
        }

        /// <summary>
        /// Gets a storage reservation policy by its id
        /// </summary>
        /// <param name="id">Identifier of the policy</param>
        /// <returns>Storage reservation policy</returns>
        public StorageReservationPolicyViewModel GetById(object id)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The fetched entity must stay tracked by this context so that LoadProperty below
                // can fill its collections.
                var policy = unitOfWork.GetRepository<HostStorageReservationPolicy>()
                    .GetById(id);
                if (policy == null)
                {
                    return null;
                }

                // Each LoadProperty call is a separate request, and both must finish before
                // disposal ends the context.
                unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>()
                    .LoadProperty(policy, pol => pol.HostToStorages);

                unitOfWork.GetContext<WellaNor.ManagementModel.ManagementModelEntities>()
                    .LoadProperty(policy, pol => pol.HostReservationToStorages);

                return new StorageReservationPolicyViewModel(policy);
            }
        }

        /// <summary>
        /// Create a new storage reservation policy
        /// </summary>
        /// <param name="item">Storage reservation policy input</param>
        public void Create(StorageReservationPolicyInputModel item)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The entity is built only from the input; no stored state is read first.
                var policy = Convert(item);

                // Nothing is written until Commit runs.
                unitOfWork.GetRepository<HostStorageReservationPolicy>().Create(policy);
                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Update a storage reservation policy
        /// </summary>
        /// <param name="item">Storage reservation policy input</param>
        public void Update(StorageReservationPolicyInputModel item)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The input must carry the existing Id. An empty Id makes Convert generate a new
                // key that matches no stored policy.
                var policy = Convert(item);

                // Properties of the entity other than Id, Name and Description are sent with their
                // default values.
                unitOfWork.GetRepository<HostStorageReservationPolicy>().Update(policy);
                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Delete a storage reservation policy
        /// </summary>
        /// <param name="item">Storage reservation policy input</param>
        public void Delete(StorageReservationPolicyInputModel item)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Only the key from the input identifies the policy to remove.
                var policy = Convert(item);

                unitOfWork.GetRepository<HostStorageReservationPolicy>().Delete(policy);
                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Maps a <c>StorageReservationPolicyInputModel</c> to <c>HostStorageReservationPolicy</c>
        /// </summary>
        /// <param name="policy">Storage reservation policy input</param>
        /// <returns>Storage reservation policy</returns>
        private static HostStorageReservationPolicy Convert(StorageReservationPolicyInputModel policy)
        {
            // Unlike the reservation policy mapping, no modification time is set. An Id equal to
            // Guid.Empty is replaced with a new Guid, for example on Create.
            return new HostStorageReservationPolicy
            {
                HostStorageReservationPolicyID = policy.Id == default(System.Guid) ? System.Guid.NewGuid() : policy.Id,
                Name = policy.Name,
                Description = policy.Description
            };
        }

        /// <summary>
        /// Maps a <c>HostStorageReservationPolicy</c> to <c>StorageReservationPolicyViewModel</c>
        /// </summary>
        /// <param name="policy">Storage reservation policy</param>
        /// <returns>Storage reservation policy view model</returns>
        private static StorageReservationPolicyViewModel ToViewModel(HostStorageReservationPolicy policy)
        {
            // This is kept as a method so that GetAll can pass it as a method group to Select.
            return new StorageReservationPolicyViewModel(policy);
        }
    }
}
