/*
 * Hyper-V machine model whose only addition is the network adapter type. Both constructors set
 * that type to synthetic through Initialize, and the factory may later override it.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVVirtualMachine : Machine<HyperVDisk, HyperVNetworkInterfaceCard>
    {
        public HyperVVirtualMachine()
        {
            Initialize();
        }

        public HyperVVirtualMachine(string name, string description, uint numberOfProcessors, ulong memoryInBytes) : base(name, description, numberOfProcessors, memoryInBytes)
        {
            Initialize();
        }

        public HyperVNetworkInterfaceCardType HyperVNetworkInterfaceCardType { get; set; }

        /// <summary>
        /// Shared by both constructors so the synthetic default is set in one place.
        /// </summary>
        private void Initialize()
        {
            HyperVNetworkInterfaceCardType = Agent.HyperV.HyperVNetworkInterfaceCardType.Synthetic;
        }
    }
}
