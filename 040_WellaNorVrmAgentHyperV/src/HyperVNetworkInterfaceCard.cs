/*
 * Hyper-V network adapter type that adds nothing to its base; its constructors forward name,
 * description, type and an optional MAC address.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVNetworkInterfaceCard : NetworkInterfaceCard
    {
        public HyperVNetworkInterfaceCard()
        {
        }

        public HyperVNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType type) : base(name, description, type)
        {
        }

        public HyperVNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType type, MacAddress macAddress) : base(name, description, type, macAddress)
        {
        }
    }
}
