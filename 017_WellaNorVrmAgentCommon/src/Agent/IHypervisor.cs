/*
 * Declares the contract a hypervisor provider fulfils for the agent, generic over the provider's
 * own machine, disk and network card types. Action methods take one machine, plus a request object
 * where the action needs more input, and act on it. Query methods take a management endpoint and
 * return a ManagementObjectCollection of what that endpoint holds. The collectors use only the
 * queries: inventory reads hosts, clusters, storage pools, networks, machines and templates, and
 * performance reads the basic metrics.
 */
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// What an agent asks of a hypervisor: machine actions and inventory queries.
    /// </summary>
    public interface IHypervisor<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        /// <summary>Creates the machine and returns its identity.</summary>
        string Create(TMachine machine);
        string ImportOvf(TMachine machine, OvfServerInfo serverInfo, Dictionary<string, string> properties);
        void ReconfigureVm(TMachine machine);
        /// <summary>Clones the template into the machine and returns its identity.</summary>
        string Clone(TMachine machine, TMachine template);
        void Delete(TMachine machine);
        void Reboot(TMachine machine);
        /// <summary>Hard reset.</summary>
        void Restart(TMachine machine);
        void PowerOff(TMachine machine);
        void PowerOn(TMachine machine);
        void Shutdown(TMachine machine);
        void Resume(TMachine machine);
        void Suspend(TMachine machine);
        void Pause(TMachine machine);
        void Snapshot(TMachine machine, SnapshotRequest snapshotRequest);
        void Migrate(TMachine machine, MigrationRequest migrationRequest);
        void EjectCD(TMachine machine);
        void UpdateDescription(TMachine machine);
        void UpdateOwner(TMachine machine);
        void RegisterMachine(TMachine machine);
        void InstallTools(TMachine machine);
        /// <summary>Throws when the endpoint cannot be reached.</summary>
        void Ping(ManagementEndpoint managementEndpoint);

        ManagementObjectCollection<TMachine> GetTemplates(ManagementEndpoint managementEndpoint);
        /// <summary>
        /// Templates come back as TMachine like ordinary machines, which lets the collectors
        /// translate both the same way.
        /// </summary>
        ManagementObjectCollection<TMachine> GetMachines(ManagementEndpoint managementEndpoint);
        ManagementObjectCollection<ResourcePool> GetResourcePools(ManagementEndpoint managementEndpoint);
        ManagementObjectCollection<Network> GetNetworks(ManagementEndpoint managementEndpoint);
        ManagementObjectCollection<StoragePool> GetStoragePools(ManagementEndpoint managementEndpoint);
        ManagementObjectCollection<Host> GetHosts(ManagementEndpoint managementEndpoint);
        ManagementObjectCollection<Cluster> GetClusters(ManagementEndpoint managementEndpoint);
        /// <summary>
        /// Both lookups take names and return the provider's identity for the named object.
        /// </summary>
        string GetIsoIdentity(ManagementEndpoint managementEndpoint, string isoStoragePoolName, string isoImageName);
        string GetStoragePoolIdentity(ManagementEndpoint managementEndpoint, string storagePoolName);
        /// <summary>
        /// CollectPerformance reads Identity, Name and PerfMetrics from each item returned here.
        /// </summary>
        ManagementObjectCollection<BasicMachinePerfMetrics> GetBasicMachinePerfMetrics(ManagementEndpoint managementEndpoint);
    }
}
