/*
 * String constants naming the network profile address types, each keeping its own casing exactly
 * as written.
 */
namespace WellaNor.ManagementModel.Common.Constants
{
    public class ConstNetworkProfileAddressType
    {
        public const string AddressTypeStatic = "Static";
        public const string AddressTypeDhcp = "DHCP";
        public const string AddressTypePool = "POOL";
        public const string AddressTypeManual = "Manual";
    }
}
