/*
 * Serves SCVMM VM templates with their SCVMM server expanded, and finds one by integer key.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.ScvmmModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class ScvmmVMTemplateRepository : BaseRepository<VMTemplate, ScvmmModelEntities>, IRepository<VMTemplate>
    {
        public ScvmmVMTemplateRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<VMTemplate> GetAll()
        {
            RepositoryServiceQuery<VMTemplate> query = Context.VMTemplates;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(d => d.ScvmmServer);
        }
        
        public override VMTemplate GetById(object id)
        {
            // If the key is not a boxed int, for instance a string "3", the method returns null.
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            // Goes through GetAll so the lookup uses the same expansion; no match gives null.
            return GetAll().Filter(d => d.Id == intId.Value).FirstOrDefault();
        }
    }
}
