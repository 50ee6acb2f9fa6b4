/*
 * Exposes reclamation requests from the shared Requests entity set as a server-backed collection.
 * GetAll builds the query with expansions for the virtual machine's extension, host cost profile,
 * storage cost profile and template, plus the requesting user and audits. GetById narrows that
 * same query to one request id.
 */
namespace WellaNor.Web.Common.Repositories
{
    using System;
    using System.Linq;

    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Web.Common.Models;

    public class ReclamationRequestRepository : BaseRepository<ReclamationRequest, ManagementModelEntities>, IRepository<ReclamationRequest>
    {
        public ReclamationRequestRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override IServerBackedCollection<ReclamationRequest> GetAll()
        {
            var requests = ServerBackedCollectionFactory.Create(Context.CreateQuery<ReclamationRequest>("Requests"));
            // The RequestTypeID 2 filter keeps only that type from the shared set, so GetById
            // never returns another request type.
            return requests.Expand(r => r.VirtualMachine.VirtualMachineExt)
                           .Expand(r => r.VirtualMachine.Host.CostProfile)
                           .Expand(r => r.VirtualMachine.HostReservationToStorage.HostToStorage.StorageCostProfile)
                           .Expand(r => r.VirtualMachine.VirtualMachineTemplate)
                           .Expand(r => r.RequestUser)
                           .Expand(r => r.RequestAudits)
                           .Filter(r => r.RequestTypeID == 2);
        }

        public override ReclamationRequest GetById(object id)
        {
            var guidId = id as Guid?;
            if (guidId != null)
            {
                return GetAll().Filter(r => r.RequestID == guidId.Value).FirstOrDefault();
            }

            return null;
        }
    }
}
