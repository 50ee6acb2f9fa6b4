/*
 * Reads UCS boot policies, expanding the chain from each policy's tenant through its physical
 * controller to the management endpoint, and finds one by integer Id within that expanded
 * collection.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.UcsModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class UcsBootPolicyRepository : BaseRepository<BootPolicy, UcsModelEntities>, IRepository<BootPolicy> 
    {
        public UcsBootPolicyRepository(IBusinessSession session) : base(session)
        {
        }

        public override IServerBackedCollection<BootPolicy> GetAll()
        {
            RepositoryServiceQuery<BootPolicy> query = Context.BootPolicies;
            return ServerBackedCollectionFactory.Create(query).Expand(sp=>sp.Tenant.PhysicalController.ManagementEndpoint);
        }

        public override BootPolicy GetById(object id)
        {
            // Ids not boxed as int, including null and long values, return null before GetAll is
            // called.
            var intId = id as int?;
            if (intId == null)
            {
                return null;
            }

            return GetAll().Filter(d => d.Id == intId.Value).FirstOrDefault();
        }
    }
}
