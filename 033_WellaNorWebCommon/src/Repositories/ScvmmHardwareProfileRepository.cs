/*
 * Serves SCVMM hardware profiles with their SCVMM server expanded, and finds one by integer key.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.ScvmmModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class ScvmmHardwareProfileRepository : BaseRepository<HardwareProfile, ScvmmModelEntities>, IRepository<HardwareProfile>
    {
        public ScvmmHardwareProfileRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<HardwareProfile> GetAll()
        {
            RepositoryServiceQuery<HardwareProfile> query = Context.HardwareProfiles;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(d => d.ScvmmServer);
        }

        public override HardwareProfile GetById(object id)
        {
            // A boxed int is the only key that passes; a long or a string key returns null.
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            // FirstOrDefault gives null when no profile has that Id.
            return GetAll().Filter(d => d.Id == intId.Value).FirstOrDefault();
        }
    }
}
