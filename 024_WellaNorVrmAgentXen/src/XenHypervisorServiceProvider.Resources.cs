namespace WellaNor.Vrm.Agent.Xen
{
    public partial class XenHypervisorServiceProvider
    {
        /// <summary>
        /// Gives each host (or pool) the identities of the storage pools and networks whose parent
        /// it is: local storage to its host, shared storage and pool networks to the pool.
        /// </summary>
        private void AppendResourceIdentitiesToManagementObjects<THost>(ManagementObjectCollection<THost> hosts,
                                                                        ManagementEndpoint managementEndpoint)
            where THost : Host
        {
            AppendResourceIdentityToManagementObjects(hosts, GetStoragePools(managementEndpoint),
                                                      (host, identity) => host.StoragePoolIdentities.Add(identity));
            AppendResourceIdentityToManagementObjects(hosts, GetNetworks(managementEndpoint),
                                                      (host, identity) => host.NetworkIdentities.Add(identity));
        }
    }
}
