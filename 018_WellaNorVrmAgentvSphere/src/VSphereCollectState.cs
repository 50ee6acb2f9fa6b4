/*
 * Records the management endpoint as a host object, then one power-state object per machine, in
 * that order, into the shared DataCollection. Collect is the entry point and drives both steps.
 * Machine objects are built by XlateObjectsHelper and may carry an extra IPAddress property.
 */
using WellaNor.Generic.Messaging.Model;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    public class VSphereCollectState : Collector<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard>
    {
        public VSphereCollectState(ManagementEndpoint managementEndpoint,
            IHypervisor<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard> hypervisor)
            : base(managementEndpoint, hypervisor)
        {
        }

        private void CollectHost()
        {
            DataCollection.AddObject(new CollectedObject(ManagementEndpoint.Name, CollectedObjectType.Host));
        }

        private void CollectVSphereMachinePowerStates()
        {
            // The cast throws InvalidCastException unless Hypervisor is a
            // VSphereHypervisorServiceProvider, because GetMachinePowerStates is reached only
            // through that type.
            var machines = ((VSphereHypervisorServiceProvider)Hypervisor).GetMachinePowerStates(ManagementEndpoint);
            foreach (VSphereVirtualMachine machine in machines)
            {
                var collectedObject = XlateObjectsHelper.XlateVirtualMachinePowerState<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard>(machine);

                // Blank or whitespace addresses are left out, so consumers see the IPAddress
                // property only when a real value is present.
                if (!string.IsNullOrWhiteSpace(machine.IPAddress))
                {
                    collectedObject.AddProperty("IPAddress", machine.IPAddress);
                }

                DataCollection.AddObject(collectedObject);
            }
        }

        public override void Collect()
        {
            CollectHost();
            CollectVSphereMachinePowerStates();
        }

    }
}
