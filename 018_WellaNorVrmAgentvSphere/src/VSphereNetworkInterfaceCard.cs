using System;
using System.Collections.Generic;
using WellaNor.Vrm.Agent.Common.Model;


namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Virtual Machine networking device
    /// </summary>
    public class VSphereNetworkInterfaceCard : NetworkInterfaceCard
    {
        /// <summary>
        /// Make EvteToNetworkAdapterType only visible to the VSphere Machine
        /// </summary>
        internal EvteToNetworkAdapterType EvteToNetworkAdapterType { get { return _evtetoNetworkAdapterType; } set { _evtetoNetworkAdapterType = value; } }

        /// <summary>
        /// Vlance is the adapter type until something sets another one.
        /// </summary>
        private EvteToNetworkAdapterType _evtetoNetworkAdapterType = EvteToNetworkAdapterType.Vlance;

        public List<string> PortgroupIDs { get; set; }

        /// <summary>
        /// Constructs a network interface card for a EvteTo Virtual Machine
        /// </summary>
        public VSphereNetworkInterfaceCard() { }

        /// <summary>
        /// Constructs a network interface card for a EvteTo Virtual Machine
        /// </summary>
        /// <param name="name">Network card name</param>
        /// <param name="description">Network card description</param>
        /// <param name="networkInterfaceCardType">Type of EvteTo network interface card</param>
        public VSphereNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType networkInterfaceCardType)
            : base(name, description, networkInterfaceCardType)
        {
        }

        /// <summary>
        /// Constructs a network interface card for a EvteTo Virtual Machine
        /// </summary>
        /// <param name="name">Network card name</param>
        /// <param name="description">Network card description</param>
        /// <param name="networkInterfaceCardType">Type of EvteTo network interface card</param>
        /// <param name="macAddress">Network interface card MAC address</param>
        public VSphereNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType networkInterfaceCardType, MacAddress macAddress)
            : base(name, description, networkInterfaceCardType, macAddress)
        {
        }

        /// <summary>
        /// Constructs a network interface card for a EvteTo Virtual Machine
        /// </summary>
        /// <param name="name">Network card name</param>
        /// <param name="description">Network card description</param>
        /// <param name="networkInterfaceCardType">Type of EvteTo network interface card</param>
        /// <param name="macAddress">Network interface card MAC address</param>
        /// <param name="portKey">For distributed virtual port</param>
        public VSphereNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType networkInterfaceCardType, MacAddress macAddress, string portKey)
            : base(name, description, networkInterfaceCardType, macAddress, portKey)
        {
        }

        /// <summary>
        /// Constructs a network interface card for a EvteTo Virtual Machine
        /// </summary>
        /// <param name="name">Network card name</param>
        /// <param name="description">Network card description</param>
        /// <param name="networkInterfaceCardType">Type of EvteTo network interface card</param>
        /// <param name="macAddress">Network interface card MAC address</param>
        /// <param name="portKey">For distributed virtual port</param>
        /// <param name="portgroupIds">For port group</param>
        public VSphereNetworkInterfaceCard(string name, string description, NetworkInterfaceCardType networkInterfaceCardType, MacAddress macAddress, string portKey, List<string> portgroupIds)
            : base(name, description, networkInterfaceCardType, macAddress, portKey)
        {
            // The list is stored as given, and a null argument leaves the property null.
            PortgroupIDs = portgroupIds;
        }
    }
}
