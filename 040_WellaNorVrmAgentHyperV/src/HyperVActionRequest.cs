/*
 * Base for requests that act on one existing virtual machine. At construction it connects to the
 * machine's first management endpoint. It can bind a WMI ComputerSystem from the machine's
 * identity and ask Hyper-V to change that system's state, waiting until the WMI call completes.
 */
using System.Management;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;
using WellaNor.Repository.Tracking;

namespace WellaNor.Vrm.Agent.HyperV
{
    public abstract class HyperVActionRequest<TRequestData> : HyperVRequest<TRequestData>
        where TRequestData : ActionRequestData<HyperVVirtualMachine>
    {
        /// <summary>
        /// Binding uses machine.Identity as the key, so Identity must already hold the Hyper-V name
        /// of the system.
        /// </summary>
        protected WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem CreateComputerSystemFromMachine(HyperVVirtualMachine machine)
        {
            WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem = new WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem(ManagementScope, WmiClasses.ComputerSystem, machine.Identity);
            var name = computerSystem.ElementName;
            return computerSystem;
        }
        
        protected void RequestComputerSystemStateChange(WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem, WmiHyperVRequestedState requestedStateChange)
        {
            // Method arguments go as name/value pairs: the requested state is cast to ushort, and
            // TimeoutPeriod is passed as null.
            VirtualSystemService.ExecuteWmiCallAndWaitForCompletion(computerSystem.LateBoundObject, "RequestStateChange", new object[] { "RequestedState", (ushort)requestedStateChange, "TimeoutPeriod", null });
        }

        protected HyperVActionRequest(TRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
            // Only the first endpoint is used. LogOn has to run here, before any service property
            // is read, because every service is built from the manager service it creates.
            LogOn(requestData.Machine.ManagementEndpoint.Endpoints[0]);
        }
    }
}
