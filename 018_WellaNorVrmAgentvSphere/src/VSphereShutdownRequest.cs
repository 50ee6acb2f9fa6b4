/*
 * Requests a guest shutdown and then waits for the machine to reach poweredOff. ExecuteImpl calls
 * ExecuteTask, which sends ShutdownGuest only when the cached state is poweredOn. PostTask then
 * polls runtime.powerState every 15 seconds until the machine is poweredOff or RequestData.Timeout
 * elapses. Reaching the timeout returns quietly without an error.
 */
using System;
using System.Threading;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereShutdownRequest : VSpherePowerTaskRequest<VSphereShutdownRequestData>
    {
        public VSphereShutdownRequest(VSphereShutdownRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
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
                    service.ShutdownGuest(VirtualMachineMoRef);
                    return null;
                });
        }

        protected override void ExecuteImpl()
        {
            // Polling follows even when no shutdown was sent; a machine that is already off
            // returns on the first poll.
            ExecuteTask();
            PostTask(VirtualMachineMoRef);
        }

        protected override void PostTask(object taskResult)
        {
            // With a two-minute timeout, for example, the loop polls roughly eight times before
            // giving up.
            var timeout = DateTime.Now.Add(RequestData.Timeout);
            while (DateTime.Now < timeout)
            {
                // The state is read fresh on each pass, because the cached
                // VirtualMachinePowerState would never change during the loop.
                var powerState = GetManagedObjectReferenceProperty<VirtualMachinePowerState>(VirtualMachineMoRef,
                    "runtime.powerState");
                if (powerState == VirtualMachinePowerState.poweredOff)
                {
                    return;
                }

                Thread.Sleep(TimeSpan.FromSeconds(15));
            }
        }
    }
}
