using System.Collections.Generic;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// The hypervisor management server a request goes to: its name, its identity in the
    /// repository and the addresses it answers on, tried in order.
    /// </summary>
    public class ManagementEndpoint
    {
        public ManagementEndpoint(string name, string identity, List<string> endpoints)
        {
            Name = name;
            Identity = identity;
            Endpoints = endpoints ?? new List<string>();
        }

        public string Name { get; private set; }

        public string Identity { get; private set; }

        public List<string> Endpoints { get; private set; }
    }
}
