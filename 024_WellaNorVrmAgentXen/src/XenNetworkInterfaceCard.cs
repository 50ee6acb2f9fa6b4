/*
 * A Xen network interface card that also records a numeric device index, which
 * XenVirtualMachine.Order uses to sort cards.
 */
using System.Text.RegularExpressions;

namespace WellaNor.Vrm.Agent.Xen
{
    /// <summary>
    /// Network Interface class for Xen virtual machine
    /// </summary>
    public class XenNetworkInterfaceCard : NetworkInterfaceCard
    {
	    public XenNetworkInterfaceCard() {}

	    public XenNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType type) : base(name, description, type) {}

	    public XenNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType type, MacAddress macAddress) : base(name, description, type, macAddress) {}

	    public int DeviceIndex { get; private set; }

        public void SetDeviceIndex(string deviceIndex, int defaultIndex)
        {
            // Takes the trailing digits of the device string: "eth12" gives 12, while "eth" or
            // digits too large for int give defaultIndex; a null string throws.
            var expression = new Regex(@"(\d+)$");
            var match = expression.Match(deviceIndex);
            int result;
            if (match.Success && int.TryParse(match.Value, out result))
                DeviceIndex = result;
            else
                DeviceIndex = defaultIndex;
        }
    }
}
