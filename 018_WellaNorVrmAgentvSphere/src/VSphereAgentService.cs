/*
 * Turns vSphere work items into calls on the VSphereHypervisorServiceProvider held in the
 * inherited Hypervisor property, and answers each with a WorkItemResponse. The response can carry
 * machine ids, disk details, MAC addresses and storage free space. CloneVM chooses between a clone
 * through an INetAppService, a linked clone and the base class clone. ProcessWorkitem routes
 * further task names to private handlers before falling back to the base class. Every handler
 * casts Hypervisor to VSphereHypervisorServiceProvider, so both constructors must assign that
 * type. The management endpoint id is looked up lazily through a repository service and cached in
 * _managementEndpointId, which GetHostClusterList may overwrite with the id in the hypervisor's
 * own data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using WellaNor.Common;
using WellaNor.Common.BaseModel;
using WellaNor.Common.Client;
using WellaNor.Common.Tasks;
using WellaNor.Common.Utils;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Common.Enums;
using WellaNor.ManagementModel.Common.Shim;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Utils;
using WellaNor.Vrm.Agent.vSphere.NetApp;
using WellaNor.Vrm.Configuration;
using ICSharpCode.SharpZipLib.Zip;
using EvteTo.Cafe;
using Evteto.VSphereInterface;
using PropertyBagKeys = WellaNor.Common.WorkItems.PropertyBagKeys;
using WorkItem = WellaNor.Common.WorkItems.WorkItem;

namespace WellaNor.Vrm.Agent.vSphere
{
	/// <summary>
	/// Agent for one vSphere management endpoint, with the base class typed to the vSphere machine,
	/// disk and network card models.
	/// </summary>
	public class VSphereAgentService : BaseHypervisorAgent<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard>
	{
        /// <summary>
        /// Supplies the management endpoint name used by inventory collection, ping reports,
        /// GetEndpointName and the repository lookup in ManagementEndpointId.
        /// </summary>
        private VSphereSection vsphereSection;
        /// <summary>
        /// Null after the dictionary constructor; ManagementEndpointId then creates a
        /// RepositoryServiceProvider the first time it needs one.
        /// </summary>
        private IRepositoryService _repositoryServiceProvider;

		/// <summary>
		/// Chains to the dictionary constructor with an empty argument set.
		/// </summary>
		public VSphereAgentService() : this(new Dictionary<String, String>()){}
        /// <summary>
        /// Cached endpoint id; null means not yet resolved, so every read of ManagementEndpointId
        /// tries the lookup again until it finds an endpoint.
        /// </summary>
        private Guid? _managementEndpointId = null;
		
		/// <summary>
		/// Reads the vSphere section through GetVSphereSection(null) and builds the hypervisor
		/// provider from that section; no repository service is set here.
		/// </summary>
		public VSphereAgentService(Dictionary<String, String> arguments) : base(arguments)
		{
			vsphereSection = VSphereConfiguration.GetVSphereSection(null);
            Hypervisor = new VSphereHypervisorServiceProvider(vsphereSection);
		}
		
		/// <summary>
		/// Takes the section and repository service from the caller; the hypervisor provider is
		/// built from the service, the endpoint name and doDeletes rather than from the section.
		/// </summary>
		public VSphereAgentService(VSphereSection section, IRepositoryService service, string managementEndpointName, bool doDeletes, Dictionary<String, String> arguments) : base(arguments)
		{
		    vsphereSection = section;
		    _repositoryServiceProvider = service;
		    Hypervisor = new VSphereHypervisorServiceProvider(service, managementEndpointName, doDeletes);
		}

        /// <summary>
        /// Gives the base class a vSphere-specific factory, which CreateMachineFromPropertyBag
        /// relies on.
        /// </summary>
        protected override MachineFactory<VSphereVirtualMachine, VSphereDisk, VSphereNetworkInterfaceCard> CreateMachineFactory(PropertyBagHelper propertyBagHelper)
		{
			return new VSphereVirtualMachineFactory(propertyBagHelper);
		}

        /// <summary>
        /// Matches the VirtualMachine.Storage.Name value against service names with string.Compare,
        /// which is case-sensitive; returns null when nothing matches, and SingleOrDefault throws
        /// InvalidOperationException if two services share the name.
        /// </summary>
        private INetAppService GetNetAppServiceByName(NetAppFactory factory, 
            PropertyBagHelper propertyBagHelper)
        {
            string storagePoolName = propertyBagHelper.GetPropertyValue("VirtualMachine.Storage.Name");
            return factory.Services.SingleOrDefault(x => string.Compare(x.Name, storagePoolName) == 0);
        }

        /// <summary>
        /// True when the requested storage pool has a matching service in the factory, which is
        /// what routes CloneVM into FlexClone.
        /// </summary>
        private bool IsFlexClone(NetAppFactory factory, PropertyBagHelper propertyBagHelper)
        {
            return GetNetAppServiceByName(factory, propertyBagHelper) != null;
        }

        /// <summary>
        /// Builds the machine, resolves the template, logs on to the storage service and checks
        /// that FlexClone is enabled before cloning. Clone errors are caught, so a failed clone
        /// comes back as a failure response rather than an exception. On success it fills the
        /// response like CreateLinkedClone does and also passes the free space it reports to
        /// UpdateStoragesFreeMegaBytesUsedByVM.
        /// </summary>
        private WorkItemResponse FlexClone(WorkItem workItem, PropertyBagHelper propertyBagHelper, NetAppFactory factory)
        {
            VSphereVirtualMachine machine = CreateMachineFromPropertyBag(propertyBagHelper);

            WorkItemResponse response = CreateWorkItemResponse(workItem);

            string template = propertyBagHelper.GetPropertyValue("CloneFrom");
            VSphereVirtualMachine sourceVirtualMachine = GetTemplateByName(machine.ManagementEndpoint, template);

            INetAppService service = GetNetAppServiceByName(factory, propertyBagHelper);

            // The session must be open before IsFlexCloneEnabled and the clone call can talk to
            // the storage service.
            service.LogOn();
            // A service without FlexClone stops the request with an ApplicationException that
            // names the service, not with a failure response.
            if (!service.IsFlexCloneEnabled())
            {
                var errorMessage = string.Format(
                    Resource.ErrorFlexCloneIsNotEnabledTemplate,
                    service.Name);
                throw new ApplicationException(errorMessage);
            }

            machine.Template = sourceVirtualMachine;
            bool success = true;
            string reason = string.Empty;

            try
            {
                // The provider returns the new machine's identity; an empty value is treated as a
                // failed build further down.
                machine.Identity = ((VSphereHypervisorServiceProvider)Hypervisor).FlexClone(machine, sourceVirtualMachine, service);
            }
            catch (Exception e)
            {
                success = false;
                reason = e.Message;
                Logs.WriteException(string.Format("Error processing [{0}], error details: ", workItem.TaskType), e);
            }
            service.LogOff();

            // Either a caught exception or an empty identity counts as failure; in the second case
            // the reason stays empty.
            if (String.IsNullOrEmpty(machine.Identity) || !success)
            {
                AddMachineBuildFailureToWorkItemResponse(response, reason);
                return response;
            }

            // Records the template name so the caller knows which image the disks were cloned
            // from.
            response.Properties["VirtualMachine.Disk.CloneImage"] = template;

            AddMachineGuidToWorkItemResponse(propertyBagHelper, response, machine);
            AddMachineExternalReferenceIdToWorkItemResponse(propertyBagHelper, response, machine);

            // One pool list feeds both the disk ids and the free space, so both describe the same
            // snapshot of the datastores.
            var pools = Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper));
            AddDisksIdToWorkItemResponse(machine, response, pools);
            var freeSpace = AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response, pools);

            AddMacAddressesToWorkItemResponse(machine, response);
            // Reuses the free-space figures returned just above rather than querying the pools
            // again.
            UpdateStoragesFreeMegaBytesUsedByVM(machine, propertyBagHelper, response, freeSpace);

            return response;
        }

        /// <summary>
        /// Checks in a fixed order. A storage pool with a matching service always goes to
        /// FlexClone, even when Clone_Type is "Linked". Otherwise "Linked" goes to
        /// CreateLinkedClone, "FlexClone" throws, and any other value goes to the base clone. A new
        /// NetAppFactory is built and its services created on every call.
        /// </summary>
        protected override WorkItemResponse CloneVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var factory = new NetAppFactory(propertyBagHelper);
            factory.CreateServices();
            if (IsFlexClone(factory, propertyBagHelper))
                return FlexClone(workItem, propertyBagHelper, factory);

            if(propertyBagHelper.GetPropertyValue("Clone_Type") == "Linked")
                return CreateLinkedClone(workItem, propertyBagHelper);

            // Reached only when the pool has no matching service, so an explicit FlexClone request
            // fails here instead of silently doing a full clone.
            if (propertyBagHelper.GetPropertyValue("Clone_Type") == "FlexClone"
                && !IsFlexClone(factory, propertyBagHelper))
            {
                throw new ApplicationException(Resource.NonFlexCloneStorage);
            }

            return base.CloneVM(workItem, propertyBagHelper);
        }
        
        /// <summary>
        /// Clones from the named template as a linked clone off the snapshot given by
        /// Clone_SnapshotId and Clone_SnapshotName. int.Parse runs inside the try, so a missing or
        /// non-numeric snapshot id ends as a failure response with the parse error as the reason.
        /// On success the response carries the clone image, machine guid, external reference, disk
        /// ids, pool free space and MAC addresses.
        /// </summary>
        private WorkItemResponse CreateLinkedClone(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            VSphereVirtualMachine machine = CreateMachineFromPropertyBag(propertyBagHelper);

            string template = propertyBagHelper.GetPropertyValue("CloneFrom");
            VSphereVirtualMachine sourceVirtualMachine = GetTemplateByName(machine.ManagementEndpoint, template);
            machine.Template = sourceVirtualMachine;

            bool success = true;
            string reason = string.Empty;
            
            try
            {
                machine.Identity = ((VSphereHypervisorServiceProvider)Hypervisor).Clone(machine, 
                    sourceVirtualMachine, 
                    "Linked", 
                    int.Parse(propertyBagHelper.GetPropertyValue("Clone_SnapshotId")), 
                    propertyBagHelper.GetPropertyValue("Clone_SnapshotName"));
            }
            catch (Exception e)
            {
                success = false;
                reason = e.Message;
                Logs.WriteException(
                    string.Format("Error processing [{0}], error details: ", workItem.TaskType), 
                    e);
            }
            
            // The response is created only after the clone attempt, so it is the same object on
            // both the failure and success paths.
            WorkItemResponse response = CreateWorkItemResponse(workItem);

            if (String.IsNullOrEmpty(machine.Identity) || !success)
            {
                AddMachineBuildFailureToWorkItemResponse(response, reason);
                return response;
            }


            response.Properties["VirtualMachine.Disk.CloneImage"] = template; 

            AddMachineGuidToWorkItemResponse(propertyBagHelper, response, machine);
            AddMachineExternalReferenceIdToWorkItemResponse(propertyBagHelper, response, machine);

            var pools = Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper));
            AddDisksIdToWorkItemResponse(machine, response, pools);
            AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response, pools);

            AddMacAddressesToWorkItemResponse(machine, response);

            return response;
        }

        /// <summary>
        /// Templates are looked up by machine name on the endpoint, the same way as ordinary
        /// machines.
        /// </summary>
        public override VSphereVirtualMachine GetTemplateByName(ManagementEndpoint managementEndpoint, string name)
        {
            return ((VSphereHypervisorServiceProvider)Hypervisor).GetMachineByName(managementEndpoint, name);
        }

	    /// <summary>
	    /// Collects indexed pairs of a vmx path and a machine name from the property bag and has
	    /// the hypervisor register them in inventory. The response carries only storage pool free
	    /// space.
	    /// </summary>
	    private WorkItemResponse RegisterMachinesIntoInventory(WorkItem workItem, PropertyBagHelper propertyBag)
	    {
            var paths = new Dictionary<string, string>();
            VSphereVirtualMachine machine = CreateMachineFromPropertyBag(propertyBag);
	        // Stops at the first index missing either key; with pairs at 0 and 1 but not 2, two
	        // machines are registered and any pair at 3 or later is ignored.
	        for (int i = 0;;i++ )
	        {
                var vmfKey = PropertyBagKeys.FormCloneVmx(i);
                var vmfName = PropertyBagKeys.FormCloneName(i);

	            if (!propertyBag.KeyExists(vmfKey) || !propertyBag.KeyExists(vmfName))
	            {
	                break;
	            }

                // Keys the map by vmx path, so a repeated path makes Dictionary.Add throw
                // ArgumentException before anything is registered.
                paths.Add(propertyBag.GetPropertyValue(vmfKey),propertyBag.GetPropertyValue(vmfName));
	        }
            ((VSphereHypervisorServiceProvider)Hypervisor).RegisterMachinesIntoInventory(machine, paths);

	        var response = CreateWorkItemResponse(workItem);

            AddStoragePoolFreeSpaceToWorkItemResponse(propertyBag, response);

	        return response;
	    }

        /// <summary>
        /// Shared runner for tasks that only act on the machine. It builds the machine, copies
        /// CloneSpec into SysprepName and invokes the delegate. Exceptions from the delegate
        /// propagate, and a successful run returns a plain response with no added properties.
        /// </summary>
        private WorkItemResponse ExecuteVSphereHypervisorActionMethod(WorkItem workItem, PropertyBagHelper propertyBag, Action<VSphereHypervisorServiceProvider, VSphereVirtualMachine> action)
	    {
	        var machine = CreateMachineFromPropertyBag(propertyBag);
	        machine.SysprepName = propertyBag.GetPropertyValue("CloneSpec");

	        VSphereHypervisorServiceProvider hypervisor = ((VSphereHypervisorServiceProvider)Hypervisor);
	        action(hypervisor, machine);

	        return CreateWorkItemResponse(workItem);
	    }

        /// <summary>
        /// Writes free capacity for the source pool (VirtualMachine.Storage.Name) and for the
        /// target pool (VirtualMachine.Storage.ArchiveName). Each value is written only if that
        /// pool appears in the free-space data, and nothing is written when that data is null.
        /// </summary>
        private void SetStorageSpaceForMoveVM(WorkItemResponse workItemResponse, PropertyBagHelper propertyBag)
        {
            var freeSpace = GetStoragePoolFreeSpace(propertyBag);
            if (freeSpace == null)
                return;

            string storagePoolName = propertyBag.GetPropertyValue("VirtualMachine.Storage.Name");

            if (freeSpace.Any(x => x.Key == storagePoolName))
            {
                workItemResponse["VirtualMachine.Storage.FreeCapacityMB"] =
                    freeSpace.First(x => x.Key == storagePoolName).Value.ToString();
            }

            string targetStoragePoolName = propertyBag.GetPropertyValue("VirtualMachine.Storage.ArchiveName");

            if (freeSpace.Any(x => x.Key == targetStoragePoolName))
            {
                workItemResponse["VirtualMachine.Storage.MoveTargetFreeCapacityMB"] =
                    freeSpace.First(x => x.Key == targetStoragePoolName).Value.ToString();
            }
        }

        /// <summary>
        /// Moves the machine to the pool named by VirtualMachine.Storage.ArchiveName. Free space is
        /// read only after the move returns, so the reported figures reflect it.
        /// </summary>
        private WorkItemResponse MoveVM(WorkItem workItem, PropertyBagHelper propertyBag)
        {
            var machine = CreateMachineFromPropertyBag(propertyBag);
            machine.SysprepName = propertyBag.GetPropertyValue("CloneSpec");
            
            VSphereHypervisorServiceProvider hypervisor = ((VSphereHypervisorServiceProvider)Hypervisor);

            string targetStoragePoolName = propertyBag.GetPropertyValue("VirtualMachine.Storage.ArchiveName");
            hypervisor.MoveVM(machine, targetStoragePoolName);
            
            var response = CreateWorkItemResponse(workItem);
            SetStorageSpaceForMoveVM(response, propertyBag);

            return response;
        }

        /// <summary>
        /// Renames the machine to VirtualMachine.RenameVM.TargetName in
        /// VirtualMachine.RenameVM.TargetDirectory; the response has no added properties.
        /// </summary>
        private WorkItemResponse RenameVM(WorkItem workItem, PropertyBagHelper propertyBag)
        {
            var machine = CreateMachineFromPropertyBag(propertyBag);
            machine.SysprepName = propertyBag.GetPropertyValue("CloneSpec");

            VSphereHypervisorServiceProvider hypervisor = ((VSphereHypervisorServiceProvider)Hypervisor);

			string targetDirectory = propertyBag.GetPropertyValue("VirtualMachine.RenameVM.TargetDirectory");
			string targetMachineName = propertyBag.GetPropertyValue("VirtualMachine.RenameVM.TargetName");
            hypervisor.RenameVM(machine, targetMachineName, targetDirectory);
            
            return CreateWorkItemResponse(workItem);
        }

		/// <summary>
		/// Gathers machine state for the endpoint through VSphereCollectState and lets the base
		/// enumeration build the response.
		/// </summary>
		protected override WorkItemResponse CollectState(WorkItem workItem, PropertyBagHelper propertyBagHelper)
		{
            var collector = new VSphereCollectState(GetManagementEndpoint(propertyBagHelper), Hypervisor);
	        return EnumerateHypervisorResources(collector, workItem, propertyBagHelper);
		}

        protected override WorkItemResponse CollectInventory(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            // Refresh our VirtualCenter and ESX client caches...
            VSphereApiVersionsCache.ClearApiVersions();
            // The collector gets the configured endpoint name only when a section was loaded;
            // otherwise it runs without one.
            var collector = new VSphereInventoryCollector(GetManagementEndpoint(propertyBagHelper), Hypervisor);

            if (vsphereSection != null)
            {
                collector.SetManagementEndpointName(vsphereSection.ManagementEndpointName);
            }
            return EnumerateHypervisorResources(collector, workItem, propertyBagHelper);
        }
        
		/// <summary>
		/// Reads the address, credentials and certificate options from the TestConnection.Endpoint
		/// keys and unscrambles the password. It then logs in, fetches uncached service content and
		/// logs out with that content's session manager. A run with no exception returns a
		/// successful response; otherwise the catch turns the error into a failure response.
		/// </summary>
		public override WorkItemResponse TestConnection(WorkItem workItem, PropertyBagHelper propertyBagHelper)
		{
            Logs.WriteDebugFormatted("Begin test connection request....");
          
            try
			{
				var serviceUrl = propertyBagHelper.GetPropertyValue("TestConnection.Endpoint.Address");
				var trustThumbprint = propertyBagHelper.GetPropertyValue("TestConnection.Endpoint.TrustThumbprint");
			    var trustAllCertificates = propertyBagHelper.GetPropertyValueBool("TestConnection.Endpoint.TrustAllCertificates");
				var username = propertyBagHelper.GetPropertyValue("TestConnection.Endpoint.Username");
				var scrambledPassword = propertyBagHelper.GetPropertyValue("TestConnection.Endpoint.Password");
				var password = ScramblerHelpers.Unscramble(scrambledPassword);

                VSphereServer server = new VSphereServer(new Uri(serviceUrl));

			    var serverData = new VSphereHypervisorData(serviceUrl, username, password, trustThumbprint,
			                                               trustAllCertificates);
                VSphereConnector connector = new VSphereConnector(server, username, password);
                // Result and Wait block until the call finishes and wrap any failure in an
                // AggregateException, which is why the catch walks the inner exceptions.
                var loginTask = connector.LoginAsync();
                EvteTo.vSphere.ServiceContent serviceInstance = loginTask.Result;
                var serviceInstanceContentTask = server.GetUncachedServiceInstanceContentAsync();
                EvteTo.vSphere.ServiceContent serviceContent = serviceInstanceContentTask.Result;
                var logout = connector.LogoutAsync(serviceContent.sessionManager);
                logout.Wait();
			}
			catch (Exception ex)
			{
				Logs.WriteException(ex);
				// Searches down the exception chain. The first UntrustedCertificateException at
				// any depth gives a failure with an INVALID_CERTIFICATE result code. Otherwise the
				// message of the innermost exception is reported; for example, an
				// AggregateException wrapping one exception with no inner exception reports that
				// exception's message.
				while (ex != null)
				{
					if (ex is UntrustedCertificateException)
					{                     
                        var utex = (UntrustedCertificateException)ex;
						string result = string.Format(
							Resource.TestConnectionFailureMessage,
							utex.Message);
						var testConnectionWorkItemResponse = CreateWorkItemResponse(workItem, false, result);

                        testConnectionWorkItemResponse.Properties.Add("TestConnection.Endpoint.Request.ResultCode", EndpointTestConnectionResult.INVALID_CERTIFICATE.ToString());
						return testConnectionWorkItemResponse;
					}

					if (ex.InnerException == null)
					{
						var result = string.Format(
							Resource.TestConnectionFailureMessage,
							ex.Message);
						return CreateWorkItemResponse(workItem, false, result);
					}
					ex = ex.InnerException;
				}

			}
            Logs.WriteDebugFormatted("Finish test connection request.");
            return CreateWorkItemResponse(workItem);
		}

        /// <summary>
        /// Task names are matched exactly and case-sensitively; unknown names go to the base class.
        /// For customizevm, waiting defaults to true and continuing on timeout defaults to false
        /// when their keys are absent.
        /// </summary>
        protected override WorkItemResponse ProcessWorkitem(WorkItem workItem, string task, PropertyBagHelper propertyBag)
        {
            switch(task)
            {
                case "customizevm":
                    bool waitForCustomizationToComplete = propertyBag.KeyExists("VirtualMachine.Customize.WaitComplete") ? propertyBag.GetPropertyValueBool("VirtualMachine.Customize.WaitComplete") : true;
                    bool continueOnTimeout = propertyBag.KeyExists("VirtualMachine.Customize.ContinueOnTimeout") ? propertyBag.GetPropertyValueBool("VirtualMachine.Customize.ContinueOnTimeout") : false;
                    // Parsed before any hypervisor call, so a missing or malformed
                    // CustomizeVMTimeout throws early; "00:30:00" gives 30 minutes.
                    TimeSpan waitForCustomizationToCompleteTimeout = TimeSpan.Parse(propertyBag.GetPropertyValue("CustomizeVMTimeout"));
                    return ExecuteVSphereHypervisorActionMethod(workItem, propertyBag, (hypervisor,machine) => hypervisor.CustomizeVM(machine, waitForCustomizationToComplete, waitForCustomizationToCompleteTimeout, continueOnTimeout));
                case "mountcd":
                    return ExecuteVSphereHypervisorActionMethod(workItem, propertyBag, (hypervisor,machine) => hypervisor.MountCD(machine));
		        case "movevm":
                    return MoveVM(workItem, propertyBag);
                case "registervmx":
                    return RegisterMachinesIntoInventory(workItem, propertyBag);
                case "setcustomattributes":
                    return ExecuteVSphereHypervisorActionMethod(workItem, propertyBag, (hypervisor, machine) => hypervisor.SetCustomAttributes(machine));
                case "renamevm":
                    return RenameVM(workItem, propertyBag);
				case "migrate":
					return MigrateVM(workItem, propertyBag);
                default:
                    return base.ProcessWorkitem(workItem, task, propertyBag);
            }
        }

		/// <summary>
		/// Reads the target cluster and datastore from JSON in
		/// VirtualMachine.Migrate.RequestParams, and a blank value returns a failure response
		/// without calling the hypervisor. After migrating, it looks the machine up again by name
		/// so the disk properties describe it as the hypervisor reports it after the move.
		/// </summary>
		private WorkItemResponse MigrateVM(WorkItem workItem, PropertyBagHelper propertyBag)
		{
			var machine = CreateMachineFromPropertyBag(propertyBag);
			VSphereHypervisorServiceProvider hypervisor = (VSphereHypervisorServiceProvider)Hypervisor;

			string requestParams = propertyBag.GetPropertyValue("VirtualMachine.Migrate.RequestParams");
			if (string.IsNullOrWhiteSpace(requestParams))
			{
				string message = string.Format(CultureInfo.InvariantCulture, 
					"Missing expected migrate request parameters for machine {0}.", machine.Name);
				return CreateWorkItemResponse(workItem, false, message);
			}

			var migrateRequestParameters = SerializeUtils.JsonDeserializeEntity<MigrateRequestParameters>(requestParams);
			
			string targetHostClusterExtRefId = migrateRequestParameters.ClusterExternalReferenceId;
			string targetDataStoreExtRefId = migrateRequestParameters.DataStoreExternalReferenceId;
			string targetDataStoreName = migrateRequestParameters.DataStoreName;

			hypervisor.MigrateVM(machine, targetHostClusterExtRefId, targetDataStoreExtRefId, targetDataStoreName, migrateRequestParameters.IsDatastoreCluster);
			var response = CreateWorkItemResponse(workItem);

            VSphereVirtualMachine machine1 = ((VSphereHypervisorServiceProvider)Hypervisor).GetMachineByName(GetManagementEndpoint(propertyBag), machine.Name);
            var pools = Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBag));
            AddDisksIdToWorkItemResponse(machine1, response, pools);

			return response;
		}

        #region AgentBase Implementation

        /// <summary>
        /// Adds the vSphere hypervisor agent type after the base resources.
        /// </summary>
        public override void AddResources(List<WellaNor.Common.Tasks.Resource> resources)
		{
			base.AddResources(resources);

			//special properties that run the core VRM
			resources.Add(new WellaNor.Common.Tasks.Resource(ResourceNames.AgentType, ResourceValues.AgentTypes.VSphereHypervisor));
		}

		/// <summary>
		/// Reports every compute resource as a PhysicalNode; a resource that is a Cluster gets the
		/// Cluster node type and any other gets Host. Before listing, it compares the endpoint id
		/// resolved from the repository with the id in the hypervisor data. If they differ or none
		/// was resolved, the hypervisor's id replaces the cache and the old and new ids are logged,
		/// and every node is stamped with that id.
		/// </summary>
		public override List<PhysicalNode> GetHostClusterList()
		{
            ManagementEndpoint me = new ManagementEndpoint(null, null, new List<string>());
				List<PhysicalNode> list = new List<PhysicalNode>();

                VSphereHypervisorServiceProvider hypervisor = (VSphereHypervisorServiceProvider)Hypervisor;
			    // Reading ManagementEndpointId here may trigger the repository lookup first; once
			    // the cache is overwritten, the getter returns the hypervisor's id without further
			    // lookups.
			    if (ManagementEndpointId == null || ManagementEndpointId != hypervisor.GetHypervisorData().ManagementEndpointId)
			    {
			        var previousManagementEndpointId = _managementEndpointId;
			        _managementEndpointId = hypervisor.GetHypervisorData().ManagementEndpointId;
                    Logs.WriteInfoFormatted(Resource.NewVCenterEndpointDetected, previousManagementEndpointId, ManagementEndpointId);
			    }
			    Collection<Host> computeResources = hypervisor.GetComputeResources(me);

			    foreach (Host host in computeResources)
				{
                    var physicalNode = new PhysicalNode()
                        {
                            Identity = host.Identity, 
                            Name = host.Name, 
                            ParentIdentity = host.ParentIdentity, 
                            IsCluster = host.IsCluster,
                            ManagementEndpointId = ManagementEndpointId,
                            DatacenterExternalReferenceId = host.DatacenterExternalReferenceId,
                            ExternalReferenceId = host.ExternalReferenceId
                        };
                    physicalNode.Type = host is Cluster ? PhysicalNodeType.Cluster : PhysicalNodeType.Host;
					list.Add(physicalNode);
				}

				return list;

		}

        /// <summary>
        /// Returns the endpoint details the hypervisor provider reports.
        /// </summary>
        public override Endpoint GetHypervisorData()
        {
            var me = new ManagementEndpoint(null, null, new List<string>());
            VSphereHypervisorServiceProvider hypervisor = (VSphereHypervisorServiceProvider)Hypervisor;
            return hypervisor.GetEndpoint(me);
        }

        /// <summary>
        /// Comes straight from the configuration section.
        /// </summary>
        public override string GetEndpointName()
        {
            return vsphereSection.ManagementEndpointName;
        }

        /// <summary>
        /// Builds a ping report with no nodes and stamps it with the configured endpoint name.
        /// </summary>
        public override PingReport ProcessPingReportOnFailure()
        {
            PingReport pingReport = base.ProcessPingReport(new List<PhysicalNode>());
            pingReport.EndpointName = vsphereSection.ManagementEndpointName;
            return pingReport;
        }

        /// <summary>
        /// Keeps track of management endpoint id for ManagementEndpointName
        /// </summary>
        private Guid? ManagementEndpointId
        {
            // Resolves the id once by endpoint name and caches it. A lookup error is logged as a
            // warning and swallowed, so the property returns null and the next read tries again.
            get
            {
                if (_managementEndpointId == null)
                {
                    if (_repositoryServiceProvider == null)
                    {
                        _repositoryServiceProvider = new RepositoryServiceProvider();
                    }

                    WellaNor.ManagementModel.ManagementEndpoint endpoint = null;
                    try
                    {
                        endpoint = _repositoryServiceProvider.GetManagementEndpoint(vsphereSection.ManagementEndpointName);
                    }
                    catch (Exception ex)
                    {
                        WellaNor.Common.Tracking.Logs.WriteWarningFormatted(Resource.ErrorRetrievingManagementEndpoint,vsphereSection.ManagementEndpointName, ex);
                    }

                    if (endpoint != null)
                    {
                        _managementEndpointId = endpoint.ManagementEndpointID;
                    }
                }
                
                return _managementEndpointId;
            }
        }

        #endregion

        /// <summary>
        /// Without pools it defers to the base class. With pools it adds datastore cluster details
        /// and SDRS automation settings, then writes storage, UUID, name, device id, fixed flag and
        /// size keys for each disk index. A disk on an SDRS-enabled cluster reports the cluster
        /// name as its storage; any other disk reports its datastore name, or its pool name when
        /// the datastore name is blank.
        /// </summary>
        protected override void AddDisksIdToWorkItemResponse(VSphereVirtualMachine machine, WorkItemResponse workItemResponse, IEnumerable<StoragePool> storagePools = null)
        {
            if (storagePools == null)
            {
                base.AddDisksIdToWorkItemResponse(machine, workItemResponse);
                return;
            }

            var helper = new VSphereStoragePoolHelper(storagePools);

            if (!string.IsNullOrWhiteSpace(machine.DatastoreClusterName))
            {
                workItemResponse.Properties["VirtualMachine.Storage.Cluster.Name"] = machine.DatastoreClusterName;
                // The cluster is found by case-insensitive name among the pools; automation
                // settings are added only when it is found.
                var sdrsCluster = (DatastoreCluster)storagePools.Where(s=>string.Equals(s.Name,machine.DatastoreClusterName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (sdrsCluster != null)
                {
                    AddSdrsAutomationSettingToWorkItemResponse(machine, workItemResponse, sdrsCluster, helper);
                }
            }

            if (!string.IsNullOrWhiteSpace(machine.DatastoreClusterExternalReferenceId))
            {
                workItemResponse.Properties["VirtualMachine.Storage.Cluster.ExternalReferenceId"] = machine.DatastoreClusterExternalReferenceId;
            }
            // Reassigned for each disk, so a disk outside any cluster gets null rather than the
            // previous disk's cluster.
            DatastoreCluster clusterInfo = null;

            for (int index = 0; index < machine.Disks.Count; ++index)
            {
                var disk = machine.Disks[index];

                var storageName = disk.StorageName;
                if (string.IsNullOrWhiteSpace(storageName))
                {
                    storageName = disk.StoragePoolName;
                }

                //Get the cluster info for this storage
                clusterInfo = helper.GetSdrsCluster(storageName);

                if (clusterInfo != null)
                {
                    workItemResponse.Properties[PropertyBagKeys.FormDiskStorageClusterNameKey(index)] = clusterInfo.Name;
                    workItemResponse.Properties[PropertyBagKeys.FormDiskStorageClusterExtrnalReferenceIdKey(index)] = clusterInfo.ExternalReferenceId;
                }

                //If a disk is on a data store cluster, then set it to the cluster name instead (since data store names for VMs part of datastore
                //cluster will be system generated)
                if (clusterInfo != null && helper.IsSdrsEnabled(machine, clusterInfo))
                {
                    workItemResponse.Properties[PropertyBagKeys.FormDiskStorageKey(index)] = clusterInfo.Name;
                }
                else
                {
                    workItemResponse.Properties[PropertyBagKeys.FormDiskStorageKey(index)] = storageName;
                }

                //Add disk specs
                workItemResponse.Properties[PropertyBagKeys.FormDiskUUIDKey(index)] = disk.Identity;
                workItemResponse.Properties[PropertyBagKeys.FormDiskNameKey(index)] = disk.Name;
                workItemResponse.Properties[PropertyBagKeys.FormDiskDeviceIDKey(index)] = disk.DeviceId;
                workItemResponse.Properties[PropertyBagKeys.FormDiskIsFixedKey(index)] = disk.IsFixed.ToString();
                // Integer division by 1024 three times truncates: 10737418240 bytes becomes 10,
                // and anything under 1073741824 bytes becomes 0.
                var sizeInMegaBytes = disk.SizeInBytes / 1024 / 1024 /1024;
                workItemResponse.Properties[PropertyBagKeys.FormDiskSizeKey(index)] = sizeInMegaBytes.ToString();
            }
        }

        /// <summary>
        /// The helper first fills the machine's automation fields from the cluster. The automation
        /// level is then always written, and the behavior is written only when it is not blank.
        /// </summary>
        private void AddSdrsAutomationSettingToWorkItemResponse(VSphereVirtualMachine machine, WorkItemResponse workItemResponse, DatastoreCluster cluster, VSphereStoragePoolHelper helper)
        {
            //Get the drs setting for this vm and add it to the workItemResponse
            helper.SetSdrsAutomationSettings(machine, cluster);
            workItemResponse.Properties["VirtualMachine.Storage.Cluster.Automation.Enabled"] = machine.DatastoreClusterAutomationLevel.ToString();
            if (!string.IsNullOrWhiteSpace(machine.DatastoreClusterAutomationBehavior))
            {
                workItemResponse.Properties["VirtualMachine.Storage.Cluster.Automation.Behavior"] = machine.DatastoreClusterAutomationBehavior;
            }
        }
	}
}
