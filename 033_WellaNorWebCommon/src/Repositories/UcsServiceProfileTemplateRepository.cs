/*
 * Reads UCS service profile templates with the tenant, physical controller and management endpoint
 * path expanded in one Expand call, and GetById searches that same expanded collection by integer
 * Id.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.UcsModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class UcsServiceProfileTemplateRepository : BaseRepository<ServiceProfileTemplate, UcsModelEntities>, IRepository<ServiceProfileTemplate> 
    {
        public UcsServiceProfileTemplateRepository(IBusinessSession session) : base(session)
        {
        }

        public override IServerBackedCollection<ServiceProfileTemplate> GetAll()
        {
            RepositoryServiceQuery<ServiceProfileTemplate> query = Context.ServiceProfileTemplates;
            return ServerBackedCollectionFactory.Create(query).Expand(sp=>sp.Tenant.PhysicalController.ManagementEndpoint);
        }

        public override ServiceProfileTemplate GetById(object id)
        {
            // For id 12 the filter keeps templates with Id 12 and FirstOrDefault takes the first;
            // a non-int id returns null.
            var intId = id as int?;
            if (intId == null)
            {
                return null;
            }

            return GetAll().Filter(d => d.Id == intId.Value).FirstOrDefault();
        }
    }
}
