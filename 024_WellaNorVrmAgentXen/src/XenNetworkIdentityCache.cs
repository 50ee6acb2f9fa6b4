/*
 * Maps network names to network identities, built from a network collection given at construction.
 * The indexer first tries an exact network name. If none matches, it turns "Network " into "eth"
 * and searches every network's physical interface cards for that name. When both lookups fail, it
 * throws ArgumentException.
 */
using System.Collections.Generic;
using WellaNor.Common;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenNetworkIdentityCache
    {
        private readonly Dictionary<string, Network> _nameNetworkMap = new Dictionary<string, Network>();

        public string this[string networkName]
        {
            get { return GetNetworkIdentityByName(networkName); }
        }

        public XenNetworkIdentityCache(ManagementObjectCollection<Network> networks)
        {
            foreach (Network network in networks)
            {
                // Networks that share a name overwrite each other, so the last one in the
                // collection wins.
                _nameNetworkMap[network.Name] = network;
            }
        }

        private string GetNetworkIdentityByName(string name)
        {
            var nameToLook = name;
            if (_nameNetworkMap.ContainsKey(nameToLook))
            {
                return _nameNetworkMap[nameToLook].Identity;
            }

            // For example, "Network 1" becomes "eth1". That name is compared with card names, not
            // network names.
            nameToLook = name.Replace("Network ", "eth");

            foreach (var keyValuePair in _nameNetworkMap)
            {
                foreach (NetworkInterfaceCard card in keyValuePair.Value.PhysicalInterfaces)
                {
                    if (card.Name == nameToLook)
                    {
                        return keyValuePair.Value.Identity;
                    }
                }
            }

            var message = string.Format(Resource.NetworkNameDoesNotExist, name);
            throw new System.ArgumentException(message);
        }
    }
}
