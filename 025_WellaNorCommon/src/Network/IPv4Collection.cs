/*
 * Holds a mutable list of IPv4Address values, built up one by one or filled at construction with
 * every address of an inclusive range, and passes all collection members straight through to that
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WellaNor.Common.Network
{
    public class IPv4Collection : ICollection<IPv4Address>
    {
        private List<IPv4Address> _ipv4AddressList = new List<IPv4Address>();

        public IPv4Collection()
            : base()
        { }

        public IPv4Collection(IPv4Address begin, IPv4Address end)
        {
            //first check if begin <= end
            if (begin.IpAddressUnsignedInt > end.IpAddressUnsignedInt) {
                throw new ArgumentException();
            }

            //populate the list with IPv4 addresses from begin to end
            uint numOfIpAddresses = end.IpAddressUnsignedInt - begin.IpAddressUnsignedInt;
            for (uint i = 0; i <= numOfIpAddresses; i++) {
                _ipv4AddressList.Add(new IPv4Address(begin.IpAddressUnsignedInt + i));
            }
        }

        #region ICollection<IPv4Address> Members

        /// <summary>
        /// No duplicate check is made, so the same address can appear twice and Remove then takes
        /// out only the first match.
        /// </summary>
        public void Add(IPv4Address item)
        {
            _ipv4AddressList.Add(item);
        }

        public void Clear()
        {
            _ipv4AddressList.Clear();
        }

        public bool Contains(IPv4Address item)
        {
            return _ipv4AddressList.Contains(item);
        }

        public void CopyTo(IPv4Address[] array, int arrayIndex)
        {
            _ipv4AddressList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _ipv4AddressList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IPv4Address item)
        {
            return _ipv4AddressList.Remove(item);
        }

        public IEnumerator<IPv4Address> GetEnumerator()
        {
            return _ipv4AddressList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _ipv4AddressList.GetEnumerator();
        }

        #endregion
    }
}
