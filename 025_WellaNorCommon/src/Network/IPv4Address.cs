/*
 * Wraps an IPv4 address together with a 32-bit unsigned form whose high byte is the first octet,
 * and does equality, ordering, masking and subnet tests on that number. Every constructor leaves
 * both forms set. String and IPAddress inputs are checked to be IPv4 and then packed, while the
 * uint constructor byte-swaps to build the IPAddress. Masking with & returns a new instance, and
 * IsOnSubnet compares two masked results with ==.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace WellaNor.Common.Network
{
    public class IPv4Address : IComparable<IPv4Address>
    {
        private readonly IPAddress _ipAddress;

        public uint IpAddressUnsignedInt { get; private set; }

        public IPv4Address(string ipString)
        {
            // IPAddress.Parse throws FormatException on malformed text, and Initialize then
            // rejects IPv6 input with ArgumentException.
            _ipAddress = IPAddress.Parse(ipString);
            Initialize();
        }

        public IPv4Address(IPAddress ipAddress)
        {
            _ipAddress = ipAddress;
            Initialize();
        }

        public IPv4Address(uint ipAddressUint)
        {
            var newAddr = ((0x000000FF & ipAddressUint) << 24)
                   | ((0x0000FF00 & ipAddressUint) << 8)
                   | ((0x00FF0000 & ipAddressUint) >> 8)
                   | ((0xFF000000 & ipAddressUint) >> 24);

            _ipAddress = new IPAddress(newAddr);
            IpAddressUnsignedInt = ipAddressUint;
        }

        private void Initialize()
        {
            // Rejects any non-IPv4 family before packing, since the packer reads exactly four
            // bytes.
            if (_ipAddress.AddressFamily != AddressFamily.InterNetwork)
                throw new ArgumentException();

            IpAddressUnsignedInt = IPv4AddressToUnsignedInt(_ipAddress);
        }

        public static IPv4Address Parse(string ipString)
        {
            return new IPv4Address(IPAddress.Parse(ipString));
        }

        public static bool IsOnSubnet(IPv4Address networkAddress, IPv4Address address, IPv4Address subnetMask)
        {
            // bitwise AND each address with its corresponding subnet mask and then compare:
            return (networkAddress & subnetMask) == (address & subnetMask);
        }

        // bitwise AND
        public static IPv4Address operator &(IPv4Address rhs, IPv4Address lhs)
        {
            // ANDs the packed values and builds a new instance through the uint constructor,
            // leaving both operands unchanged.
            return new IPv4Address(rhs.IpAddressUnsignedInt & lhs.IpAddressUnsignedInt);
        }

        /// <summary>
        ///   Implement the operator == (overloaded operator)
        /// </summary>
        public static bool operator ==(IPv4Address rhs, IPv4Address lhs)
        {
            // The reference check first covers the same instance and two nulls.
            if (Object.ReferenceEquals(rhs, lhs))
            {
                // The objects are the same object, they are equal.
                return true;
            }

            // Casting to object keeps these null tests from calling this operator again and
            // recursing.
            if ((object)rhs == null || (object)lhs == null)
            {
                // One is null, but not both, return false.
                return false;
            }

            return (rhs.IpAddressUnsignedInt == lhs.IpAddressUnsignedInt);
        }

        /// <summary>
        ///   Implement the operator != (overloaded operator)
        /// </summary>
        public static bool operator !=(IPv4Address rhs, IPv4Address lhs)
        {
            return !(rhs == lhs);
        }

        private static uint IPv4AddressToUnsignedInt(IPAddress ipAddress)
        {
            uint ipUInt = 0;
            var bytes = ipAddress.GetAddressBytes();

            ipUInt |= bytes[3];
            ipUInt |= ((uint)bytes[2]) << 8;
            ipUInt |= ((uint)bytes[1]) << 16;
            ipUInt |= ((uint)bytes[0]) << 24;

            return ipUInt;
        }

        private static string UnsignedIntToIpString(uint ipAddressUnsignedInt)
        {
            return string.Format("{0}.{1}.{2}.{3}", (ipAddressUnsignedInt >> 24) & 0xFF, (ipAddressUnsignedInt >> 16) & 0xFF,
                                 (ipAddressUnsignedInt >> 8) & 0xFF, ipAddressUnsignedInt & 0xFF);
        }

        /// <summary>
        /// Override ToString().
        /// </summary>
        public override string ToString()
        {
            return _ipAddress.ToString();
        }

        #region IEquatable<IPv4Address>
        /// <summary>
        /// Determines whether the specified <see cref="WellaNor.Common.Network.IPv4Address"/> is equal to the current <see cref="System.Object"/>.
        /// </summary>
        public bool Equals(IPv4Address other)
        {
            // If parameter is null, return false.
            if ((object)other == null)
            {
                return false;
            }

            // Return true if the fields match:
            return IpAddressUnsignedInt == other.IpAddressUnsignedInt;
        }

        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="WellaNor.Common.Network.IPv4Address"/> is equal to the current <see cref="System.Object"/>.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // If parameter is null, return false.
            if (obj == null)
            {
                return false;
            }

            // If obj can't be cast to an IPv4Address then return false:
            var other = obj as IPv4Address;
            if ((object)other == null)
            {
                return false;
            }

            // Return true if the fields match:
            return IpAddressUnsignedInt == other.IpAddressUnsignedInt;
        }

        public override int GetHashCode()
        {
            // Hashes the packed value, so instances that are equal under Equals and == share a
            // hash code.
            return IpAddressUnsignedInt.GetHashCode();
        }

        public int CompareTo(IPv4Address other)
        {
            return this.IpAddressUnsignedInt.CompareTo(other.IpAddressUnsignedInt);
        }

        
    }
}
