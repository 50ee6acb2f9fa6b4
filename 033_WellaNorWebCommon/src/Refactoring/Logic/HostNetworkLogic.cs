using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    #region Logic Classes

    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class HostNetworkLogic : IBaseLogic<HostNetworkViewModel, HostNetworkInputModel>
    {
        /// <summary>
        /// The unit of work factory.
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostNetworkLogic"/> class.
        /// </summary>
        /// <param name="unitOfWorkFactory">The unit of work factory.</param>
        public HostNetworkLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        /// <summary>
        /// Gets all instances of the model entity.
        /// </summary>
        /// <param name="tasks">The tasks.</param>
        /// <returns>An IEnumerable of model entities.</returns>
        public IEnumerable<HostNetworkViewModel> GetAll(params string[] tasks)
        {
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Expanding Host fetches each card with its owning host in one request.
                var repository = unitOfWork.GetRepository<HostNic>().GetQueryable().Expand(nic => nic.Host);
                // ToList runs the query while the unit of work is still open; the view models are
                // built lazily afterwards from the materialized cards, so nothing reaches the
                // disposed unit of work.
                return repository.ToList().Select(nic => new HostNetworkViewModel(nic));
            }
        }

        /// <summary>
        /// Gets a model entity by its key.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>THe model entity.</returns>
        public HostNetworkViewModel GetById(object id)
        {
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Unlike the listing, the host is fetched with a separate LoadProperty request
                // after the card is loaded; both requests must run before the unit of work is
                // disposed at the end of the block.
                var hostNetwork = unitOfWork.GetRepository<HostNic>().GetById(id);
                if (hostNetwork == null)
                {
                    return null;
                }

                var context = unitOfWork.GetContext<ManagementModelEntities>();
                context.LoadProperty(hostNetwork, nic => nic.Host);

                return new HostNetworkViewModel(hostNetwork);
            }
        }

        /// <summary>
        /// Creates a new model entity.
        /// </summary>
        /// <param name="item">The input representation.</param>
        public void Create(HostNetworkInputModel item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Updates an existing model entity.
        /// </summary>
        /// <param name="item">The input model representation.</param>
        public void Update(HostNetworkInputModel item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes an existing model entity.
        /// </summary>
        /// <param name="item">The input model representation.</param>
        public void Delete(HostNetworkInputModel item)
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}
