/*
 * Manages VM snapshots. It reads them with their parent snapshot and their virtual machine's
 * template properties expanded, and finds one by integer key. On update or delete, it attaches the
 * snapshot to the VMSnapshots set before changing it.
 */
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class SnapshotRepository : BaseRepository<VMSnapshot, ManagementModelEntities>, IRepository<VMSnapshot>
    {
        public SnapshotRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<VMSnapshot> GetAll()
        {
            RepositoryServiceQuery<VMSnapshot> query = Context.VMSnapshots;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(snap => snap.VirtualMachine.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                .Expand(snap => snap.Parent);
        }

        public override VMSnapshot GetById(object id)
        {
            var intId = id as int?;
            // Non-int keys return null.
            if (!intId.HasValue)
            {
                return null;
            }
            return GetAll().Filter(s => s.Id == intId.Value).FirstOrDefault();
        }

        public override void Update(VMSnapshot item)
        {
            Context.AttachIfNeeded("VMSnapshots", item);
            // The parent lives in the same set, so it is attached too before SetLink ties the two;
            // when there is no parent, null is passed to SetLink without attaching anything.
            VMSnapshot parent = item.Parent;
            if (parent != null)
            {
                Context.AttachIfNeeded("VMSnapshots", parent);
            }
            Context.SetLink(item, s => s.Parent, parent);
            Context.UpdateObject(item);
        }

        public override void Delete(VMSnapshot item)
        {
            Context.AttachIfNeeded("VMSnapshots", item);
            Context.DeleteObject(item);
        }
    }
}
