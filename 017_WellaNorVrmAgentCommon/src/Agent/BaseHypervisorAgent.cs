/*
 * An abstract proxy agent, generic over the machine, disk and network card types, that turns work
 * items into calls on a hypervisor provider. The public ProcessWorkitem wraps each work item in a
 * PropertyBagHelper, lower-cases its task type and hands it to the protected ProcessWorkitem
 * switch. Each job there calls the Hypervisor property, which the derived agent must set before
 * any work item arrives, and fills a WorkItemResponse with property-bag keys. The constructor
 * arguments, the received configuration and an atomic work item counter are shared by AgentId, the
 * jobs and the ping report. ValidateStateReport reuses CollectState through a work item it builds
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WellaNor.Common.BaseModel;
using WellaNor.Common.Tasks;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// A proxy agent that runs work items against one kind of hypervisor. The derived agent gives
    /// the hypervisor provider and the machine factory; this class turns each work item into
    /// provider calls and the results into the work item response.
    /// </summary>
    public abstract class BaseHypervisorAgent<TMachine, TDisk, TNetworkInterfaceCard> : IVRMProxyAgent
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>, new()
        where TDisk : Disk, new()
        where TNetworkInterfaceCard : NetworkInterfaceCard, new()
    {
        /// <summary>
        /// 1,048,576 bytes; the gigabyte constant below is 1,073,741,824. Both divide with integer
        /// arithmetic, so a disk of 1.5 GB is reported as "1".
        /// </summary>
        private const ulong BytesInMegaByte = 1024ul * 1024ul;
        private const ulong BytesInGigaByte = 1024ul * BytesInMegaByte;

        /// <summary>
        /// Never null after construction. AgentId reads it, and every PropertyBagHelper built here
        /// receives it alongside the work item.
        /// </summary>
        private readonly Dictionary<string, string> _arguments;
        /// <summary>
        /// Replaced as a whole by ReceiveConfiguration and never null; only AgentId reads it, as a
        /// fallback for the agent name.
        /// </summary>
        private Dictionary<string, object> _configuration = new Dictionary<string, object>();
        /// <summary>
        /// Counts calls to the public ProcessWorkitem, failed ones included. It is updated only
        /// through Interlocked, so increments from simultaneous calls are not lost.
        /// </summary>
        private long _workitemsProcessed;

        /// <summary>
        /// A null argument dictionary becomes an empty one, so the lookups in AgentId need no null
        /// check.
        /// </summary>
        protected BaseHypervisorAgent(Dictionary<string, string> arguments)
        {
            _arguments = arguments ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// The provider every work item goes to; set by the derived agent's constructor.
        /// </summary>
        protected IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> Hypervisor { get; set; }

        /// <summary>
        /// Called anew for every job, so each factory sees only the property bag of the current
        /// work item.
        /// </summary>
        protected abstract MachineFactory<TMachine, TDisk, TNetworkInterfaceCard> CreateMachineFactory(PropertyBagHelper propertyBagHelper);

        #region IVRMAgent

        /// <summary>
        /// The "agentName" argument, else the name in the configuration received.
        /// </summary>
        public virtual string AgentId
        {
            get
            {
                string agentName;
                // A constructor argument wins over the received configuration. When neither holds
                // the key, AgentId is null and AddResources adds nothing.
                if (_arguments.TryGetValue("agentName", out agentName))
                {
                    return agentName;
                }
                object configuredName;
                return _configuration.TryGetValue("agentName", out configuredName) ? Convert.ToString(configuredName) : null;
            }
        }

        public virtual bool CheckConfigurationSanity()
        {
            // Only checks that the derived agent set the provider; the endpoint is not contacted.
            return Hypervisor != null;
        }

        public virtual void ReceiveConfiguration(Dictionary<string, object> Configuration)
        {
            // Replaces the previous configuration rather than merging into it; null becomes an
            // empty dictionary.
            _configuration = Configuration ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// The agent takes the tasks addressed to its name; derived agents add their type.
        /// </summary>
        public virtual void AddResources(List<Resource> resources)
        {
            if (!string.IsNullOrEmpty(AgentId))
            {
                resources.Add(new Resource(ResourceNames.AgentName, AgentId));
            }
        }

        /// <summary>
        /// Runs the work item; any failure is logged and answered with a failed response that
        /// carries the error message.
        /// </summary>
        public WorkItemResponse ProcessWorkitem(WorkItem workItem)
        {
            // Built outside the try, so an exception here reaches the caller unanswered, and the
            // finally block that counts the work item never runs.
            var propertyBagHelper = new PropertyBagHelper(workItem, _arguments);
            try
            {
                // The lower-cased name is what the switch matches: "PowerOn" becomes "poweron". A
                // null task type becomes "", which falls to the default case, and its
                // NotSupportedException is answered as a failed response.
                return ProcessWorkitem(workItem, (workItem.TaskType ?? string.Empty).ToLowerInvariant(), propertyBagHelper);
            }
            catch (Exception e)
            {
                // The log and the response show the task type as it was sent, not the lower-cased
                // form.
                Logs.WriteException(string.Format("Error processing [{0}], error details: ", workItem.TaskType), e);
                return CreateWorkItemResponse(workItem, false, e.Message);
            }
            finally
            {
                // Runs after both the answered and the failed path, so the ping report counts
                // every handled work item.
                Interlocked.Increment(ref _workitemsProcessed);
            }
        }

        #endregion

        #region Work item tasks

        /// <summary>
        /// Routes a task (lower case) to its job. Data collection takes the task names of
        /// DataCollectionTaskNames; machine actions take the names of the user actions.
        /// </summary>
        protected virtual WorkItemResponse ProcessWorkitem(WorkItem workItem, string task, PropertyBagHelper propertyBag)
        {
            // The task arrives lower-cased, so every case label, the DataCollectionTaskNames
            // constants included, must be lower case to ever match.
            switch (task)
            {
                case "createvm":
                    return CreateVM(workItem, propertyBag);
                case "clonevm":
                    return CloneVM(workItem, propertyBag);
                // "destroy" and "destroyvm" both end in Delete. "reset" goes to Restart and
                // "reboot" goes to Reboot, which are separate provider calls.
                case "destroy":
                case "destroyvm":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.Delete);
                case "poweron":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.PowerOn);
                case "poweroff":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.PowerOff);
                case "shutdown":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.Shutdown);
                case "reboot":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.Reboot);
                case "reset":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.Restart);
                case "suspend":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.Suspend);
                case "ejectcd":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.EjectCD);
                case "installtools":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.InstallTools);
                case "updatedescription":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.UpdateDescription);
                case "updateowner":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.UpdateOwner);
                case "registermachine":
                    return ExecuteMachineAction(workItem, propertyBag, Hypervisor.RegisterMachine);
                case "reconfigurevm":
                    return ReconfigureVM(workItem, propertyBag);
                // Each data collection job accepts the DataCollectionTaskNames name as well as the
                // older literal name.
                case DataCollectionTaskNames.Inventory:
                case "collectinventory":
                    return CollectInventory(workItem, propertyBag);
                case DataCollectionTaskNames.State:
                case "collectstate":
                    return CollectState(workItem, propertyBag);
                case DataCollectionTaskNames.Performance:
                    return CollectPerformance(workItem, propertyBag);
                case "testconnection":
                    return TestConnection(workItem, propertyBag);
                default:
                    throw new NotSupportedException(string.Format("Task type '{0}' is not supported by this agent.", workItem.TaskType));
            }
        }

        private WorkItemResponse ExecuteMachineAction(WorkItem workItem, PropertyBagHelper propertyBag, Action<TMachine> action)
        {
            // Actions get the minimal machine from the factory, not the full one built for create,
            // clone and reconfigure. The response is a plain success that carries no machine data.
            var machine = CreateMachineFactory(propertyBag).CreateMinimalMachine();
            action(machine);
            return CreateWorkItemResponse(workItem);
        }

        protected TMachine CreateMachineFromPropertyBag(PropertyBagHelper propertyBagHelper)
        {
            return CreateMachineFactory(propertyBagHelper).CreateMachine();
        }

        protected ManagementEndpoint GetManagementEndpoint(PropertyBagHelper propertyBagHelper)
        {
            return CreateMachineFactory(propertyBagHelper).CreateManagementEndpoint();
        }

        /// <summary>
        /// Builds the machine the work item describes and returns its identity, disks, MAC addresses
        /// and the free space left on its storage.
        /// </summary>
        protected virtual WorkItemResponse CreateVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            // Create returns the new machine's identity; ProvisionMachine stores it on the machine
            // and decides from it whether the build succeeded.
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            return ProvisionMachine(workItem, propertyBagHelper, machine, Hypervisor.Create);
        }

        /// <summary>
        /// Clones the template named by CloneFrom into the machine the work item describes.
        /// </summary>
        protected virtual WorkItemResponse CloneVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            var templateName = propertyBagHelper.GetRequiredPropertyValue(PropertyBagKeys.TemplateName);
            // The template is resolved before anything is built, so an unknown name fails the work
            // item through GetTemplateByName's ArgumentException.
            var template = GetTemplateByName(machine.ManagementEndpoint, templateName);

            // The lambda turns the two-argument Clone into the single-machine build step that
            // ProvisionMachine expects.
            var response = ProvisionMachine(workItem, propertyBagHelper, machine, m => Hypervisor.Clone(m, template));
            // Set on every returned response, including one that reports a build failure.
            response.Properties[PropertyBagKeys.CloneImageName] = templateName;
            return response;
        }

        /// <summary>
        /// Builds the machine; a machine that was created but failed afterwards is answered as a
        /// build failure that still names it, so it can be cleaned up.
        /// </summary>
        private WorkItemResponse ProvisionMachine(WorkItem workItem, PropertyBagHelper propertyBagHelper, TMachine machine, Func<TMachine, string> build)
        {
            // Starts as a success with an empty message; the failure paths below overwrite both.
            var response = CreateWorkItemResponse(workItem);
            try
            {
                // Identity is assigned here only when build returns. After a
                // PostBuildFailureException it can be set only if the provider set it on the
                // machine during the build, which is what the check below relies on.
                machine.Identity = build(machine);
            }
            catch (PostBuildFailureException e)
            {
                // Only this exception type is answered here. Any other exception reaches the
                // public ProcessWorkitem, whose failed response has no VirtualMachineFailedToBuild
                // flag.
                Logs.WriteException(string.Format("Error processing [{0}], error details: ", workItem.TaskType), e);
                AddMachineBuildFailureToWorkItemResponse(response, e.Message);
                if (!string.IsNullOrEmpty(machine.Identity))
                {
                    AddMachineGuidToWorkItemResponse(propertyBagHelper, response, machine);
                }
                return response;
            }

            // A build step that returns no identity without throwing is still a build failure,
            // with an empty message.
            if (string.IsNullOrEmpty(machine.Identity))
            {
                AddMachineBuildFailureToWorkItemResponse(response, string.Empty);
                return response;
            }

            // From here on an exception, for example from GetStoragePools, reaches the public
            // ProcessWorkitem. That response does not carry the identity written here.
            AddMachineGuidToWorkItemResponse(propertyBagHelper, response, machine);
            AddMachineExternalReferenceIdToWorkItemResponse(propertyBagHelper, response, machine);

            // The pools are read once and shared by the disk and free-space steps, so both see the
            // same snapshot.
            var pools = Hypervisor.GetStoragePools(machine.ManagementEndpoint);
            AddDisksIdToWorkItemResponse(machine, response, pools);
            AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response, pools);
            AddMacAddressesToWorkItemResponse(machine, response);
            return response;
        }

        /// <summary>
        /// Changes the machine to the work item's processors, memory, disks and network cards and
        /// answers with its disks, MAC addresses and the free space left on its storage.
        /// </summary>
        protected virtual WorkItemResponse ReconfigureVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            // Reconfigured before the pools are read, so the free space reported reflects the new
            // disks.
            Hypervisor.ReconfigureVm(machine);
            var response = CreateWorkItemResponse(workItem);
            var pools = Hypervisor.GetStoragePools(machine.ManagementEndpoint);
            AddDisksIdToWorkItemResponse(machine, response, pools);
            AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response, pools);
            AddMacAddressesToWorkItemResponse(machine, response);
            return response;
        }

        /// <summary>
        /// Throws ArgumentException when the endpoint has no template of that name.
        /// </summary>
        public virtual TMachine GetTemplateByName(ManagementEndpoint managementEndpoint, string name)
        {
            return Hypervisor.GetTemplates(managementEndpoint).GetItemByName(name);
        }

        protected virtual WorkItemResponse CollectInventory(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            // The collector reads the endpoint from the property bag; the data collection jobs
            // differ only in the collector type they build.
            var collector = new CollectInventory<TMachine, TDisk, TNetworkInterfaceCard>(GetManagementEndpoint(propertyBagHelper), Hypervisor);
            return EnumerateHypervisorResources(collector, workItem, propertyBagHelper);
        }

        protected virtual WorkItemResponse CollectState(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var collector = new CollectState<TMachine, TDisk, TNetworkInterfaceCard>(GetManagementEndpoint(propertyBagHelper), Hypervisor);
            return EnumerateHypervisorResources(collector, workItem, propertyBagHelper);
        }

        protected virtual WorkItemResponse CollectPerformance(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var collector = new CollectPerformance<TMachine, TDisk, TNetworkInterfaceCard>(GetManagementEndpoint(propertyBagHelper), Hypervisor);
            return EnumerateHypervisorResources(collector, workItem, propertyBagHelper);
        }

        /// <summary>
        /// Runs the collector and answers with the serialized data collection as the message and
        /// the attachment. A collection that fails is still sent, with status Other and the error
        /// as its message.
        /// </summary>
        protected WorkItemResponse EnumerateHypervisorResources(Collector<TMachine, TDisk, TNetworkInterfaceCard> collector, WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            try
            {
                // A failed collection never escapes this method, but an exception from Serialize
                // below still reaches the public ProcessWorkitem.
                collector.Collect();
            }
            catch (Exception e)
            {
                Logs.WriteException(string.Format("Data collection [{0}] failed for {1}: ", workItem.TaskType, collector.ManagementEndpoint.Name), e);
                collector.DataCollection.Status = CollectionStatus.Other;
                collector.DataCollection.Message = e.Message;
            }

            var dataCollection = collector.DataCollection;
            // Only status Success counts as success; Other or any other status is sent as a failed
            // response that still carries the serialized data.
            var response = CreateWorkItemResponse(workItem, dataCollection.Status == CollectionStatus.Success, dataCollection.Serialize());
            // The attachment holds the same serialized text as the message.
            response.Properties[PropertyBagKeys.AttachmentFile] = response.Message;
            return response;
        }

        /// <summary>
        /// Pings the endpoint the work item names.
        /// </summary>
        public virtual WorkItemResponse TestConnection(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            // A failed ping throws, and the public ProcessWorkitem turns that into a failed
            // response with the error message.
            Hypervisor.Ping(GetManagementEndpoint(propertyBagHelper));
            return CreateWorkItemResponse(workItem);
        }

        #endregion

        #region Responses

        protected WorkItemResponse CreateWorkItemResponse(WorkItem workItem)
        {
            return CreateWorkItemResponse(workItem, true, string.Empty);
        }

        protected WorkItemResponse CreateWorkItemResponse(WorkItem workItem, bool succeeded, string message)
        {
            // The base response comes from CommonUtilities; its Succeeded and Message are always
            // overwritten here.
            var response = CommonUtilities.BuildWorkitemResponse(workItem);
            response.Succeeded = succeeded;
            response.Message = message;
            return response;
        }

        protected void AddMachineBuildFailureToWorkItemResponse(WorkItemResponse response, string reason)
        {
            // Other properties already on the response, such as the clone image name, are kept.
            response.Succeeded = false;
            response.Message = reason;
            response.Properties[PropertyBagKeys.VirtualMachineFailedToBuild] = bool.TrueString;
        }

        protected void AddMachineGuidToWorkItemResponse(PropertyBagHelper propertyBagHelper, WorkItemResponse response, TMachine machine)
        {
            response.Properties[PropertyBagKeys.VirtualMachineIdentity] = machine.Identity;
            // The host and agent identities are written only when known: a non-empty parent
            // identity and a BIOS GUID that is not Guid.Empty.
            if (!string.IsNullOrEmpty(machine.ParentIdentity))
            {
                response.Properties[PropertyBagKeys.HostIdentity] = machine.ParentIdentity;
            }
            if (machine.BiosGuid != Guid.Empty)
            {
                // The BIOS GUID by which the machine's guest agent knows it.
                response.Properties[PropertyBagKeys.AgentIdentity] = machine.BiosGuid.ToString();
            }
        }

        protected void AddMachineExternalReferenceIdToWorkItemResponse(PropertyBagHelper propertyBagHelper, WorkItemResponse response, TMachine machine)
        {
            if (!string.IsNullOrEmpty(machine.ExternalReferenceId))
            {
                // Written under a literal key, and only when the provider filled the reference.
                response.Properties["VirtualMachine.Admin.ExternalReferenceId"] = machine.ExternalReferenceId;
            }
        }

        /// <summary>
        /// Per disk, in the machine's order: identity, name, storage and size in gigabytes.
        /// </summary>
        protected virtual void AddDisksIdToWorkItemResponse(TMachine machine, WorkItemResponse workItemResponse, IEnumerable<StoragePool> storagePools = null)
        {
            // Keys are numbered from 0 in the machine's own order, so disk 0 of Order() is always
            // index 0 in the response.
            var index = 0;
            foreach (var disk in machine.Order(machine.Disks))
            {
                workItemResponse.Properties[PropertyBagKeys.FormDiskUUIDKey(index)] = disk.Identity;
                workItemResponse.Properties[PropertyBagKeys.FormDiskNameKey(index)] = disk.Name;
                // The storage name is used when set; otherwise the disk's storage pool name is
                // used.
                workItemResponse.Properties[PropertyBagKeys.FormDiskStorageKey(index)] = string.IsNullOrEmpty(disk.StorageName) ? disk.StoragePoolName : disk.StorageName;
                workItemResponse.Properties[PropertyBagKeys.FormDiskSizeKey(index)] = (disk.SizeInBytes / BytesInGigaByte).ToString();
                index++;
            }
        }

        protected void AddMacAddressesToWorkItemResponse(TMachine machine, WorkItemResponse workItemResponse)
        {
            // The index advances even for a card without a MAC address, so indices match card
            // positions. With MACs on cards 0 and 2 only, keys 0 and 2 are written.
            var index = 0;
            foreach (var networkInterfaceCard in machine.Order(machine.NetworkInterfaceCards))
            {
                if (networkInterfaceCard.MacAddress != null && !string.IsNullOrEmpty(networkInterfaceCard.MacAddress.Address))
                {
                    workItemResponse.Properties[PropertyBagKeys.FormNetworkInterfaceCardMacAddressKey(index)] = networkInterfaceCard.MacAddress.Address;
                }
                index++;
            }
        }

        /// <summary>
        /// Free megabytes of every storage pool of the endpoint, by pool name; null when the
        /// storage pools cannot be read.
        /// </summary>
        protected Dictionary<string, long> GetStoragePoolFreeSpace(PropertyBagHelper propertyBagHelper)
        {
            try
            {
                return GetStoragePoolFreeSpace(Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper)));
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into null, which
                // UpdateStoragesFreeMegaBytesUsedByVM treats as nothing to write.
                Logs.WriteException("Cannot read the free space of the storage pools", e);
                return null;
            }
        }

        private static Dictionary<string, long> GetStoragePoolFreeSpace(IEnumerable<StoragePool> storagePools)
        {
            var freeSpace = new Dictionary<string, long>();
            // Covers the given pools and their direct children, one level deep only. The indexer
            // lets a later pool of the same name overwrite an earlier one. Example: 5,368,709,120
            // free bytes gives 5120.
            foreach (var storagePool in storagePools.Concat(storagePools.SelectMany(p => p.Children.Values)))
            {
                freeSpace[storagePool.Name] = storagePool.FreeSpace / (long)BytesInMegaByte;
            }
            return freeSpace;
        }

        protected Dictionary<string, long> AddStoragePoolFreeSpaceToWorkItemResponse(PropertyBagHelper propertyBagHelper, WorkItemResponse response)
        {
            // Reads the pools from the endpoint again instead of reusing a list the caller may
            // already hold.
            return AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response, Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper)));
        }

        /// <summary>
        /// Writes the free megabytes left on the machine's storage pool (VirtualMachine.Storage.Name)
        /// and returns the free space of every pool.
        /// </summary>
        protected Dictionary<string, long> AddStoragePoolFreeSpaceToWorkItemResponse(PropertyBagHelper propertyBagHelper, WorkItemResponse response, IEnumerable<StoragePool> storagePools)
        {
            var freeSpace = GetStoragePoolFreeSpace(storagePools);
            // A null pool name would make TryGetValue throw ArgumentNullException; an unknown name
            // simply writes nothing.
            var storagePoolName = propertyBagHelper.GetPropertyValue(PropertyBagKeys.StoragePoolName);
            long free;
            if (freeSpace.TryGetValue(storagePoolName, out free))
            {
                response.Properties[PropertyBagKeys.StoragePoolFreeMegaBytes] = free.ToString();
            }
            return freeSpace;
        }

        /// <summary>The free space of every storage the machine's disks are on, as "name:MB" pairs.</summary>
        protected void UpdateStoragesFreeMegaBytesUsedByVM(TMachine machine, PropertyBagHelper propertyBagHelper, WorkItemResponse response, Dictionary<string, long> freeSpace)
        {
            // Null is what GetStoragePoolFreeSpace returns when the pools could not be read.
            if (freeSpace == null)
            {
                return;
            }
            // Disks on "ds1", "ds1" and "ds2" with 100 and 250 MB free give "ds1:100,ds2:250".
            // Storages missing from the dictionary are dropped, and with none left an empty string
            // is written.
            var storages = machine.Disks.Select(d => string.IsNullOrWhiteSpace(d.StorageName) ? d.StoragePoolName : d.StorageName)
                .Where(s => s != null && freeSpace.ContainsKey(s)).Distinct();
            response.Properties[PropertyBagKeys.UsedStoragesByVirtualMachineFreeMegaBytes] =
                string.Join(",", storages.Select(s => string.Format("{0}:{1}", s, freeSpace[s])));
        }

        #endregion

        #region IVRMProxyAgent

        /// <summary>
        /// The manager's view of a host or cluster checked against the hypervisor: the node's machines
        /// as the agent's state work item for that node reads them, and those of the manager's view
        /// that the node no longer has, marked missing.
        /// </summary>
        public virtual StateReport ValidateStateReport(StateReport report)
        {
            // Single throws unless exactly one node has that name. The base GetHostClusterList is
            // empty, so this needs a derived agent that overrides it.
            var node = GetHostClusterList().Single(n => n.Name == report.HostOrClusterName);
            // A work item built here with a fresh id and the state task, holding only the endpoint
            // name and the node identity.
            var workItem = new WorkItem { WorkItemID = Guid.NewGuid(), TaskType = DataCollectionTaskNames.State };
            workItem.Properties[PropertyBagKeys.ManagementEndpointName] = GetEndpointName();
            workItem.Properties[PropertyBagKeys.ManagementEndpointIdentity] = node.Identity;
            // Called directly, not through ProcessWorkitem, so it is not counted. Collector
            // failures come back as an unsuccessful response rather than an exception.
            var response = CollectState(workItem, new PropertyBagHelper(workItem, _arguments));
            if (!response.Succeeded)
            {
                throw new InvalidOperationException(string.Format("State of {0} failed: {1}", node.Name, response.Message));
            }
            // Only virtual machine children are kept. An ID that is not a GUID makes new Guid
            // throw, and a state other than "On" or "Off" becomes unknown.
            var machines = DataCollection.Deserialize(response.Message).Children.Where(o => o.Type == CollectedObjectType.VirtualMachine)
                .Select(o => new StateReportInstance
                {
                    VirtualMachineName = o[PropertyNames.Name],
                    VirtualMachineUUID = new Guid(o.ID),
                    PowerState = o[PropertyNames.State] == "On" ? PowerState.poweredOn : o[PropertyNames.State] == "Off" ? PowerState.poweredOff : PowerState.unknown,
                    PhysicalMachineLocation = node.Name,
                    SetPhysicalMachineSpecified = true
                }).ToList();
            // Matched by UUID. The missing entries are the objects of the incoming report, so that
            // report is changed as well as copied into the result.
            foreach (var missing in report.VirtualMachineStateReportList.Where(m => machines.All(h => h.VirtualMachineUUID != m.VirtualMachineUUID)))
            {
                missing.Missing = true;
                machines.Add(missing);
            }
            return new StateReport { HostOrClusterName = node.Name, VirtualMachineStateReportList = machines };
        }

        /// <summary>
        /// The agent's name, type(s), work item count and the nodes it serves.
        /// </summary>
        public virtual PingReport ProcessPingReport(List<PhysicalNode> hosts)
        {
            var resources = new List<Resource>();
            // Only resources named AgentType become AgentTypes. The base AddResources adds just
            // the agent name, so that list stays empty unless a derived agent adds types.
            AddResources(resources);

            var pingReport = new PingReport
            {
                AgentName = AgentId,
                WorkitemsProcessed = (ulong)Interlocked.Read(ref _workitemsProcessed),
                AgentTypes = resources.Where(r => r.Name == ResourceNames.AgentType).Select(r => r.Value).ToList(),
                EndpointName = GetEndpointName(),
                Endpoint = GetHypervisorData()
            };
            // The nodes are passed through unchecked; the failure variant passes an empty list.
            pingReport.Nodes.AddRange(hosts);
            return pingReport;
        }

        public virtual PingReport ProcessPingReportOnFailure()
        {
            return ProcessPingReport(new List<PhysicalNode>());
        }

        /// <summary>
        /// The hosts and clusters the agent serves; an agent whose endpoint comes with each work
        /// item knows none by itself.
        /// </summary>
        public virtual List<PhysicalNode> GetHostClusterList()
        {
            // Default for agents that learn their endpoint from each work item.
            return new List<PhysicalNode>();
        }

        public virtual Endpoint GetHypervisorData()
        {
            return new Endpoint();
        }

        public virtual string GetEndpointName()
        {
            return null;
        }

        public virtual bool IsTargetAvailable(out Message Response)
        {
            // The base agent always reports the target as available and sends no message.
            Response = null;
            return true;
        }

        #endregion
    }
}
