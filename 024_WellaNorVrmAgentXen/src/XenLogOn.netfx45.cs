/*
 * Agent service for Xen. Construction reads the Xen configuration section, with a null file name,
 * and builds the hypervisor provider from it. Machine descriptions come from the Xen machine
 * factory, and the resource list marks the agent type as the Xen hypervisor.
 */
using System.Collections.Generic;
using WellaNor.Vrm.Configuration;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenAgentService : BaseHypervisorAgent<XenVirtualMachine, XenDisk, XenNetworkInterfaceCard>
    {
        private XenSection _xenConfigurationSection;

        protected override MachineFactory<XenVirtualMachine, XenDisk, XenNetworkInterfaceCard> CreateMachineFactory(
            WellaNor.Vrm.Agent.Common.Utils.PropertyBagHelper propertyBagHelper)
        {
            return new XenVirtualMachineFactory(propertyBagHelper);
        }

        /// <remarks>
        /// This version is limited to definition with this explicit constructor.
        /// </remarks>
        public XenAgentService(Dictionary<string, string> arguments) : base(arguments)
        {
            // The arguments go only to the base, and the Xen settings always come from
            // configuration.
            _xenConfigurationSection = XenConfiguration.GetXenSection(null);
            Hypervisor = new XenHypervisorServiceProvider(_xenConfigurationSection);
        }

        /// <remarks>
        /// This version is required to enable WCF service configuration.
        /// </remarks>
        public XenAgentService() : this(new Dictionary<string, string>())
        {

        }

        public override void AddResources(List<WellaNor.Common.Tasks.Resource> resources)
        {
            base.AddResources(resources);

            // Added after the base resources, so the base entries come first in the list.
            resources.Add(new WellaNor.Common.Tasks.Resource(WellaNor.Common.BaseModel.ResourceNames.AgentType, WellaNor.Common.BaseModel.ResourceValues.AgentTypes.XenHypervisor));
        }
    }
}
