/*
 * Reads hosts with their agent, endpoint, properties and reservation stats from the management
 * model and turns them into HostViewModels. Update hands the input to HostLogicHelpers under the
 * "Manage Hosts" task and commits it. Create and Delete are not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class HostLogic : IBaseLogic<HostViewModel, HostInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public HostLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<HostViewModel> GetAll(params string[] tasks)
        {
            // Because tasks is a params array, a call with no arguments passes an empty array, not
            // null, and still takes the task-scoped branch. Only an explicit null gets a plain
            // unit of work.
            using (var unitOfWork = tasks != null
                                        ? unitOfWorkFactory.CreateUnitOfWork(Tuple.Create(typeof(ManagementModelEntities), tasks))
                                        : unitOfWorkFactory.CreateUnitOfWork())
            {
                var hostsQuery = unitOfWork.GetRepository<Host>().GetQueryable()
                    .Expand(h => h.Agent)
                    .Expand(h => h.ManagementEndpoint.InterfaceTypeInfo)
                    .Expand(h => h.HostReservations.First().HostReservationStats);
                
                // ToList runs the query before the unit of work is disposed. Select over that list
                // is deferred, so view models are built from loaded entities whenever the result
                // is enumerated.
                return hostsQuery.ToList().Select(host => new HostViewModel(host));
            }
        }

        public HostViewModel GetById(object id)
        {
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                var host = unitOfWork.GetRepository<Host>().GetQueryable()
                    .Expand(h => h.HostProperties)
                    .Expand(h => h.HostReservations.First().HostReservationStats)
                    .Where(h => h.HostID == (Guid?)id && true).FirstOrDefault();
                return host != null ? new HostViewModel(host) : null;
            }
        }

        public void Create(HostInputModel item)
        {
            // Hosts cannot be created through this logic, so any call throws.
            throw new NotSupportedException();
        }

        public void Update(HostInputModel item)
        {
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork(Tuple.Create(typeof(ManagementModelEntities), new[] { "Manage Hosts" })))
            {
                HostLogicHelpers.Update(unitOfWork, item);
                unitOfWork.Commit();
            }
        }

        public void Delete(HostInputModel item)
        {
            throw new NotSupportedException();
        }
    }
}
