/*
 * Treats stopped machines as templates. ExecuteImpl runs the full machine query unchanged, and
 * each read of Templates builds a new collection holding only the machines whose state is Stopped.
 * Reading it before ExecuteImpl gives an empty collection, and running or suspended machines never
 * appear in it.
 */
using WellaNor.Vrm.Agent.HyperV;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetTemplatesRequest : HyperVGetMachinesRequest
    {
        public ManagementObjectCollection<HyperVVirtualMachine> Templates
        {
            get
            {
                ManagementObjectCollection<HyperVVirtualMachine> managementObjects =
                    new ManagementObjectCollection<HyperVVirtualMachine>();
                foreach (var machine in Machines)
                {
                    if (machine.MachineState == MachineState.Stopped)
                    {
                        managementObjects.Add(machine);
                    }
                }

                return managementObjects;
            }
        }

        public HyperVGetTemplatesRequest(HyperVGetTemplatesRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
        }
    }
}
