/*
 * Adds subnet arithmetic to IPAddress. An address is masked byte by byte to get its network, two
 * networks are compared byte by byte, and IsInNetwork combines both steps. Both byte-wise helpers
 * throw ArgumentException when the two addresses have different byte lengths, such as IPv4 against
 * IPv6.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace WellaNor.Common.Network
{
    public static class IPAddressExtensions
    {
        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnet)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnet.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException(string.Format("IP address '{0}' and Subnet address '{1}' are not of the same type", address.ToString(), subnet.ToString()));

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < ipAdressBytes.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & subnetMaskBytes[i]);
            }
            return new IPAddress(broadcastAddress);
        }

        public static bool IsInNetwork(this IPAddress address, IPAddress networkAddress, IPAddress subnet)
        {
            IPAddress network1 = GetNetworkAddress(address, subnet);
            IPAddress network2 = GetNetworkAddress(networkAddress, subnet);
            if (CompareTo(network1, network2) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Compares from the first byte, so the first differing byte decides the result. The result
        /// is negative, zero or positive rather than strictly -1, 0 or 1.
        /// </summary>
        public static int CompareTo(this IPAddress address1, IPAddress address2)
        {
            byte[] addBytes1 = address1.GetAddressBytes();
            byte[] addBytes2 = address2.GetAddressBytes();

            if (addBytes1.Length != addBytes2.Length)
                throw new ArgumentException(string.Format("IP address '{0}' and address '{1}' are not of the same type", address1.ToString(), address2.ToString()));

            for (var i = 0; i < addBytes1.Length; i++)
            {
                int c = addBytes1[i].CompareTo(addBytes2[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        /// <summary>
        /// Returns IPAddress.Address, which holds only IPv4 addresses; for an IPv6 address the
        /// property throws.
        /// </summary>
        public static long GetAddress(this IPAddress address)
        {
            return address.Address;
        }
    }
}
