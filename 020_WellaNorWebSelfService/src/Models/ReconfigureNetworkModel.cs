/*
 * Maps one network adapter to and from an editable row with an id, position, network name and MAC
 * address. ToNetworkAdapter carries back only the name and address.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using WellaNor.EvteToModel.Common;

namespace WellaNor.Web.SelfService.Models
{
    public class ReconfigureNetworkModel
    {
        public ReconfigureNetworkModel() { }

        public ReconfigureNetworkModel(NetworkAdapter networkAdapter, int index)
        {
            // The id comes from the adapter's hash code.
            Id = networkAdapter.GetHashCode();
            Name = networkAdapter.NetworkName;
            // A missing MAC address becomes an empty string.
            Address = networkAdapter.MacAddress ?? string.Empty;
            Index = index;
        }

        public int Id { get; set; }
        public int Index { get; set; }
        
        public string Name { get; set; }

        public string Address { get; set; }

        public NetworkAdapter ToNetworkAdapter()
        {
            return new NetworkAdapter
               {
                   NetworkName = Name,
                   MacAddress = Address
               };
        }
    }
}
