/*
 * Powers on a virtual machine on a host that GetBestHostForVirtualMachineTask chooses from the
 * machine's parent in the inventory. The power state is read fresh here, not through a cache. A
 * machine already poweredOn yields null and no task; any other state, including suspended, starts
 * PowerOnVM_Task with the chosen host.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSpherePowerOnRequest : VSphereSelectEsxHostRequest<VSpherePowerOnRequestData>
    {
        public VSpherePowerOnRequest(VSpherePowerOnRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        protected override ManagedObjectReference ExecuteTask()
        {
            var virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            var parentMoRef = FindMoRefByInventoryPath(RequestData.Machine.ParentIdentity);
            var hostRef = GetBestHostForVirtualMachineTask(parentMoRef, true);
            var powerState = GetManagedObjectReferenceProperty<VirtualMachinePowerState>(virtualMachineMoRef,
                "runtime.powerState");
            if (powerState == VirtualMachinePowerState.poweredOn)
            {
                return null;
            }

            return ExecuteTask(service => service.PowerOnVM_Task(virtualMachineMoRef, hostRef));
        }
    }
}
