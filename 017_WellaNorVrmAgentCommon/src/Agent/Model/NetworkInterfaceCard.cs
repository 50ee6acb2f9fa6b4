namespace WellaNor.Vrm.Agent
{
    public class MacAddress
    {
        public MacAddress(string address) : this(address, MacAddressType.Generated)
        {
        }

        public MacAddress(string address, MacAddressType macAddressType)
        {
            Address = address;
            MacAddressType = macAddressType;
        }

        public string Address { get; private set; }

        public MacAddressType MacAddressType { get; private set; }

        public override string ToString()
        {
            return Address;
        }
    }

    /// <summary>
    /// A network card of a machine (virtual) or of a host (physical).
    /// </summary>
    public class NetworkInterfaceCard : BaseManagementAgentObject
    {
        public NetworkInterfaceCard()
        {
            MacAddress = new MacAddress(null);
        }

        public NetworkInterfaceCard(string name, string description, NetworkInterfaceCardType type)
            : this(name, description, type, new MacAddress(null))
        {
        }

        public NetworkInterfaceCard(string name, string description, NetworkInterfaceCardType type, MacAddress macAddress)
            : this(name, description, type, macAddress, null)
        {
        }

        public NetworkInterfaceCard(string name, string description, NetworkInterfaceCardType type, MacAddress macAddress, string portKey)
            : base(name, description)
        {
            Type = type;
            MacAddress = macAddress;
            PortID = portKey;
        }

        public NetworkInterfaceCardType Type { get; set; }

        public MacAddress MacAddress { get; set; }

        /// <summary>
        /// Name of the network the card is connected to.
        /// </summary>
        public string NetworkName { get; set; }

        public int MTU { get; set; }

        /// <summary>Port of a distributed switch the card is connected to.</summary>
        public string PortID { get; set; }
    }

    /// <summary>
    /// One entry of a machine's boot order: a kind of device, and the device when one is meant.
    /// </summary>
    public class BootableDevice
    {
        public BootableDevice(BaseManagementAgentObject device, BootableDeviceType bootableDeviceType)
        {
            Device = device;
            BootableDeviceEnum = bootableDeviceType;
        }

        public BaseManagementAgentObject Device { get; private set; }

        public BootableDeviceType BootableDeviceEnum { get; private set; }
    }
}
