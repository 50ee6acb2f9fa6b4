/*
 * Hard-resets a virtual machine through ResetVM_Task only if its cached power state is poweredOn.
 * In any other state, ExecuteTask returns null and starts nothing.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereResetRequest : VSpherePowerTaskRequest<VSphereResetRequestData>
    {
        public VSphereResetRequest(VSphereResetRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer) { }

        protected override ManagedObjectReference ExecuteTask()
        {
            if (!IsPoweredOn()) return null;
            return ExecuteTask(service => service.ResetVM_Task(VirtualMachineMoRef));
        }
    }
}
