/*
 * Looks up virtual machine properties by integer key, and adds new ones tied to their virtual
 * machine.
 */
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Repositories
{
    public class VirtualMachinePropertyRepository : BaseRepository<VirtualMachineProperty, ManagementModelEntities>, IRepository<VirtualMachineProperty>
    {
        public VirtualMachinePropertyRepository(IBusinessSession session) : base(session) { }

        public override VirtualMachineProperty GetById(object id)
        {
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            return GetAll().Filter(s => s.Id == intId.Value).FirstOrDefault();
        }

        public override void Add(VirtualMachineProperty item)
        {
            // The owning machine is attached to the VirtualMachines set and the property is added
            // before SetLink points the property at the machine, so both ends are in the context
            // when the link is made.
            VirtualMachine vm = item.VirtualMachine;
            Context.AttachIfNeeded("VirtualMachines", vm);
            Context.AddToVirtualMachineProperties(item);
            Context.SetLink(item, p => p.VirtualMachine, vm);
        }
    }
}
