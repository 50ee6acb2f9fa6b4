using System.Collections.Generic;

using WellaNor.Vrm.Agent.Common.Utils;
using WellaNor.Vrm.Configuration;
using WellaNor.Common.BaseModel;
using WellaNor.Common.Tasks;

namespace WellaNor.Vrm.Agent.HyperV
{
    ///<summary>
    /// Defines the HyperV Agent class
    ///</summary>
    public class HyperVAgentService : BaseHypervisorAgent<HyperVVirtualMachine, HyperVDisk, HyperVNetworkInterfaceCard>
    {
        /// <summary>
        /// The section is read once, when the agent is built. The hypervisor provider holds this
        /// same instance, so the two never disagree about credentials or timeout.
        /// </summary>
        private HyperVSection _hyperVSection;

        /// <summary>
        /// Initializes a new instance of the HyperVAgentService class
        /// By default reads the config details from App.config file.
        /// </summary>
        public HyperVAgentService() : this(new Dictionary<string, string>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the HyperVAgentService class
        /// </summary>
        /// <param name="arguments">command line arguments.</param>
        public HyperVAgentService(Dictionary<string, string> arguments)
            : base(arguments)
        {
            _hyperVSection = HyperVConfiguration.GetHyperVSection(null);
            Hypervisor = new HyperVHypervisorServiceProvider(_hyperVSection);
        }

        protected override MachineFactory<HyperVVirtualMachine, HyperVDisk, HyperVNetworkInterfaceCard> CreateMachineFactory(PropertyBagHelper propertyBagHelper)
        {
            return new HyperVVirtualMachineFactory(propertyBagHelper);
        }

        public override void AddResources(List<Resource> resources)
        {
            base.AddResources(resources);
            // The agent type is added after the base resources, so this entry is what marks the
            // agent as Hyper-V.
            resources.Add(new Resource(ResourceNames.AgentType, ResourceValues.AgentTypes.HyperVHypervisor));
        }
    }
}
