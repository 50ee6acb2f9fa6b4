namespace WellaNor.Common.Utils
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// This class represents Internet Version 4 style address information.
    /// </summary>
    [CLSCompliant(false)]
    public class Ipv4Address : IComparable<Ipv4Address>
    {
        /// <summary>
        /// The IPAddress and the IPAddressValue integer describe the same address. Every
        /// constructor sets both.
        /// </summary>
        private readonly IPAddress ipAddress;

        /// <summary>
        /// Initializes a new instance of the Ipv4Address class.
        /// </summary>
        /// <param name="addressValue">The address to create.</param>
        public Ipv4Address(uint addressValue)
        {
            // create an endian swapped uint
            long addrValPrime = ((255 & addressValue) << 24) | ((65280 & addressValue) << 8) | ((16711680 & addressValue) >> 8) | ((4278190080 & addressValue) >> 24);

            this.ipAddress = new IPAddress(addrValPrime);
            // The unswapped value is kept, so all arithmetic and comparisons work in host order,
            // with the first octet as the most significant byte.
            this.IPAddressValue = addressValue;
        }

        /// <summary>
        /// Initializes a new instance of the Ipv4Address class.
        /// </summary>
        /// <param name="address">The address to create.</param>
        public Ipv4Address(string address)
        {
            this.ipAddress = IPAddress.Parse(address);
            // Throws on text that is not an IPv4 address. IPv6 text parses but is rejected by
            // Initialize.
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Ipv4Address class.
        /// </summary>
        /// <param name="address">The address to create.</param>
        public Ipv4Address(IPAddress address)
        {
            this.ipAddress = address;
            this.Initialize();
        }

        /// <summary>
        /// Gets the Integer representation of an IP address.
        /// </summary>
        public uint IPAddressValue { get; private set; }

        /// <summary>
        /// Gets the IP address.
        /// </summary>
        public IPAddress IPAddress
        {
            get
            {
                return this.ipAddress;
            }
        }

        /// <summary>
        /// Gets the mask bit of IP address
        /// </summary>
        public int MaskBit
        {
            get
            {
                int mask = 0;

                // Convert the mask object to an array
                byte[] maskBytes = this.IPAddress.GetAddressBytes();

                // Start at the beginning of the array
                // Traverse until the end of the array
                for (int i = 0; i < maskBytes.Length; ++i)
                {
                    // Start at the LSB, traverse until it is zero
                    // Shift to the right for each subsequent LSB
                    for (byte lsb = maskBytes[i]; lsb != 0; lsb >>= 1)
                    {
                        // Add the LSB to the mask
                        mask += (lsb & 1);
                    }
                }

                return mask;
            }
        }

        /// <summary>
        /// Converts an IPv4 address string to an Ipv4Address object.
        /// </summary>
        /// <param name="address">The IPv4 address string.</param>
        /// <returns>An Ipv4Address object.</returns>
        public static Ipv4Address Parse(string address)
        {
            // Behaves like the string constructor, and throws for malformed or non-IPv4 text.
            return new Ipv4Address(IPAddress.Parse(address));
        }

        /// <summary>
        /// Try to convert an IPv4 address string to an Ipv4Address object.
        /// </summary>
        /// <param name="address">The IPv4 address string.</param>
        /// <param name="outputAddress">Output IPv4 address object.</param>
        /// <returns>True if the passed string parsed successfully.</returns>
        public static bool TryParse(string address, out Ipv4Address outputAddress)
        {
            IPAddress incomingIpAddress = null;
            outputAddress = null;
            bool parsedAddress = IPAddress.TryParse(address, out incomingIpAddress)
                && incomingIpAddress.AddressFamily == AddressFamily.InterNetwork;
            if (parsedAddress == true)
            {
                // Only IPv4 text reaches this constructor, so it does not throw here.
                outputAddress = new Ipv4Address(incomingIpAddress);
            }

            return parsedAddress;
        }

        /// <summary>
        /// AND-compare two IP given subnet mask.
        /// </summary>
        /// <param name="networkAddress">network address</param>
        /// <param name="address">the address to compare</param>
        /// <param name="subnetMask">subnet mask</param>
        /// <returns>true/false</returns>
        public static bool IsOnSubnet(Ipv4Address networkAddress, Ipv4Address address, Ipv4Address subnetMask)
        {
            return (networkAddress & subnetMask) == (address & subnetMask);
        }

        /// <summary>
        /// Performs a bitwise AND operation.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address operator &(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            return new Ipv4Address(rightAddress.IPAddressValue & leftAddress.IPAddressValue);
        }

        /// <summary>
        /// Performs a bitwise AND operation.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address BitwiseAnd(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            return rightAddress & leftAddress;
        }

        /// <summary>
        /// Performs a ones complement operation.
        /// </summary>
        /// <param name="address">The subnet address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address operator ~(Ipv4Address address)
        {
            return new Ipv4Address(~address.IPAddressValue);
        }

        /// <summary>
        /// Performs a ones complement operation.
        /// </summary>
        /// <param name="address">An IPv4 address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address OnesComplement(Ipv4Address address)
        {
            return ~address;
        }

        /// <summary>
        /// Performs a bitwise OR operation.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address operator |(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            return new Ipv4Address(rightAddress.IPAddressValue | leftAddress.IPAddressValue);
        }

        /// <summary>
        /// Performs a bitwise OR operation.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address BitwiseOr(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            return rightAddress | leftAddress;
        }

        /// <summary>
        /// Performs a bitwise XOR operation.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address operator ^(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            return new Ipv4Address(rightAddress.IPAddressValue ^ leftAddress.IPAddressValue);
        }

        /// <summary>
        /// Performs a bitwise XOR operation.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>An Ipv4Address.</returns>
        public static Ipv4Address Xor(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            return rightAddress ^ leftAddress;
        }

        /// <summary>
        /// Performs a greater than comparison.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>A Boolean.</returns>
        public static bool operator >(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            // Returning false on the same reference avoids the value comparison. Different null
            // operands dereference null here.
            if (Object.ReferenceEquals(rightAddress, leftAddress))
            {
                return false;
            }

            return rightAddress.IPAddressValue > leftAddress.IPAddressValue;
        }

        /// <summary>
        /// Performs a less than comparison.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>A Boolean.</returns>
        public static bool operator <(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            if (Object.ReferenceEquals(rightAddress, leftAddress))
            {
                return false;
            }

            return rightAddress.IPAddressValue < leftAddress.IPAddressValue;
        }

        /// <summary>
        /// Performs a greater than or equal to comparison.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>A Boolean.</returns>
        public static bool operator >=(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            if (Object.ReferenceEquals(rightAddress, leftAddress))
            {
                return true;
            }

            return rightAddress.IPAddressValue >= leftAddress.IPAddressValue;
        }

        /// <summary>
        /// Performs a less than or equal to comparison.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>A Boolean.</returns>
        public static bool operator <=(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            if (Object.ReferenceEquals(rightAddress, leftAddress))
            {
                return true;
            }

            return rightAddress.IPAddressValue <= leftAddress.IPAddressValue;
        }

        /// <summary>
        /// Performs an equality comparison.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>A Boolean.</returns>
        public static bool operator ==(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            // The same reference, including both null, counts as equal. Only one side being null
            // counts as unequal.
            if (Object.ReferenceEquals(rightAddress, leftAddress))
            {
                return true;
            }

            if (Object.ReferenceEquals(rightAddress, null) || Object.ReferenceEquals(leftAddress, null))
            {
                return false;
            }

            // Equality is by numeric value, matching Equals and GetHashCode.
            return rightAddress.IPAddressValue == leftAddress.IPAddressValue;
        }

        /// <summary>
        /// Performs an inequality comparison.
        /// </summary>
        /// <param name="rightAddress">First address.</param>
        /// <param name="leftAddress">Second address.</param>
        /// <returns>A Boolean.</returns>
        public static bool operator !=(Ipv4Address rightAddress, Ipv4Address leftAddress)
        {
            return !(rightAddress == leftAddress);
        }

        /// <summary>
        /// Returns a list of IP addresses between the passed begin and end address.
        /// </summary>
        /// <param name="beginAddress">The list's beginning IPv4 address.</param>
        /// <param name="endAddress">The list's ending IPv4 address.</param>
        /// <returns>An Ipv4Address collection.</returns>
        public static Collection<Ipv4Address> GetIPAddresses(string beginAddress, string endAddress)
        {
            Collection<Ipv4Address> addresses = new Collection<Ipv4Address>();

            Ipv4Address current = new Ipv4Address(beginAddress);        
            Ipv4Address end = new Ipv4Address(endAddress);
            // The loop stops on reaching the end address. The end address is added after the loop,
            // so the list includes both ends and has one item when they are equal; a begin address
            // above the end gives an empty list.
            while(current < end)
            {
                addresses.Add(current);
                // Each step creates a new instance, so every item in the list is a separate
                // object.
                current = current.AddOne();
            }

            if (current.Equals(end))
                addresses.Add(current);
            
            return addresses;
        }

        /// <summary>
        /// Determines the network address that this address is a part of.
        /// </summary>
        /// <param name="subnet">The connection's subnet.</param>
        /// <returns>The network or subnet mask to include this address.</returns>
        public Ipv4Address GetNetworkAddress(Ipv4Address subnet)
        {
            return this & subnet;
        }

        /// <summary>
        /// Determines the broadcast address of the the subnet.
        /// < remarks>This is just an ease of use function. Looking for the broadcast address means it is already
        /// assumed that this address is a subnet which contains a set of hosts.</remarks>
        /// </summary>
        /// <param name="subnet">The subnet.</param>
        /// <returns>The broadcast address of this subnet.</returns>
        public Ipv4Address GetBroadcastAddress(Ipv4Address subnet)
        {
            return this | ~subnet;
        }

        /// <summary>
        /// Determines the starting address range of the network address. This does not include the static in the result.
        /// </summary>
        /// <param name="subnet">The client's subnet.</param>
        /// <returns>The address range for the network address that this instance belongs to.</returns>
        public string GetHostAddressRange(Ipv4Address subnet)
        {
            Ipv4Address subnetStartAddress = this.GetSubnetStartAddress(subnet);
            Ipv4Address subnetEndAddress = this.GetSubnetEndAddress(subnet);

            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", subnetStartAddress, subnetEndAddress);
        }

        /// <summary>
        /// Returns the network address following the current network address.
        /// </summary>
        /// <param name="rangeSubnet">Used to calculate the current subnet's broadcast address.</param>
        /// <param name="baseAddress">The connection runtime address.</param>
        /// <param name="subnet">The connection subnet.</param>
        /// <returns>The network address of the next network.</returns>
        public Ipv4Address GetNextNetworkAddress(Ipv4Address rangeSubnet, Ipv4Address baseAddress, Ipv4Address subnet)
        {
            Ipv4Address nextNetworkAddress = this.GetBroadcastAddress(rangeSubnet).AddOne();
            Ipv4Address nextSubnetwork = baseAddress.GetNetworkAddress(subnet); 
            // The candidate is kept only if it is still inside the network that baseAddress and
            // subnet define. Callers must handle a null result.
            if (Ipv4Address.IsOnSubnet(nextSubnetwork, nextNetworkAddress, subnet) == true)
            {
                return nextNetworkAddress;
            }

            // Return a null address if the next subnetwork is outside of the supplied subnet.
            return null;
        }

        /// <summary>
        /// Returns the first starting address in this address's subnetwork range. This does not include the static in the results.
        /// </summary>
        /// <param name="subnet">The subnet to determine the starting address.</param>
        /// <returns>An Ipv4Address.</returns>
        public Ipv4Address GetSubnetStartAddress(Ipv4Address subnet)
        {
            Ipv4Address networkAddress = this.GetNetworkAddress(subnet);

            // Skips the network address itself. For a /32 mask this returns the address after this
            // one.
            return networkAddress.AddOne();
        }

        /// <summary>
        /// Determines the subnetwork's possible ending address.
        /// </summary>
        /// <param name="subnet">The subnetwork where this address belongs.</param>
        /// <returns>An Ipv4Address.</returns>
        public Ipv4Address GetSubnetEndAddress(Ipv4Address subnet)
        {
            // Skips the broadcast address. For a /32 mask this returns the address before this
            // one.
            return this.GetBroadcastAddress(subnet).RemoveOne();
        }

        /// <summary>
        /// Increments the current subnet address by one and returns the results.
        /// </summary>
        /// <returns>A new subnet +1.</returns>
        public Ipv4Address AddOne()
        {
            return new Ipv4Address(this.IPAddressValue + 1);
        }

        /// <summary>
        /// Decrements the subnet by one and returns the results.
        /// </summary>
        /// <returns>An Ipv4Address.</returns>
        public Ipv4Address RemoveOne()
        {
            return new Ipv4Address(this.IPAddressValue - 1);
        }

        /// <summary>
        /// Returns the string representation of the IpAddress.
        /// </summary>
        /// <returns>An address string.</returns>
        public override string ToString()
        {
            // The text form comes from the stored IPAddress, so it follows System.Net formatting
            // in dotted-decimal form.
            return this.ipAddress.ToString();
        }

        /// <summary>
        /// Determines if the object is equal to this instance.
        /// </summary>
        /// <param name="other">The IPAddress to compare with.</param>
        /// <returns>A Boolean if the two values are equal.</returns>
        public bool Equals(Ipv4Address other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            return this.IPAddressValue == other.IPAddressValue;
        }

        /// <summary>
        /// Determines if the object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to perform the comparison.</param>
        /// <returns>A Boolean if the two values are equal.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Ipv4Address address = obj as Ipv4Address;
            if (Object.ReferenceEquals(address, null))
            {
                return false;
            }

            return this.IPAddressValue == address.IPAddressValue;
        }

        /// <summary>
        /// Returns the Object's hash code.
        /// </summary>
        /// <returns>The current instance's HashCode as an Int32.</returns>
        public override int GetHashCode()
        {
            // Hashes by value, so equal addresses hash alike regardless of which constructor built
            // them.
            return this.IPAddressValue.GetHashCode();
        }

        /// <summary>
        /// Compare the current IpAddress to another.
        /// </summary>
        /// <param name="other">The IpAddress to compare against.</param>
        /// <returns>0 When equal, 1 when the current instance is greater than the supplied address, -1 is currents is less.</returns>
        public int CompareTo(Ipv4Address other)
        {
            return this.IPAddressValue.CompareTo(other.IPAddressValue);
        }

        /// <summary>
        /// Converts an IPv4 address to an unsigned integer.
        /// </summary>
        /// <param name="address">The IPv4 address to convert.</param>
        /// <returns>An integer value of an IP address.</returns>
        private static uint IPv4AddressToUnsignedInt(IPAddress address)
        {
            uint integerAddress = 0;

            byte[] addressBytes = address.GetAddressBytes();
            integerAddress |= addressBytes[3];
            integerAddress |= ((uint)addressBytes[2]) << 8;
            integerAddress |= ((uint)addressBytes[1]) << 16;
            integerAddress |= ((uint)addressBytes[0]) << 24;

            return integerAddress;
        }

        /// <summary>
        /// Init an Ipv4Address.
        /// </summary>
        private void Initialize()
        {
            // Only InterNetwork addresses are accepted. The byte indexing below assumes exactly
            // four bytes, so this check must come first.
            if (this.ipAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException(CommonStrings.InvalidAddressFamily);
            }

            // Init the integer representation of the address.
            this.IPAddressValue = Ipv4Address.IPv4AddressToUnsignedInt(this.ipAddress);
        }
    }
}
