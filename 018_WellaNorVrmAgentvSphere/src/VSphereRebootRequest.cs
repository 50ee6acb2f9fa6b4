/*
 * Asks the guest to restart through RebootGuest, but only when the cached state is poweredOn. The
 * call creates no vSphere task, so the lambda returns null, and a powered-off or suspended machine
 * gets no request at all.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRebootRequest : VSpherePowerTaskRequest<VSphereRebootRequestData>
    {
        public VSphereRebootRequest(VSphereRebootRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        protected override ManagedObjectReference ExecuteTask()
        {
            if (!IsPoweredOn())
            {
                return null;
            }

            return ExecuteTask(
                service =>
                {
                    service.RebootGuest(VirtualMachineMoRef);
                    return null;
                });
        }
    }
}
