/*
 * Powers off a virtual machine through PowerOffVM_Task only when its cached power state is
 * poweredOn. Otherwise ExecuteTask returns null and starts no task, so suspended or already-off
 * machines are left as they are.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSpherePowerOffRequest : VSpherePowerTaskRequest<VSpherePowerOffRequestData>
    {
        public VSpherePowerOffRequest(VSpherePowerOffRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        protected override ManagedObjectReference ExecuteTask()
        {
            if (!IsPoweredOn())
            {
                return null;
            }

            return ExecuteTask(service => service.PowerOffVM_Task(VirtualMachineMoRef));
        }
    }
}
