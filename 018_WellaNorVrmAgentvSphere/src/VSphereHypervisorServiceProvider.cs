/*
 * Carries out the vSphere hypervisor operations the agent calls: power actions, provisioning by
 * create, clone, flex clone or OVF import, reconfiguration, deletion or archiving, and inventory
 * queries. Each operation builds a request-data object and wraps it in a request together with the
 * endpoint data and a shared VSphereServer. It runs Execute inside a using block, and for queries
 * it reads the result off the request before disposal. GetHypervisorData reloads the endpoint from
 * the repository on every call and then reapplies the provider's DoDeletes flag, so every request
 * sees the current stored settings. The VSphereServer is built lazily from the endpoint URI and
 * reused until Ping clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VSphereInterface = Evteto.VSphereInterface;
using WellaNor.Vrm.Agent.vSphere.NetApp;
using WellaNor.Vrm.Configuration;
using WellaNor.Generic.Messaging.Model;

namespace WellaNor.Vrm.Agent.vSphere
{
    public class VSphereHypervisorServiceProvider : WellaNor.Vrm.Agent.IHypervisor<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard>
    {
        /// <summary>
        /// This is null when the provider is built through the repository-service constructor;
        /// Shutdown and GetBasicMachinePerfMetrics then fall back to defaults.
        /// </summary>
        private VSphereSection section;
        /// <summary>
        /// A single data instance is refreshed in place by each GetHypervisorData call, so every
        /// request receives the same object.
        /// </summary>
        private VSphereHypervisorData hypervisorData;
        /// <summary>
        /// This is the cached connection object: null until first use, then kept until Ping resets
        /// it.
        /// </summary>
        private VSphereInterface.VSphereServer _vsphereServer;

        /// <summary>
        /// This is the HypervisorServiceProvider called by the Agents. It uses VSphereSection to
        /// retrieve the configuration of the parent process.
        /// </summary>
        /// <param name="section">An instance of VSphereSection</param>
        public VSphereHypervisorServiceProvider(VSphereSection section) :
            this(
            new RepositoryServiceProvider(),
            section.ManagementEndpointName,
            section.DoDeletes)
        {
            // Called by the agents to retrieve config data
            this.section = section;
        }

        /// <summary>
        /// On this path the section field stays null.
        /// </summary>
        public VSphereHypervisorServiceProvider(IRepositoryService service, String managementEndpointName,
            bool doDeletes)
        {
            // The flag is kept on the provider as well, because GetHypervisorData copies it onto
            // the data object after every fetch.
            this.DoDeletes = doDeletes;
            this.hypervisorData = new VSphereHypervisorData(managementEndpointName, doDeletes);
            this.hypervisorData.RepositoryService = service;
        }

        /// <summary>
        /// A change made here takes effect at the next GetHypervisorData call, which means the next
        /// operation.
        /// </summary>
        internal bool DoDeletes { get; set; }

        /// <summary>
        /// The server is created only once, from the URI fetched at that moment. Later changes to
        /// the stored endpoint URI are not picked up until Ping sets the field back to null.
        /// </summary>
        private VSphereInterface.VSphereServer GetVsphereServer()
        {
            if (_vsphereServer == null)
            {
                _vsphereServer = new VSphereInterface.VSphereServer(this.GetHypervisorData().EndpointUri);
            }
            return _vsphereServer;
        }
        
        #region IHypervisor<VirtualMachine, VirtualDisk> Members
        /// <summary>
        /// Every call queries the repository, and the same instance is returned, so earlier holders
        /// of the object also see the refreshed values.
        /// </summary>
        public VSphereHypervisorData GetHypervisorData()
        {
            // Warning: The order of the following statements matters very much.  In particular,
            // the code must fetch endpoint data from the database before overriding it with
            // command line parameters.
            this.hypervisorData.FetchEndpointData();
            // The provider's DoDeletes is written onto the data object on each call, so a value
            // set on the provider reaches the next request even though the fetch itself never
            // changes it.
            this.hypervisorData.DoDeletes = this.DoDeletes;

            return this.hypervisorData;
        }

        public void RegisterMachinesIntoInventory(VSphereVirtualMachine machine, Dictionary<string, string> nameToVmxFileNameMap)
        {
            VSphereRegisterMachinesIntoInventoryRequestData requestData = new VSphereRegisterMachinesIntoInventoryRequestData(machine, nameToVmxFileNameMap);
            // Arguments are evaluated left to right, so GetHypervisorData runs before
            // GetVsphereServer. On the first operation GetVsphereServer fetches the endpoint again
            // to build the server, which means two repository reads.
            using (VSphereRegisterMachinesIntoInventoryRequest request = new VSphereRegisterMachinesIntoInventoryRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                // Running Execute inside using disposes the request whether it completes or
                // throws; all the operations below follow this same pattern.
                request.Execute();
            }
        }

        public void RenameVM(VSphereVirtualMachine machine, string targetDirectoryName, string targetVMName)
        {
            VSphereRenameRequestData requestData = new VSphereRenameRequestData(machine, targetDirectoryName, targetVMName);
            using (VSphereRenameRequest request = new VSphereRenameRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void CustomizeVM(VSphereVirtualMachine machine, bool waitForCustomizationToComplete, TimeSpan waitForCustomizationToCompleteTimeout, bool continueOnTimeout)
        {
            // The wait flag, timeout and continue-on-timeout setting are passed through unchanged
            // to the request data.
            VSphereCustomizeRequestData requestData = new VSphereCustomizeRequestData(machine, null, waitForCustomizationToComplete, waitForCustomizationToCompleteTimeout, continueOnTimeout);
            using (VSphereCustomizeRequest request = new VSphereCustomizeRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void SetCustomAttributes(VSphereVirtualMachine machine)
        {
            VSphereSetCustomPropertiesRequestData requestData = new VSphereSetCustomPropertiesRequestData(machine);
            using (VSphereSetCustomPropertiesRequest request = new VSphereSetCustomPropertiesRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void MountCD(VSphereVirtualMachine machine)
        {
            // MountCD reuses VSphereCreateRequestData, the same data type Create uses, rather than
            // a type of its own.
            VSphereCreateRequestData requestData = new VSphereCreateRequestData(machine);
            using (VSphereMountCDRequest request = new VSphereMountCDRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void MoveVM(VSphereVirtualMachine machine, string targetDatastoreName)
        {
            VSphereMoveRequestData requestData = new VSphereMoveRequestData(machine, targetDatastoreName);
            using (VSphereMoveRequest request = new VSphereMoveRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void MigrateVM(VSphereVirtualMachine machine, string targetClusterID, string targetDatastoreID, string targetDatastoreName, bool isSdrsCluster)
        {
            VSphereVMotionRequestData requestData = new VSphereVMotionRequestData(machine, targetClusterID, targetDatastoreID, targetDatastoreName, isSdrsCluster);
            using (VSphereVMotionRequest request = new VSphereVMotionRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        /// <summary>
        /// The result is the Identity read from the request's data after Execute, taken inside the
        /// using block before the request is disposed.
        /// </summary>
        internal String FlexClone(VSphereVirtualMachine machine, VSphereVirtualMachine template, INetAppService netAppService)
        {
            VSphereFlexCloneRequestData requestData = new VSphereFlexCloneRequestData(machine, template, netAppService);
            using (VSphereFlexCloneRequest request = new VSphereFlexCloneRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();

                return request.RequestData.Machine.Identity;
            }
        }

        /// <summary>
        /// Create a new VM.
        /// </summary>
        /// <param name="machine"></param>
        /// <returns>the machine identity</returns>
        public String Create(VSphereVirtualMachine machine)
        {
            // As with FlexClone, the identity is read back from the request data after Execute
            // succeeds; if Execute throws, nothing is returned.
            VSphereCreateRequestData requestData = new VSphereCreateRequestData(machine);
            using (VSphereCreateRequest<VSphereCreateRequestData> request = new VSphereCreateRequest<VSphereCreateRequestData>(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                
                return request.RequestData.Machine.Identity;
            }
        }

        public String ImportOvf(VSphereVirtualMachine machine, OvfServerInfo serverInfo, Dictionary<String, String> properties)
        {
            // The OVF server info and the properties dictionary go into the request data as they
            // are given.
            VSphereImportOvfRequestData requestData = new VSphereImportOvfRequestData(machine, serverInfo, properties);
            using (VSphereImportOvfRequest request = new VSphereImportOvfRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                
                return request.RequestData.Machine.Identity;
            }
        }

        public void ReconfigureVm(VSphereVirtualMachine machine)
        {
            VSphereVirtualMachine template = null;
            // The lookup uses the machine's own endpoint and name, so the template is the current
            // server-side state of the same-named VM.
            VSphereGetMachineByNameRequestData requestData = new VSphereGetMachineByNameRequestData(machine.ManagementEndpoint, machine.Name);
            using (VSphereGetMachineByNameRequest request = new VSphereGetMachineByNameRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                template = request.Machine;
            }
            // The looked-up machine is used as the template for the reconfigure data, so the two
            // requests must run in this order. Each request fetches the endpoint data again.
            VSphereCloneRequestData reconfigRequestData = new VSphereCloneRequestData(machine, template);
            using (VSphereReconfigureVmRequest reconfigRequest = new VSphereReconfigureVmRequest(reconfigRequestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                reconfigRequest.Execute();
            }
        }

        public String Clone(VSphereVirtualMachine machine, VSphereVirtualMachine template)
        {
            // This overload forwards to the full Clone with a null clone type, snapshot id -1 and
            // a null snapshot name.
            return this.Clone(machine, template, null, -1, null);
        }

        public String Clone(VSphereVirtualMachine machine, VSphereVirtualMachine template, String cloneType, int snapshotId, String snapshotName)
        {
            // The clone type and snapshot values are handed to the request data unchanged; the
            // identity is read back exactly as in Create.
            VSphereCloneRequestData requestData = new VSphereCloneRequestData(machine, template, cloneType, snapshotId, snapshotName);
            using (VSphereCloneRequest request = new VSphereCloneRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.RequestData.Machine.Identity;
            }
        }

        public void Delete(VSphereVirtualMachine machine)
        {
            // The data is fetched once here and reused for the delete request, so the DoDeletes
            // check and the delete both work from the same fetched settings.
            VSphereHypervisorData hypervisorData = this.GetHypervisorData();
            
            // When deletes are off, the machine goes through Archive instead: it is powered off
            // and renamed into the DoDeletesFolder location.
            if (!hypervisorData.DoDeletes)
            {
                this.Archive(machine);
                return;
            }

            // Power off the virtual machine to delete.
            this.PowerOff(machine);
            // PowerOff runs as its own request first; if it throws, no delete request is built.
            VSphereDeleteRequestData requestData = new VSphereDeleteRequestData(machine);
            using (VSphereDeleteRequest request = new VSphereDeleteRequest(requestData, hypervisorData, this.GetVsphereServer()))
            {
                request.Execute();
                // Folder removal runs on the same request only after Execute returns without
                // throwing.
                request.DeleteMachineFolders();
            }
        }


        /// <summary>
        /// Archive is public and is also the path Delete takes when DoDeletes is false.
        /// </summary>
        public void Archive(VSphereVirtualMachine machine)
        {
            // Power off the virtual machine to archive.
            this.PowerOff(machine);
            //Move all folders and files for the virtual machine to ready for MS cleanup location
            string dirName = machine.Name + DateTime.Now.ToString("_yyyyMMddHHmm");
            
            // The folder value comes from the endpoint data, so it is either the repository
            // property or the VRMDeleted fallback. The directory name is the machine name followed
            // by the local time to the minute, so archiving the same name twice within one minute
            // yields the same directory name.
            var requestData = new VSphereRenameRequestData(machine, dirName, this.GetHypervisorData().DoDeletesFolder);
            var request = new VSphereRenameRequest(requestData, this.GetHypervisorData(),
                                                                    this.GetVsphereServer());
            // This try/finally disposes the request whether Execute succeeds or throws, the same
            // as the using blocks elsewhere.
            try
            {
                request.Execute();
            }
            finally
            {
                if (request != null)
                {
                    request.Dispose();
                }
            }
        }

        public void Reboot(VSphereVirtualMachine machine)
        {
            VSphereRebootRequestData requestData = new VSphereRebootRequestData(machine);
            using (VSphereRebootRequest request = new VSphereRebootRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void Restart(VSphereVirtualMachine machine)
        {
            VSphereResetRequestData requestData = new VSphereResetRequestData(machine);
            using (VSphereResetRequest request = new VSphereResetRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        /// <summary>
        /// Delete and Archive both call this before they act on the machine.
        /// </summary>
        public void PowerOff(VSphereVirtualMachine machine)
        {
            VSpherePowerOffRequestData requestData = new VSpherePowerOffRequestData(machine);
            using (VSpherePowerOffRequest request = new VSpherePowerOffRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void PowerOn(VSphereVirtualMachine machine)
        {
            VSpherePowerOnRequestData requestData = new VSpherePowerOnRequestData(machine);
            using (VSpherePowerOnRequest request = new VSpherePowerOnRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void Shutdown(VSphereVirtualMachine machine)
        {
            // Without a section (the repository-service constructor) the section's default of five
            // minutes is used; the timeout is parsed as a TimeSpan on each call and a bad value
            // throws FormatException.
            VSphereShutdownRequestData requestData = new VSphereShutdownRequestData(machine, section != null ? TimeSpan.Parse(section.ShutdownTimeout) : TimeSpan.FromMinutes(5));
            using (VSphereShutdownRequest request = new VSphereShutdownRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void Suspend(VSphereVirtualMachine machine)
        {
            VSphereSuspendRequestData requestData = new VSphereSuspendRequestData(machine);
            using (VSphereSuspendRequest request = new VSphereSuspendRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void Pause(VSphereVirtualMachine machine)
        {
            // Pause, Resume, Snapshot and Migrate always throw NotSupportedException without
            // contacting the server.
            throw new NotSupportedException();
        }

        public void Resume(VSphereVirtualMachine machine)
        {
            throw new NotSupportedException();
        }

        public void Snapshot(VSphereVirtualMachine machine, SnapshotRequest snapshotRequest)
        {
            throw new NotSupportedException();
        }

        public void Migrate(VSphereVirtualMachine machine, MigrationRequest migrationRequest)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ManagementAgent<VirtualMachine> Members

        public void EjectCD(VSphereVirtualMachine machine)
        {
            VSphereEjectCDRequestData requestData = new VSphereEjectCDRequestData(machine);
            using (VSphereEjectCDRequest request = new VSphereEjectCDRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void UpdateDescription(VSphereVirtualMachine machine)
        {
            VSphereUpdateDescriptionRequestData requestData = new VSphereUpdateDescriptionRequestData(machine);
            using (VSphereUpdateDescriptionRequest request = new VSphereUpdateDescriptionRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void UpdateOwner(VSphereVirtualMachine machine)
        {
            // The owner is written into the custom field "VRM Owner" with the machine's Owner
            // value.
            VSphereUpdateCustomFieldRequestData requestData = new VSphereUpdateCustomFieldRequestData(machine, "VRM Owner", machine.Owner);
            using (VSphereUpdateCustomFieldRequest request = new VSphereUpdateCustomFieldRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void RegisterMachine(VSphereVirtualMachine machine)
        {
            VSphereRegisterMachineRequestData requestData = new VSphereRegisterMachineRequestData(machine);
            using (VSphereRegisterMachineRequest request = new VSphereRegisterMachineRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        public void InstallTools(VSphereVirtualMachine machine)
        {
            VSphereInstallToolsRequestData requestData = new VSphereInstallToolsRequestData(machine, null);
            using (VSphereIntallToolsRequest request = new VSphereIntallToolsRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
            }
        }

        #endregion

        #region IRepositoryProxy Members

        /// <summary>
        /// Ping the endpoint
        /// </summary>
        /// <param name="managementEndpoint"></param>
        public void Ping(ManagementEndpoint managementEndpoint)
        {
            // Clearing the cached server forces a new one to be built from a freshly fetched URI.
            // A resource-pool query then serves as the reachability check: its result is
            // discarded, and any failure propagates to the caller.
            this._vsphereServer = null;
            this.GetResourcePools(managementEndpoint);
        }


        /// <summary>
        /// Get Templates 
        ///     Not valid for EvteTo
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Empty Collection</returns>
        public ManagementObjectCollection<VSphereVirtualMachine> GetTemplates(ManagementEndpoint managementEndpoint)
        {
            // This returns a new empty collection and never contacts the server.
            return new ManagementObjectCollection<VSphereVirtualMachine>();
        }

        /// <summary>
        /// Get all Machines on the provider.
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Collection of virtual machines</returns>
        public ManagementObjectCollection<VSphereVirtualMachine> GetMachines(ManagementEndpoint managementEndpoint)
        {
            VSphereGetMachinesRequestData requestData = new VSphereGetMachinesRequestData(managementEndpoint);
            using (VSphereGetMachinesRequest<VSphereGetMachinesRequestData> request = new VSphereGetMachinesRequest<VSphereGetMachinesRequestData>(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                // The collection is read from the request inside the using block, before the
                // request is disposed; the other query methods do the same.
                return request.Machines;
            }
        }

        /// <summary>
        /// Get all Machines' PowerStates on the provider.
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Collection of VirtualMachines with power state of All virtual machines.</returns>
        public ManagementObjectCollection<VSphereVirtualMachine> GetMachinePowerStates(ManagementEndpoint managementEndpoint)
        {
            VSphereGetMachinePowerStatesRequestData requestData = new VSphereGetMachinePowerStatesRequestData(managementEndpoint);
            using (VSphereGetMachinePowerStatesRequest request = new VSphereGetMachinePowerStatesRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.Machines;
            }
        }

        /// <summary>
        /// Get Resource pools
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Collection of EvteTo resource pools</returns>
        public ManagementObjectCollection<ResourcePool> GetResourcePools(ManagementEndpoint managementEndpoint)
        {
            VSphereGetResourcePoolsRequestData requestData = new VSphereGetResourcePoolsRequestData(managementEndpoint);
            using (VSphereGetResourcePoolsRequest request = new VSphereGetResourcePoolsRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.ResourcePools;
            }
        }

        /// <summary>
        /// Get Machine By Name
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <param name="name"></param>
        /// <returns>Virtual machine with the specified name</returns>
        public VSphereVirtualMachine GetMachineByName(ManagementEndpoint managementEndpoint, String name)
        {
            VSphereGetMachineByNameRequestData requestData = new VSphereGetMachineByNameRequestData(managementEndpoint, name);
            using (VSphereGetMachineByNameRequest request = new VSphereGetMachineByNameRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.Machine;
            }
        }

        /// <summary>
        /// Get Networks
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Collection of networks</returns>
        public ManagementObjectCollection<Network> GetNetworks(ManagementEndpoint managementEndpoint)
        {
            VSphereGetNetworksRequestData requestData = new VSphereGetNetworksRequestData(managementEndpoint);
            using (VSphereGetNetworksRequest request = new VSphereGetNetworksRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.Networks;
            }
        }

        /// <summary>
        /// Get StoragePools
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Collection of storage pools</returns>
        public ManagementObjectCollection<StoragePool> GetStoragePools(ManagementEndpoint managementEndpoint)
        {
            VSphereGetStoragePoolsRequestData requestData = new VSphereGetStoragePoolsRequestData(managementEndpoint);
            using (VSphereGetStoragePoolsRequest request = new VSphereGetStoragePoolsRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.StoragePools;
            }
        }

        /// <summary>
        /// Get Hosts
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>list of hosts</returns>
        public ManagementObjectCollection<Host> GetHosts(ManagementEndpoint managementEndpoint)
        {
            // The server's inventory path cache is cleared before hosts are collected, so paths
            // cached by earlier calls are not reused. If no server exists yet, this call creates
            // one.
            this.GetVsphereServer().ClearInventoryPathCache();
            VSphereGetHostsRequestData requestData = new VSphereGetHostsRequestData(managementEndpoint);
            using (VSphereGetHostsRequest request = new VSphereGetHostsRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.Hosts;
            }
        }

        public string GetIsoIdentity(ManagementEndpoint managementEndpoint, string isoStoragePoolName, string isoImageName)
        {
            // Both identity lookups here always throw NotSupportedException.
            throw new NotSupportedException();
        }

        public string GetStoragePoolIdentity(ManagementEndpoint managementEndpoint, string storagePoolName)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ICollectInventory<VirtualMachine> Members
        /// <summary>
        /// Get all Clusters on the provider.
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Collection of all the clusters.</returns>
        public ManagementObjectCollection<Cluster> GetClusters(ManagementEndpoint managementEndpoint)
        {
            VSphereGetClustersRequestData requestData = new VSphereGetClustersRequestData(managementEndpoint);
            using (VSphereGetClustersRequest request = new VSphereGetClustersRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.Clusters;
            }
        }

        /// <summary>
        /// Get all ComputeResources on the provider.
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Collection of hosts that represent all the computeResources.</returns>
        public ManagementObjectCollection<Host> GetComputeResources(ManagementEndpoint managementEndpoint)
        {
            VSphereGetComputeResourcesRequestData requestData = new VSphereGetComputeResourcesRequestData(managementEndpoint);
            using (VSphereGetComputeResourcesRequest request = new VSphereGetComputeResourcesRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.Hosts;
            }
        }

        /// <summary>
        /// Get the endpoint information of the hypervisor.
        /// </summary>
        /// <param name="managementEndpoint"></param>
        /// <returns>Endpoint with product, version and license information</returns>
        public Endpoint GetEndpoint(ManagementEndpoint managementEndpoint)
        {
            VSphereGetHypervisorRequestData requestData = new VSphereGetHypervisorRequestData(managementEndpoint);
            
            // No Execute call is made here; the endpoint values are read straight from the
            // request's properties inside the using block.
            using (VSphereGetHypervisorRequest request = new VSphereGetHypervisorRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                return new Endpoint()
                {
                    ExternalReferenceId = request.InstanceUuid,
                    ProductName = request.ProductName,
                    Version = request.Version,
                    LicenseName = request.LicenseName
                };
            }
        }

        public ManagementObjectCollection<BasicMachinePerfMetrics> GetBasicMachinePerfMetrics(ManagementEndpoint managementEndpoint)
        {
            VSphereGetMachinePerfMetricsRequestData requestData = new VSphereGetMachinePerfMetricsRequestData(managementEndpoint);
            // The interval and counter settings apply only when the provider was built with a
            // section; otherwise the request data keeps its own defaults.
            if (this.section != null)
            {
                if (!String.IsNullOrEmpty(this.section.StatsInterval))
                {
                    // The interval is skipped when null or empty; non-numeric text makes
                    // Int32.Parse throw FormatException before any request is made.
                    requestData.Interval = Int32.Parse(this.section.StatsInterval);
                }

                if (!String.IsNullOrEmpty(this.section.StatsNames))
                {
                    // The whole StatsNames string goes to AddCounters as a single argument.
                    requestData.AddCounters(this.section.StatsNames);
                }
                // The history time span is copied from the section whether or not the interval and
                // names were set.
                requestData.StatsHistoryTimeSpan = this.section.StatsHistoryTimeSpan;
            }
            using (VSphereGetMachinePerfMetricsRequest request = new VSphereGetMachinePerfMetricsRequest(requestData, this.GetHypervisorData(), this.GetVsphereServer()))
            {
                request.Execute();
                return request.PerfMetrics;
            }
        }
        #endregion
    }
}
