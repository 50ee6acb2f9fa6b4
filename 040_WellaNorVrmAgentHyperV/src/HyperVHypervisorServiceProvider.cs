/*
 * Carries out the hypervisor operations for Hyper-V by pairing a request-data object with
 * connection data built from the configuration section given to the constructor. Most operations
 * create a request in a using block, call Execute, and read the result back from the request
 * before it is disposed. The section is the only state kept between calls. Create, Clone,
 * GetTemplates, GetMachines, GetStoragePoolIdentity and GetHosts first query networks and/or
 * storage pools from the same endpoint, so one call sends several queries to the host. Some
 * operations throw NotSupportedException or NotImplementedException, and resource pools and
 * clusters always come back as empty collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Vrm.Configuration;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVHypervisorServiceProvider : IHypervisor<HyperVVirtualMachine, HyperVDisk, HyperVNetworkInterfaceCard>
    {
        private readonly HyperVSection _hyperVSection;

        public HyperVSection HyperVSection
        {
            get { return _hyperVSection; }
        }

        /// <summary>
        /// Initializes a new instance of the HyperVHypervisorServiceProvider class
        /// </summary>
        /// <param name="config">config section</param>
        public HyperVHypervisorServiceProvider(HyperVSection config)
        {
            _hyperVSection = config;
        }

        /// <summary>
        /// A new connection object is built on every call from the section's Username and Password
        /// plus the virtualization WMI namespace. The constructor does not check the section, so it
        /// must be non-null before any operation runs.
        /// </summary>
        private HyperVHypervisorData GetHypervisorData()
        {
            return new HyperVHypervisorData(HyperVSection.Username, HyperVSection.Password, WmiNamespaces.Virtualization);
        }

        public string Create(HyperVVirtualMachine machine)
        {
            // Networks and storage pools are read live from the machine's ManagementEndpoint
            // before the request data is built, so each create costs two extra queries. Both
            // caches are handed to the request data.
            HyperVNetworkIdentityCache networkCache = new HyperVNetworkIdentityCache(GetNetworks(machine.ManagementEndpoint));
            HyperVStoragePoolIdentityCache storageCache = new HyperVStoragePoolIdentityCache(GetStoragePools(machine.ManagementEndpoint));

            var data = new HyperVCreateRequestData(machine, networkCache, storageCache);
            using (var request = new HyperVCreateRequest(data, GetHypervisorData()))
            {
                request.Execute();
                // The identity is read from the machine held by the request data, inside the using
                // block, before the request is disposed.
                return request.RequestData.Machine.Identity;
            }
        }

        /// <summary>
        /// OVF import and reconfiguration are not offered for Hyper-V and throw
        /// NotSupportedException.
        /// </summary>
        public string ImportOvf(HyperVVirtualMachine machine, OvfServerInfo serverInfo, Dictionary<string, string> properties)
        {
            throw new System.NotSupportedException();
        }

        public void ReconfigureVm(HyperVVirtualMachine machine)
        {
            throw new System.NotSupportedException();
        }

        public string Clone(HyperVVirtualMachine machine, HyperVVirtualMachine template)
        {
            // Same query order as Create: networks, then storage pools, both from the target
            // machine's endpoint, not the template's.
            HyperVNetworkIdentityCache networkCache = new HyperVNetworkIdentityCache(GetNetworks(machine.ManagementEndpoint));
            HyperVStoragePoolIdentityCache storageCache = new HyperVStoragePoolIdentityCache(GetStoragePools(machine.ManagementEndpoint));

            var data = new HyperVCloneRequestData(machine, template, networkCache, storageCache);
            using (var request = new HyperVCloneRequest(data, GetHypervisorData()))
            {
                request.Execute();
                return request.RequestData.Machine.Identity;
            }
        }

        public void Delete(HyperVVirtualMachine machine)
        {
            // The machine is powered off before deletion. PowerOff skips its own request when a
            // known identity no longer matches any VM, so deleting a machine that has already
            // vanished does not fail at this step.
            this.PowerOff(machine);

            var data = new HyperVDeleteRequestData(machine);
            using (var request = new HyperVDeleteRequest(data, GetHypervisorData()))
            {
                // Defaults to true, so a machine with an empty identity is still sent to Execute.
                // Only a non-empty identity whose query returns zero matches skips the delete. For
                // example, identity "abc" with a count of 0 gives false, and nothing is executed.
                bool isVmFound = true;

                if (!string.IsNullOrEmpty(machine.Identity))
                {
                    isVmFound = request.VirtualSystemService.QueryForVirtualMachineById(machine.Identity).Count > 0;
                }

                if (isVmFound)
                {
                    request.Execute();
                }
            }
        }

        public void Reboot(HyperVVirtualMachine machine)
        {
            // ShutdownTimeout is parsed on every call. The default "00:05:00" gives five minutes.
            // A value TimeSpan.Parse cannot read throws before any request is created. Shutdown
            // parses it the same way.
            var data = new HyperVRebootRequestData(machine, TimeSpan.Parse(_hyperVSection.ShutdownTimeout));
            using (var request = new HyperVRebootRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        public void Restart(HyperVVirtualMachine machine)
        {
            // Two separate requests: power off, then power on. Unlike Reboot, no shutdown timeout
            // is involved.
            this.PowerOff(machine);
            this.PowerOn(machine);
        }

        public void PowerOff(HyperVVirtualMachine machine)
        {
            var data = new HyperVPowerOffRequestData(machine);
            using (var request = new HyperVPowerOffRequest(data, GetHypervisorData()))
            {
                // Same existence check as Delete: an empty identity always executes, and a known
                // identity with no matching VM is silently skipped.
                bool isVmFound = true;

                if (!string.IsNullOrEmpty(machine.Identity))
                {
                    isVmFound = request.VirtualSystemService.QueryForVirtualMachineById(machine.Identity).Count > 0;
                }

                if (isVmFound)
                {
                    request.Execute();
                }
            }
        }

        public void PowerOn(HyperVVirtualMachine machine)
        {
            var data = new HyperVPowerOnRequestData(machine);
            using (var request = new HyperVPowerOnRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        public void Shutdown(HyperVVirtualMachine machine)
        {
            var data = new HyperVShutdownRequestData(machine, TimeSpan.Parse(_hyperVSection.ShutdownTimeout));
            using (var request = new HyperVShutdownRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        public void Suspend(HyperVVirtualMachine machine)
        {
            var data = new HyperVSuspendRequestData(machine);
            using (var request = new HyperVSuspendRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        /// <summary>
        /// Pause, Resume, Snapshot and Migrate throw NotImplementedException.
        /// </summary>
        public void Pause(HyperVVirtualMachine machine)
        {
            throw new NotImplementedException();
        }

        public void Resume(HyperVVirtualMachine machine)
        {
            throw new NotImplementedException();
        }

        public void Snapshot(HyperVVirtualMachine machine, SnapshotRequest snapshotRequest)
        {
            throw new NotImplementedException();
        }

        public void Migrate(HyperVVirtualMachine machine, MigrationRequest migrationRequest)
        {
            throw new NotImplementedException();
        }

        public void EjectCD(HyperVVirtualMachine machine)
        {
            var data = new HyperVEjectCDRequestData(machine);
            using (var request = new HyperVEjectCDRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        public void UpdateDescription(HyperVVirtualMachine machine)
        {
            var data = new HyperVUpdateDescriptionRequestData(machine);
            using (var request = new HyperVUpdateDescriptionRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        public void RegisterMachine(HyperVVirtualMachine machine)
        {
            var data = new HyperVRegisterMachineRequestData(machine);
            using (var request = new HyperVRegisterMachineRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        public void InstallTools(HyperVVirtualMachine machine)
        {
            // The CD is ejected first, in its own request, before the install request runs with
            // null as its second argument.
            this.EjectCD(machine);

            var data = new HyperVInstallToolsRequestData(machine, null);
            using (var request = new HyperVInstallToolsRequest(data, GetHypervisorData()))
            {
                request.Execute();
            }
        }

        public void Ping(ManagementEndpoint managementEndpoint)
        {
            // Reachability is tested by querying the endpoint's networks and discarding the
            // result. Any failure in that query surfaces to the caller as the ping failure.
            GetNetworks(managementEndpoint);
        }

        public ManagementObjectCollection<HyperVVirtualMachine> GetTemplates(ManagementEndpoint managementEndpoint)
        {
            // GetHosts queries storage pools again, so one template listing queries storage pools
            // twice, then networks once, then hosts, then templates.
            HyperVStoragePoolIdentityCache storageCache = new HyperVStoragePoolIdentityCache(GetStoragePools(managementEndpoint));

            var data = new HyperVGetTemplatesRequestData(managementEndpoint, storageCache, GetHosts(managementEndpoint));
            var request = new HyperVGetTemplatesRequest(data, GetHypervisorData());

            request.Execute();

            // required for computing the VmManagementEndpoint
            SetManagementEndpointOnMachine(managementEndpoint, request.Machines);

            return request.Templates;
        }

        public string GetIsoIdentity(ManagementEndpoint managementEndpoint, string isoStoragePoolName, string isoImageName)
        {
            var data = new HyperVGetIsoIdentityRequestData(managementEndpoint, isoStoragePoolName, isoImageName);
            using (var request = new HyperVGetIsoIdentityRequest(data, GetHypervisorData()))
            {
                request.Execute();
                return request.IsoImageIdentity;
            }
        }

        /// <summary>
        /// Overwrites the endpoint on every machine in the collection. An empty collection is left
        /// unchanged.
        /// </summary>
        private void SetManagementEndpointOnMachine(ManagementEndpoint managementEndpoint, ManagementObjectCollection<HyperVVirtualMachine> machines)
        {
            foreach (HyperVVirtualMachine machine in machines)
            {
                machine.ManagementEndpoint = managementEndpoint;
            }
        }

        public ManagementObjectCollection<HyperVVirtualMachine> GetMachines(ManagementEndpoint managementEndpoint)
        {
            // Same query cost as GetTemplates: storage pools here, and again inside GetHosts along
            // with networks.
            HyperVStoragePoolIdentityCache storageCache = new HyperVStoragePoolIdentityCache(GetStoragePools(managementEndpoint));

            var data = new HyperVGetMachinesRequestData(managementEndpoint, storageCache, GetHosts(managementEndpoint));
            using (var request = new HyperVGetMachinesRequest(data, GetHypervisorData()))
            {
                request.Execute();

                // required for computing the VmManagementEndpoint
                SetManagementEndpointOnMachine(managementEndpoint, request.Machines);

                return request.Machines;
            }
        }

        /// <summary>
        /// Returns a new empty collection rather than null, so callers can iterate without checks.
        /// GetClusters does the same.
        /// </summary>
        public ManagementObjectCollection<ResourcePool> GetResourcePools(ManagementEndpoint managementEndpoint)
        {
            // not supported by product
            return new ManagementObjectCollection<ResourcePool>();
        }

        public ManagementObjectCollection<Network> GetNetworks(ManagementEndpoint managementEndpoint)
        {
            var data = new HyperVGetNetworksRequestData(managementEndpoint);
            using (var request = new HyperVGetNetworksRequest(data, GetHypervisorData()))
            {
                request.Execute();
                return request.Networks;
            }
        }

        public ManagementObjectCollection<StoragePool> GetStoragePools(ManagementEndpoint managementEndpoint)
        {
            var data = new HyperVGetStoragePoolsRequestData(managementEndpoint);
            using (var request = new HyperVGetStoragePoolsRequest(data, GetHypervisorData()))
            {
                request.Execute();
                return request.StoragePools;
            }
        }

        public string GetStoragePoolIdentity(ManagementEndpoint managementEndpoint, string storagePoolName)
        {
            // The pools are fetched into a cache first, and the request then resolves the given
            // name against that cache.
            HyperVStoragePoolIdentityCache storageCache = new HyperVStoragePoolIdentityCache(GetStoragePools(managementEndpoint));

            var data = new HyperVGetStoragePoolIdentityRequestData(managementEndpoint, storagePoolName, storageCache);
            using (var request = new HyperVGetStoragePoolIdentityRequest(data, GetHypervisorData()))
            {
                request.Execute();
                return request.StoragePoolIdentity;
            }
        }

        public ManagementObjectCollection<Host> GetHosts(ManagementEndpoint managementEndpoint)
        {
            // Pools and networks are queried before the hosts so that their identities can be
            // attached to the result.
            var storagePools = GetStoragePools(managementEndpoint);
            var networks = GetNetworks(managementEndpoint);

            var data = new HyperVGetHostsRequestData(managementEndpoint);
            using (var request = new HyperVGetHostsRequest(data, GetHypervisorData()))
            {
                // Only the first host in the collection receives every storage pool and network
                // identity. Any further hosts are returned exactly as the request filled them.
                request.Execute();

                // for connectivity we assume HYPER-V has access to all storage pools and all networks that the management service sees.
                request.Hosts[0].StoragePoolIdentities.AddRange(storagePools.Select(x => x.Identity));
                request.Hosts[0].NetworkIdentities.AddRange(networks.Select(x => x.Identity));
                return request.Hosts;
            }
        }

        public ManagementObjectCollection<Cluster> GetClusters(ManagementEndpoint managementEndpoint)
        {
            // not supported by product
            return new ManagementObjectCollection<Cluster>();
        }

        /// <summary>
        /// Does nothing and contacts no host.
        /// </summary>
        public void UpdateOwner(HyperVVirtualMachine machine)
        {
            // no heartbeat for hyper-v
        }

        /// <summary>
        /// Performance metrics are not provided and throw NotImplementedException.
        /// </summary>
        public ManagementObjectCollection<BasicMachinePerfMetrics> GetBasicMachinePerfMetrics(ManagementEndpoint managementEndpoint)
        {
            throw new NotImplementedException();
        }
    }
}
