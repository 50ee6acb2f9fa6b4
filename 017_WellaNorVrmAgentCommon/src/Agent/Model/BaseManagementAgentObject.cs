namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Base of every object an agent reads from or writes to a hypervisor: machines, disks, network
    /// cards, hosts, storage pools and networks.
    /// </summary>
    public abstract class BaseManagementAgentObject
    {
        protected BaseManagementAgentObject()
        {
        }

        protected BaseManagementAgentObject(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The hypervisor's own identifier of the object (uuid, WMI name...).
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Identity of the object that holds this one (host or pool of a machine, storage pool of a disk...).
        /// </summary>
        public string ParentIdentity { get; set; }

        public string ExternalReferenceId { get; set; }
    }
}
