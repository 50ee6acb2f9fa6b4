/*
 * Lists Xen networks, skipping any flagged as guest installer networks, and builds a Network for
 * each with its virtual and physical interface cards. Every network takes the request's parent
 * identity, and each VIF or PIF costs one record fetch. The two interface lists are loaded by
 * separate CallActionAndIgnoreHandleInvalid calls.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    using System;
    using _VRM = XenAPI;

    public class XenGetNetworksRequest : XenQueryRequest<XenGetNetworksRequestData>
    {
        /// <summary>
        /// The other_config key that marks a guest installer network; ExecuteImpl compares its
        /// value to "true" without regard to case.
        /// </summary>
        private const string IS_GUEST_INSTALLER_NETWORK = "is_guest_installer_network";

        #region Accessors

        public ManagementObjectCollection<Network> Networks
        {
            get
            {
                return _networks;
            }
        }
        private readonly ManagementObjectCollection<Network> _networks = new ManagementObjectCollection<Network>();

        #endregion

        #region Constructors

        public XenGetNetworksRequest(XenGetNetworksRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData) { }

        #endregion

        #region Overrides

        private void AddVirtualInterfacesToNetwork(Network network, _VRM.Network xenNetwork)
        {
            foreach (var vifRef in xenNetwork.VIFs)
            {
                var vif = _VRM.VIF.get_record(Session, vifRef.ServerOpaqueRef);

                // Virtual cards carry the network label as NetworkName, with MTU narrowed from the
                // record's value to int.
                var nic = new NetworkInterfaceCard(vif.device, xenNetwork.name_description, NetworkInterfaceCardType.Virtual, new MacAddress(vif.MAC))
                {
                    ParentIdentity = xenNetwork.uuid, 
                    Identity = vif.uuid, 
                    MTU = (int)vif.MTU,
                    NetworkName = xenNetwork.name_label
                };

                network.VirtualInterfaces.Add(nic);
            }
        }

        private void AddPhysicalInterfacesToNetwork(Network network, _VRM.Network xenNetwork)
        {
            foreach (var pifRef in xenNetwork.PIFs)
            {
                var pif = _VRM.PIF.get_record(Session, pifRef.ServerOpaqueRef);

                // Physical cards are built like virtual ones, except that NetworkName is not set.
                var nic = new NetworkInterfaceCard(pif.device, xenNetwork.name_description, NetworkInterfaceCardType.Physical, new MacAddress(pif.MAC))
                {
                    ParentIdentity = xenNetwork.uuid, 
                    Identity = pif.uuid, 
                    MTU = (int)pif.MTU
                };

                network.PhysicalInterfaces.Add(nic);
            }
        }

        private void CreateNetworkFromXenNetwork(_VRM.Network xenNetwork)
        {
            Network network = new Network(xenNetwork.name_label, xenNetwork.name_description)
            {
                Identity = xenNetwork.uuid, 
                ParentIdentity = RequestData.ParentIdentity
            };

            CallActionAndIgnoreHandleInvalid(() => AddVirtualInterfacesToNetwork(network, xenNetwork));

            CallActionAndIgnoreHandleInvalid(() => AddPhysicalInterfacesToNetwork(network, xenNetwork));

            // Added after both interface lists have been attempted; a network with no VIFs or PIFs
            // is still listed.
            Networks.Add(network);
        }

        protected override void ExecuteImpl()
        {
            foreach (var record in _VRM.Network.get_all_records(Session))
            {
                // Have to pull out guest installer networks
                if (record.Value.other_config.ContainsKey(IS_GUEST_INSTALLER_NETWORK)
                   && (record.Value.other_config[IS_GUEST_INSTALLER_NETWORK].ToLower() == "true")) continue;
                
                // Reached for every network whose flag is missing or holds anything other than
                // "true" in any case, e.g. "True" is skipped but "1" is kept.
                CreateNetworkFromXenNetwork(record.Value);
            }
        }

        #endregion
    }
}
