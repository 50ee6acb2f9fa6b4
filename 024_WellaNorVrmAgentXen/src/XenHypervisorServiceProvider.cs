/*
 * Implements the Xen side of the hypervisor interface: most operations build a request-data
 * object, wrap it in a matching request with fresh credentials from GetHypervisorData, call
 * Execute, and read results back from the request or its data. Queries chain through the pool: the
 * pool identity scopes host and storage queries, networks fall back to the first host when there
 * is no pool, and the host list feeds the template and machine queries. Create loads storage pools
 * and networks into name-to-identity caches before it runs. Delete and PowerOff return quietly
 * when Xen reports UUID_INVALID, so both can be repeated on a machine that is gone.
 */
using System;
using System.Collections.Generic;
using WellaNor.Vrm.Configuration;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public partial class XenHypervisorServiceProvider : IHypervisor<XenVirtualMachine, XenDisk, XenNetworkInterfaceCard>
    {
        /// <summary>
        /// Storage pool whose name InstallTools looks up to find the tools ISO; the next constant
        /// names the disk inside it.
        /// </summary>
        public const string XenToolsStorageRepositoryName = "XenServer Tools";
        public const string XenToolsIsoImageName = "xs-tools.iso";

        /// <summary>
        /// Credentials copied into every XenHypervisorData that GetHypervisorData builds.
        /// </summary>
        private string username;
        private string password;
        /// <summary>
        /// Bounds how long Shutdown polls for the machine to reach Halted.
        /// </summary>
        private TimeSpan shutdownTimeout;

        public XenHypervisorServiceProvider(XenSection section)
        {
            username = section.Username;
            password = section.Password;
            // TimeSpan.Parse takes text such as "00:05:00"; a malformed or null value throws here,
            // when the provider is built.
            shutdownTimeout = TimeSpan.Parse(section.ShutdownTimeout);
        }

        public XenHypervisorServiceProvider(string username, string password)
        {
            this.username = username;
            this.password = password;
            // Without a config section the wait is five minutes, so Shutdown polls at most about
            // 20 times at its 15-second interval.
            shutdownTimeout = TimeSpan.FromMinutes(5);
        }

        private XenHypervisorData GetHypervisorData()
        {
            // Built anew for every request, carrying only the stored username and password.
            return new XenHypervisorData(username, password);
        }

        #region Action Request Implementation

        public string Create(XenVirtualMachine machine)
        {
            var requestData = new XenCreateRequestData(machine);

            // Both lookups run before the create request so it can turn storage pool and network
            // names into Xen identities; each lookup makes its own round trips to
            // machine.ManagementEndpoint.
            var storagePoolNameToIdentityMap = new XenStoragePoolIdentityCache(
                                                   GetStoragePools(machine.ManagementEndpoint));
            var networkNameToIdentityMap = new XenNetworkIdentityCache(GetNetworks(machine.ManagementEndpoint));

            var createRequest = new XenCreateRequest(requestData, GetHypervisorData(), storagePoolNameToIdentityMap,
                                                     networkNameToIdentityMap);
            createRequest.Execute();

            // The new identity is read from the machine inside requestData after Execute rather
            // than from a return value.
            return requestData.Machine.Identity;
        }

        public string ImportOvf(XenVirtualMachine machine, OvfServerInfo serverInfo,
                                Dictionary<string, string> properties)
        {
            throw new NotSupportedException();
        }

        public void ReconfigureVm(XenVirtualMachine machine)
        {
            throw new NotSupportedException();
        }

        public string Clone(XenVirtualMachine machine, XenVirtualMachine template)
        {
            var requestData = new XenCloneRequestData(machine, template);
            var request = new XenCloneRequest(requestData, GetHypervisorData());
            request.Execute();

            // As with Create, the identity comes back through the machine in the request data.
            return requestData.Machine.Identity;
        }

        public void Delete(XenVirtualMachine machine)
        {
            // Powering off first hard-stops a running machine before deletion; because PowerOff
            // swallows UUID_INVALID, a machine that no longer exists still reaches the delete
            // request.
            PowerOff(machine);

            var requestData = new XenDeleteRequestData(machine);
            var request = new XenDeleteRequest(requestData, GetHypervisorData());
            try
            {
                request.Execute();
            }
            catch (Failure ex)
            {
                // UUID_INVALID as the first error-description entry means Xen knows no machine
                // with that identity, so the delete is treated as done; any other failure is
                // rethrown with its original stack.
                if (ex.ErrorDescription != null && ex.ErrorDescription.Count > 0 &&
                    ex.ErrorDescription[0] == "UUID_INVALID")
                    return;
                throw;
            }
        }

        public void Reboot(XenVirtualMachine machine)
        {
            var requestData = new XenRebootRequestData(machine);
            var request = new XenRebootRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void Restart(XenVirtualMachine machine)
        {
            // Restart maps to the reset request, which hard-reboots a Running machine, while
            // Reboot asks for a clean reboot.
            var requestData = new XenResetRequestData(machine);
            var request = new XenResetRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void PowerOff(XenVirtualMachine machine)
        {
            var requestData = new XenPowerOffRequestData(machine);
            var request = new XenPowerOffRequest(requestData, GetHypervisorData());
            try
            {
                request.Execute();
            }
            catch (Failure ex)
            {
                // Same rule as Delete: an unknown machine is treated as already off.
                if (ex.ErrorDescription != null && ex.ErrorDescription.Count > 0 &&
                    ex.ErrorDescription[0] == "UUID_INVALID")
                    return;
                throw;
            }
        }

        public void PowerOn(XenVirtualMachine machine)
        {
            var requestData = new XenPowerOnRequestData(machine);
            var request = new XenPowerOnRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void Shutdown(XenVirtualMachine machine)
        {
            // The configured timeout travels with the request data and caps the wait for Halted.
            var requestData = new XenShutdownRequestData(machine, shutdownTimeout);
            var request = new XenShutdownRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void Resume(XenVirtualMachine machine)
        {
            throw new NotImplementedException();
        }

        public void Suspend(XenVirtualMachine machine)
        {
            var requestData = new XenSuspendRequestData(machine);
            var request = new XenSuspendRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void Pause(XenVirtualMachine machine)
        {
            throw new NotImplementedException();
        }

        public void Snapshot(XenVirtualMachine machine, SnapshotRequest snapshotRequest)
        {
            throw new NotImplementedException();
        }

        public void Migrate(XenVirtualMachine machine, MigrationRequest migrationRequest)
        {
            throw new NotImplementedException();
        }

        public void EjectCD(XenVirtualMachine machine)
        {
            var requestData = new XenEjectCDRequestData(machine);
            var request = new XenEjectCDRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void UpdateDescription(XenVirtualMachine machine)
        {
            var requestData = new XenUpdateDescriptionRequestData(machine);
            var request = new XenUpdateDescriptionRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void RegisterMachine(XenVirtualMachine machine)
        {
            var requestData = new XenRegisterMachineRequestData(machine);
            var request = new XenRegisterMachineRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        public void InstallTools(XenVirtualMachine machine)
        {
            // Whatever is in the CD drive is ejected before the tools ISO is inserted into it.
            EjectCD(machine);

            // Resolves the ISO in two steps, storage pool by name and then disk by name within it,
            // which costs a full storage pool query.
            var isoImageIdentity = GetIsoIdentity(machine.ManagementEndpoint, XenToolsStorageRepositoryName,
                                                  XenToolsIsoImageName);
            var requestData = new XenInstallToolsRequestData(machine, isoImageIdentity);

            var request = new XenInstallToolsRequest(requestData, GetHypervisorData());
            request.Execute();
        }

        #endregion

        #region Information Request Implementation

        private string GetPoolIdentityOrDefault(ManagementEndpoint managementEndpoint)
        {
            var getPoolRequest = ExecuteXenGetPoolRequest(managementEndpoint);
            // ExecuteXenGetPoolRequest always returns a request, so this yields the pool's
            // Identity, unset when no pool record came back.
            return getPoolRequest != null ? getPoolRequest.Pool.Identity : null;
        }

        private string GetXenServerParentIdentity(ManagementEndpoint managementEndpoint)
        {
            var poolIdentity = GetPoolIdentityOrDefault(managementEndpoint);
            // With a pool, networks are scoped to it; otherwise the first host found becomes the
            // parent.
            if (!string.IsNullOrEmpty(poolIdentity))
                return poolIdentity;
            // poolIdentity is null or empty on this path, so the host query is not narrowed to a
            // pool.
            var request = ExecuteXenGetHostsRequest(managementEndpoint, poolIdentity);
            // Relies on at least one host being returned.
            return request.Hosts[0].Identity;
        }

        private XenGetHostsRequest ExecuteXenGetHostsRequest(ManagementEndpoint managementEndpoint,
                                                             string poolIdentity)
        {
            var requestData = new XenGetHostsRequestData(managementEndpoint, poolIdentity);
            var request = new XenGetHostsRequest(requestData, GetHypervisorData());
            request.Execute();

            return request;
        }

        private XenGetPoolRequest ExecuteXenGetPoolRequest(ManagementEndpoint managementEndpoint)
        {
            var requestData = new XenGetPoolRequestData(managementEndpoint);
            var request = new XenGetPoolRequest(requestData, GetHypervisorData());
            request.Execute();

            return request;
        }

        public void Ping(ManagementEndpoint managementEndpoint)
        {
            var request = ExecuteXenGetPoolRequest(managementEndpoint);
            // A master address is set only when a pool record was found, so an endpoint without
            // one fails the ping; exceptions from the query propagate unchanged.
            if (string.IsNullOrEmpty(request.Pool.MasterEndpoint))
                throw new ArgumentException();
        }

        private void SetManagementEndpointOnMachine(ManagementEndpoint managementEndpoint,
                                                    ManagementObjectCollection<XenVirtualMachine> machines)
        {
            foreach (var machine in machines)
            {
                // Each machine is stamped with the endpoint it was read from, which later calls
                // such as Create and InstallTools read back from machine.ManagementEndpoint.
                machine.ManagementEndpoint = managementEndpoint;
            }
        }

        public ManagementObjectCollection<XenVirtualMachine> GetTemplates(ManagementEndpoint managementEndpoint)
        {
            // The host list, loaded through GetHosts with its own pool query, goes into the
            // request data alongside the endpoint.
            var requestData = new XenGetTemplatesRequestData(managementEndpoint, GetHosts(managementEndpoint));
            var request = new XenGetTemplatesRequest(requestData, GetHypervisorData());
            request.Execute();

            SetManagementEndpointOnMachine(managementEndpoint, request.Machines);
            return request.Machines;
        }

        public string GetIsoIdentity(ManagementEndpoint managementEndpoint, string isoStoragePoolName,
                                     string isoImageName)
        {
            var storagePool = GetStoragePools(managementEndpoint).GetItemByName(isoStoragePoolName);
            return storagePool.Disks.GetItemByName(isoImageName).Identity;
        }

        public ManagementObjectCollection<Network> GetNetworks(ManagementEndpoint managementEndpoint)
        {
            var parentIdentity = GetXenServerParentIdentity(managementEndpoint);
            var requestData = new XenGetNetworksRequestData(managementEndpoint, parentIdentity);
            var request = new XenGetNetworksRequest(requestData, GetHypervisorData());
            request.Execute();


            return request.Networks;
        }

        private Dictionary<string, string> GetPhysicalBlockDeviceToHostMapping(ManagementEndpoint managementEndpoint)
        {
            var requestData = new XenGetPhysicalBlockDeviceRequestData(managementEndpoint);
            var request = new XenGetPhysicalBlockDevicesRequest(requestData, GetHypervisorData());
            request.Execute();

            // GetStoragePools passes this physical block device to host identity map into its
            // request data.
            return request.PhysicalBlockDeviceToHostIdentityMapping;
        }

        public ManagementObjectCollection<StoragePool> GetStoragePools(ManagementEndpoint managementEndpoint)
        {
            // One storage pool lookup runs three queries in order: pool, physical block devices,
            // then storage pools.
            var poolIdentity = GetPoolIdentityOrDefault(managementEndpoint);
            var requestData = new XenGetStoragePoolsRequestData(managementEndpoint, poolIdentity,
                                                                GetPhysicalBlockDeviceToHostMapping(managementEndpoint));
            var request = new XenGetStoragePoolsRequest(requestData, GetHypervisorData());
            request.Execute();


            return request.StoragePools;
        }

        public string GetStoragePoolIdentity(ManagementEndpoint managementEndpoint, string storagePoolName)
        {
            // Fetches every storage pool to resolve a single name.
            return GetStoragePools(managementEndpoint).GetItemByName(storagePoolName).Identity;
        }

        public ManagementObjectCollection<XenVirtualMachine> GetMachines(ManagementEndpoint managementEndpoint)
        {
            var requestData = new XenGetMachinesRequestData(managementEndpoint, GetHosts(managementEndpoint));
            var request = new XenGetMachinesRequest(requestData, GetHypervisorData());
            request.Execute();

            SetManagementEndpointOnMachine(managementEndpoint, request.Machines);
            return request.Machines;
        }

        public ManagementObjectCollection<ResourcePool> GetResourcePools(ManagementEndpoint managementEndpoint)
        {
            // Always an empty collection; no query is made.
            return new ManagementObjectCollection<ResourcePool>();
        }

        /// <summary>
        /// For each resource whose ParentIdentity matches a host in hosts, calls action with that
        /// host and the resource's Identity; for example a network with ParentIdentity "h1" and
        /// Identity "n1" yields action(host h1, "n1").
        /// </summary>
        private void AppendResourceIdentityToManagementObjects<THost, TManagementObject>(
            ManagementObjectCollection<THost> hosts, ManagementObjectCollection<TManagementObject> resources,
            Action<THost, string> action)
            where THost : Host
            where TManagementObject : BaseManagementAgentObject
        {
            foreach (var resource in resources)
            {
                if (hosts.ContainsItemWithIdentity(resource.ParentIdentity))
                {
                    var host = hosts.GetItemByIdentity(resource.ParentIdentity);
                    action(host, resource.Identity);
                }

                //Ignore resource that don't have parent match
            }
        }

        public ManagementObjectCollection<Host> GetHosts(ManagementEndpoint managementEndpoint)
        {
            var poolIdentity = GetPoolIdentityOrDefault(managementEndpoint);
            // A null pool identity is passed straight through to the host query.
            var hosts = ExecuteXenGetHostsRequest(managementEndpoint, poolIdentity).Hosts;
            this.AppendResourceIdentitiesToManagementObjects(hosts, managementEndpoint);

            return hosts;
        }


        private void MergeHostPropertiesOntoCluster(ManagementEndpoint managementEndpoint, Cluster cluster)
        {
            // Host totals are added to the cluster's existing values: hosts with 8 and 16 CPUs and
            // 32 and 64 units of memory add 24 CPUs and 96 units.
            var request = ExecuteXenGetHostsRequest(managementEndpoint, cluster.Identity);
            foreach (var host in request.Hosts)
            {
                cluster.CPU += host.CPU;
                cluster.Memory += host.Memory;
                cluster.MemoryUsed += host.MemoryUsed;
            }
        }

        public ManagementObjectCollection<Cluster> GetClusters(ManagementEndpoint managementEndpoint)
        {
            // Only the first pool record is read, so the result holds at most one cluster.
            var getPoolRequest = ExecuteXenGetPoolRequest(managementEndpoint);
            var result = new ManagementObjectCollection<Cluster>();

            //Xen pools will be represented as clusters in our datamodel
            if (string.IsNullOrEmpty(getPoolRequest.Pool.Identity))
                return result;

            // The cluster added is the object owned by the pool request, so the host totals below
            // are summed into it in place.
            result.Add(getPoolRequest.Pool);
            this.MergeHostPropertiesOntoCluster(managementEndpoint, result[0]);
            this.AppendResourceIdentitiesToManagementObjects(result, managementEndpoint);
            return result;
        }

        public void UpdateOwner(XenVirtualMachine machine)
        {
            //XenServer doesn't support this operation
        }

        public ManagementObjectCollection<BasicMachinePerfMetrics> GetBasicMachinePerfMetrics(
            ManagementEndpoint managementEndpoint)
        {
            var requestData = new XenGetMachinePerfMetricsRequestData(managementEndpoint);
            var request = new XenGetMachinePerfMetricsRequest(requestData, GetHypervisorData());
            request.Execute();

            return request.PerfMetrics;
        }

        #endregion
    }
}
