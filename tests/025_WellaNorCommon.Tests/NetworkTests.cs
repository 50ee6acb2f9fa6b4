/*
 * Checks that IPv4Collection enumerates every address from begin to end inclusive and rejects a
 * begin above the end, and that both subnet tests, the static IPv4Address.IsOnSubnet and the
 * IsInNetwork extension on IPAddress, compare addresses under a /24 mask.
 */
using System;
using System.Linq;
using System.Net;
using WellaNor.Common.Network;
using Xunit;

namespace WellaNor.Common.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void RangeHoldsEveryAddressFromBeginToEndAndSubnetTestsUseTheMask()
        {
            var range = new IPv4Collection(IPv4Address.Parse("192.0.2.254"), IPv4Address.Parse("192.0.3.1"));
            Assert.Equal(new[] { "192.0.2.254", "192.0.2.255", "192.0.3.0", "192.0.3.1" }, range.Select(a => a.ToString()));
            Assert.Throws<ArgumentException>(() => new IPv4Collection(IPv4Address.Parse("192.0.2.2"), IPv4Address.Parse("192.0.2.1")));

            var mask = IPv4Address.Parse("255.255.255.0");
            Assert.True(IPv4Address.IsOnSubnet(IPv4Address.Parse("192.0.2.0"), IPv4Address.Parse("192.0.2.77"), mask));
            Assert.False(IPv4Address.IsOnSubnet(IPv4Address.Parse("192.0.2.0"), IPv4Address.Parse("192.0.3.77"), mask));
            Assert.True(IPAddress.Parse("192.0.2.77").IsInNetwork(IPAddress.Parse("192.0.2.0"), IPAddress.Parse("255.255.255.0")));
            Assert.False(IPAddress.Parse("192.0.3.77").IsInNetwork(IPAddress.Parse("192.0.2.0"), IPAddress.Parse("255.255.255.0")));
        }
    }
}
