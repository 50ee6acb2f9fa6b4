/*
 * Serves SCVMM virtual hard disks with their SCVMM server expanded, and finds one by integer key.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.ScvmmModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class ScvmmVirtualHardDiskRepository : BaseRepository<VirtualHardDisk, ScvmmModelEntities>, IRepository<VirtualHardDisk>
    {
        public ScvmmVirtualHardDiskRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<VirtualHardDisk> GetAll()
        {
            RepositoryServiceQuery<VirtualHardDisk> query = Context.VirtualHardDisks;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(d => d.ScvmmServer);
        }

        public override VirtualHardDisk GetById(object id)
        {
            // A key of any type other than int, a long 4 included, makes this null, and null is
            // returned.
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            // Reuses GetAll so the expansion applies; no matching Id yields null.
            return GetAll().Filter(d => d.Id == intId.Value).FirstOrDefault();
        }
    }
}
