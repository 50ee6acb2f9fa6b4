/*
 * Serves read-only resource pool views through IBaseLogic. Each read opens its own unit of work
 * from the injected factory, loads ResourcePool entities with their Host, and wraps them in
 * ResourcePoolViewModel. Create, update and delete throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class ResourcePoolLogic : IBaseLogic<ResourcePoolViewModel, ResourcePoolInputModel>
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        public ResourcePoolLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<ResourcePoolViewModel> GetAll(params string[] tasks)
        {
            using (var uow = _unitOfWorkFactory.CreateUnitOfWork())
            {
                // ToList runs the query, including the Host expansion, while the unit of work is
                // still open. The Select below is deferred but works on this in-memory list.
                var pools = uow.GetRepository<ResourcePool>().GetQueryable().Expand(rp => rp.Host).ToList();

                return pools.Select(pool => new ResourcePoolViewModel(pool));
            }
        }

        public ResourcePoolViewModel GetById(object id)
        {
            using (var uow = _unitOfWorkFactory.CreateUnitOfWork())
            {
                var pool = uow.GetRepository<ResourcePool>().GetById(id);
                // An unknown id returns null instead of throwing, and Host is not loaded.
                if (pool == null)
                {
                    return null;
                }
                // Host is loaded explicitly here, before the unit of work is disposed.
                uow.GetContext<ManagementModelEntities>().LoadProperty(pool, p => p.Host);

                return new ResourcePoolViewModel(pool);
            }
        }

        public void Create(ResourcePoolInputModel item)
        {
            throw new NotSupportedException();
        }

        public void Update(ResourcePoolInputModel item)
        {
            throw new NotSupportedException();
        }

        public void Delete(ResourcePoolInputModel item)
        {
            throw new NotSupportedException();
        }
    }
}
