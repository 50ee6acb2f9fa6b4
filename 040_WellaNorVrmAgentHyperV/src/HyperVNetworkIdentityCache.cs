/*
 * Indexes networks by name once, at construction, so each later lookup returns a network's
 * identity by name.
 */
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVNetworkIdentityCache
    {
        private readonly Dictionary<string, Network> _nameToNetworkMap = new Dictionary<string, Network>();

        public HyperVNetworkIdentityCache(ManagementObjectCollection<Network> networks)
        {
            foreach (Network network in networks)
            {
                // Assignment rather than Add, so a duplicate name keeps the last network
                // enumerated instead of throwing.
                _nameToNetworkMap[network.Name] = network;
            }
        }

        public string this[string name] => _nameToNetworkMap[name].Identity;
    }
}
