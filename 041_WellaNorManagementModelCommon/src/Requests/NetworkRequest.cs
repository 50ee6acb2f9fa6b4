/*
 * Describes one network connection of a request: index, name, profile ids, address type, addresses
 * and a derived static-address flag.
 */
using System;

namespace WellaNor.ManagementModel.Common.Requests
{
    using System.Collections.Generic;

    public class NetworkRequest
    {
        public int Index { get; set; }
        public string NetworkName { get; set; }

        public Guid NetworkProfileId { get; set; }

        public Guid ProfileId { get; set; }

        public string AddressType { get; set; }

        public string Address { get; set; }

        public byte NetworkProfileType { get; set; }

        public List<string> AdditionalAddresses { get; set; }

        public Guid ExternalNetworkProfileId { get; set; }

        public bool IsStaticIPAddressType
        {
            get {
                // Anything other than DHCP in any letter case counts as static, null included:
                // "dhcp" gives false, while "Static" or null gives true.
                return AddressType == null || !AddressType.Equals("DHCP", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
