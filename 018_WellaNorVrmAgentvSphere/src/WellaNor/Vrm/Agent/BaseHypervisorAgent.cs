using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using WellaNor.Common.BaseModel;
using WellaNor.Common.Tasks;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// A proxy agent for one kind of hypervisor. It turns each work item into a call on its
    /// hypervisor provider (Hypervisor) and answers with a work item response; it also collects
    /// state and inventory and reports the endpoint for the agent host.
    /// </summary>
    public abstract class BaseHypervisorAgent<TMachine, TDisk, TNetworkInterfaceCard> : IVRMProxyAgent
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>, new()
        where TDisk : Disk, new()
        where TNetworkInterfaceCard : NetworkInterfaceCard, new()
    {
        private const long BytesPerMegaByte = 1024 * 1024;
        private readonly Dictionary<string, string> arguments;
        private ulong workitemsProcessed;

        /// <param name="arguments">Values the host passes; work item properties of the same name win.</param>
        protected BaseHypervisorAgent(Dictionary<string, string> arguments)
        {
            this.arguments = arguments ?? new Dictionary<string, string>();
        }

        protected IHypervisor<TMachine, TDisk, TNetworkInterfaceCard> Hypervisor { get; set; }

        protected abstract MachineFactory<TMachine, TDisk, TNetworkInterfaceCard> CreateMachineFactory(PropertyBagHelper propertyBagHelper);

        #region IVRMAgent

        public virtual string AgentId
        {
            get
            {
                var core = CommonSettings.Core;
                return core == null ? Environment.MachineName : core.AgentName;
            }
        }

        public virtual bool CheckConfigurationSanity()
        {
            return Hypervisor != null && !string.IsNullOrEmpty(GetEndpointName());
        }

        public virtual void ReceiveConfiguration(Dictionary<string, object> configuration)
        {
            foreach (var entry in configuration)
            {
                arguments[entry.Key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            }
        }

        public virtual void AddResources(List<Resource> resources)
        {
            resources.Add(new Resource(ResourceNames.AgentName, AgentId));
            resources.Add(new Resource(ResourceNames.AgentType, ResourceValues.AgentTypes.Hypervisor));
        }

        /// <summary>
        /// Runs the work item's task. A failure is logged and answered with an unsuccessful
        /// response carrying its message.
        /// </summary>
        public WorkItemResponse ProcessWorkitem(WorkItem workItem)
        {
            var propertyBagHelper = new PropertyBagHelper(workItem, arguments);
            var task = (workItem.TaskType ?? string.Empty).Trim().ToLowerInvariant();
            Logs.WriteInfoFormatted("Processing [{0}] work item {1}", workItem.TaskType, workItem.WorkItemID);
            try
            {
                return ProcessWorkitem(workItem, task, propertyBagHelper);
            }
            catch (Exception e)
            {
                Logs.WriteException(string.Format(CultureInfo.InvariantCulture, "Error processing [{0}], error details: ", workItem.TaskType), e);
                var aggregate = e as AggregateException;
                var message = aggregate != null && aggregate.InnerException != null ? aggregate.InnerException.Message : e.Message;
                return CreateWorkItemResponse(workItem, false, message);
            }
            finally
            {
                workitemsProcessed++;
            }
        }

        #endregion

        #region IVRMProxyAgent

        /// <summary>
        /// Checks a state report against the machines the hypervisor has for the report's host or
        /// cluster: reported machines that are gone are marked missing, the power state is taken
        /// from the hypervisor, and machines the report does not list are added as rogue.
        /// </summary>
        public virtual StateReport ValidateStateReport(StateReport report)
        {
            var machines = Hypervisor.GetMachines(new ManagementEndpoint(report.HostOrClusterName, report.HostOrClusterName, new List<string>()))
                .Where(m => !m.IsTemplate).ToList();
            foreach (var instance in report.VirtualMachineStateReportList)
            {
                var machine = machines.FirstOrDefault(m => string.Equals(m.Name, instance.VirtualMachineName, StringComparison.OrdinalIgnoreCase));
                instance.Missing = machine == null;
                if (machine != null)
                {
                    instance.PowerState = machine.MachineState == MachineState.On ? PowerState.poweredOn
                        : machine.MachineState == MachineState.Off ? PowerState.poweredOff : PowerState.unknown;
                }
            }
            foreach (var machine in machines.Where(m => !report.VirtualMachineStateReportList.Any(i => string.Equals(i.VirtualMachineName, m.Name, StringComparison.OrdinalIgnoreCase))))
            {
                report.VirtualMachineStateReportList.Add(new StateReportInstance
                {
                    VirtualMachineName = machine.Name,
                    Rogue = true,
                    Memory = (int)(machine.MemoryInBytes / BytesPerMegaByte),
                    CPUCount = (int)machine.NumberOfProcessors,
                    TotalDiskSpace = machine.Disks.Sum(d => (long)d.SizeInBytes),
                    PowerState = machine.MachineState == MachineState.On ? PowerState.poweredOn : PowerState.poweredOff
                });
            }
            return report;
        }

        public virtual PingReport ProcessPingReport(List<PhysicalNode> hosts)
        {
            var resources = new List<Resource>();
            AddResources(resources);
            var report = new PingReport
            {
                AgentName = AgentId,
                AgentTypes = resources.Where(r => r.Name == ResourceNames.AgentType).Select(r => r.Value).ToList(),
                WorkitemsProcessed = workitemsProcessed
            };
            report.Nodes.AddRange(hosts);
            return report;
        }

        public virtual PingReport ProcessPingReportOnFailure()
        {
            return ProcessPingReport(new List<PhysicalNode>());
        }

        public virtual List<PhysicalNode> GetHostClusterList()
        {
            return Hypervisor.GetHosts(new ManagementEndpoint(GetEndpointName(), null, new List<string>()))
                .Select(h => new PhysicalNode
                {
                    Identity = h.Identity,
                    Name = h.Name,
                    ParentIdentity = h.ParentIdentity,
                    IsCluster = h.IsCluster,
                    ExternalReferenceId = h.ExternalReferenceId,
                    Type = h.IsCluster ? PhysicalNodeType.Cluster : PhysicalNodeType.Host
                }).ToList();
        }

        public virtual Endpoint GetHypervisorData()
        {
            return new Endpoint();
        }

        public virtual string GetEndpointName()
        {
            return null;
        }

        /// <summary>Whether the endpoint answers; the message says why not.</summary>
        public bool IsTargetAvailable(out Message response)
        {
            try
            {
                Hypervisor.Ping(new ManagementEndpoint(GetEndpointName(), null, new List<string>()));
                response = new Message { Status = MessageStatus.Success };
                return true;
            }
            catch (Exception e)
            {
                Logs.WriteException(string.Format(CultureInfo.InvariantCulture, "Endpoint {0} is not available", GetEndpointName()), e);
                response = new Message { Status = MessageStatus.Failure, Detail = e.Message };
                return false;
            }
        }

        #endregion

        #region tasks

        protected virtual WorkItemResponse ProcessWorkitem(WorkItem workItem, string task, PropertyBagHelper propertyBag)
        {
            switch (task)
            {
                case "clonevm":
                    return CloneVM(workItem, propertyBag);
                case "createvm":
                    return CreateVM(workItem, propertyBag);
                case "importovf":
                    return ImportOvf(workItem, propertyBag);
                case "reconfigurevm":
                    return ReconfigureVM(workItem, propertyBag);
                case "registermachine":
                    return RegisterMachine(workItem, propertyBag);
                case "destroyvm":
                    return DestroyVM(workItem, propertyBag);
                case "poweron":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.PowerOn(m));
                case "poweroff":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.PowerOff(m));
                case "shutdown":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.Shutdown(m));
                case "reboot":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.Reboot(m));
                case "reset":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.Restart(m));
                case "suspend":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.Suspend(m));
                case "installtools":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.InstallTools(m));
                case "ejectcd":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.EjectCD(m));
                case "updatedescription":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.UpdateDescription(m));
                case "updateowner":
                    return ExecuteMachineAction(workItem, propertyBag, m => Hypervisor.UpdateOwner(m));
                case "collectstate":
                    return CollectState(workItem, propertyBag);
                case "collectinventory":
                    return CollectInventory(workItem, propertyBag);
                case "collectperformance":
                    return CollectPerformance(workItem, propertyBag);
                case "testconnection":
                    return TestConnection(workItem, propertyBag);
                default:
                    return CreateWorkItemResponse(workItem, false,
                        string.Format(CultureInfo.InvariantCulture, "The task [{0}] is not supported by this agent.", workItem.TaskType));
            }
        }

        protected TMachine CreateMachineFromPropertyBag(PropertyBagHelper propertyBagHelper)
        {
            return CreateMachineFactory(propertyBagHelper).CreateMachine();
        }

        protected ManagementEndpoint GetManagementEndpoint(PropertyBagHelper propertyBagHelper)
        {
            return CreateMachineFactory(propertyBagHelper).CreateManagementEndpoint();
        }

        /// <summary>A template of the endpoint found by name.</summary>
        public virtual TMachine GetTemplateByName(ManagementEndpoint managementEndpoint, string name)
        {
            var template = Hypervisor.GetTemplates(managementEndpoint).FirstOrDefault(t => t.Name == name)
                ?? Hypervisor.GetMachines(managementEndpoint).FirstOrDefault(m => m.IsTemplate && m.Name == name);
            if (template == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Template {0} was not found on {1}.", name, managementEndpoint.Name));
            }
            return template;
        }

        protected virtual WorkItemResponse CloneVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            var templateName = propertyBagHelper.GetPropertyValue(PropertyBagKeys.TemplateName);
            var template = GetTemplateByName(machine.ManagementEndpoint, templateName);
            machine.Template = template;
            return Provision(workItem, propertyBagHelper, machine, templateName, () => Hypervisor.Clone(machine, template));
        }

        protected virtual WorkItemResponse CreateVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            return Provision(workItem, propertyBagHelper, machine, null, () => Hypervisor.Create(machine));
        }

        /// <summary>
        /// Creates the machine from an OVF or OVA package at the "EvteTo.Ovf.Url" address; the
        /// "EvteTo.Ovf.Configuration.*" properties fill the package's properties.
        /// </summary>
        protected virtual WorkItemResponse ImportOvf(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            var serverInfo = new OvfServerInfo
            {
                Url = new Uri(propertyBagHelper.GetRequiredPropertyValue(BaseAgentPropertyNames.OvfUrl)),
                TrustAllCerts = propertyBagHelper.GetPropertyValueBool(BaseAgentPropertyNames.OvfTrustAllCertificates),
                Thumbprint = propertyBagHelper.GetPropertyValue(BaseAgentPropertyNames.OvfThumbprint)
            };
            var userName = propertyBagHelper.GetPropertyValue(BaseAgentPropertyNames.OvfUserName);
            if (!string.IsNullOrEmpty(userName))
            {
                serverInfo.Credentials = new NetworkCredential(userName, propertyBagHelper.GetPropertyValue(BaseAgentPropertyNames.OvfPassword));
            }
            var properties = propertyBagHelper.GetPropertiesWithMatchingName("^" + BaseAgentPropertyNames.OvfConfigurationPrefix.Replace(".", "\\."))
                .ToDictionary(p => p.Key.Substring(BaseAgentPropertyNames.OvfConfigurationPrefix.Length), p => p.Value);
            return Provision(workItem, propertyBagHelper, machine, null, () => Hypervisor.ImportOvf(machine, serverInfo, properties));
        }

        /// <summary>
        /// Runs the creating call and answers with the new machine's identity, disks, storage and
        /// MAC addresses; a failure is reported as a build failure.
        /// </summary>
        protected WorkItemResponse Provision(WorkItem workItem, PropertyBagHelper propertyBagHelper, TMachine machine, string sourceImage, Func<string> create)
        {
            var reason = string.Empty;
            var success = true;
            try
            {
                machine.Identity = create();
            }
            catch (Exception e)
            {
                success = false;
                reason = e.Message;
                Logs.WriteException(string.Format(CultureInfo.InvariantCulture, "Error processing [{0}], error details: ", workItem.TaskType), e);
            }

            var response = CreateWorkItemResponse(workItem);
            if (string.IsNullOrEmpty(machine.Identity) || !success)
            {
                AddMachineBuildFailureToWorkItemResponse(response, reason);
                return response;
            }

            if (!string.IsNullOrEmpty(sourceImage))
            {
                response.Properties[PropertyBagKeys.CloneImageName] = sourceImage;
            }
            AddMachineGuidToWorkItemResponse(propertyBagHelper, response, machine);
            AddMachineExternalReferenceIdToWorkItemResponse(propertyBagHelper, response, machine);
            var pools = Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper));
            AddDisksIdToWorkItemResponse(machine, response, pools);
            AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response, pools);
            AddMacAddressesToWorkItemResponse(machine, response);
            return response;
        }

        protected virtual WorkItemResponse ReconfigureVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            Hypervisor.ReconfigureVm(machine);
            var response = CreateWorkItemResponse(workItem);
            var pools = Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper));
            AddDisksIdToWorkItemResponse(machine, response, pools);
            AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response, pools);
            AddMacAddressesToWorkItemResponse(machine, response);
            return response;
        }

        protected virtual WorkItemResponse RegisterMachine(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            Hypervisor.RegisterMachine(machine);
            var response = CreateWorkItemResponse(workItem);
            AddMachineGuidToWorkItemResponse(propertyBagHelper, response, machine);
            AddMachineExternalReferenceIdToWorkItemResponse(propertyBagHelper, response, machine);
            AddDisksIdToWorkItemResponse(machine, response, Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper)));
            AddMacAddressesToWorkItemResponse(machine, response);
            return response;
        }

        protected virtual WorkItemResponse DestroyVM(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var machine = CreateMachineFactory(propertyBagHelper).CreateMinimalMachine();
            Hypervisor.Delete(machine);
            var response = CreateWorkItemResponse(workItem);
            AddStoragePoolFreeSpaceToWorkItemResponse(propertyBagHelper, response);
            return response;
        }

        private WorkItemResponse ExecuteMachineAction(WorkItem workItem, PropertyBagHelper propertyBagHelper, Action<TMachine> action)
        {
            var machine = CreateMachineFromPropertyBag(propertyBagHelper);
            action(machine);
            return CreateWorkItemResponse(workItem);
        }

        protected virtual WorkItemResponse CollectState(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            return EnumerateHypervisorResources(new CollectState<TMachine, TDisk, TNetworkInterfaceCard>(GetManagementEndpoint(propertyBagHelper), Hypervisor), workItem, propertyBagHelper);
        }

        protected virtual WorkItemResponse CollectInventory(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            return EnumerateHypervisorResources(new CollectInventory<TMachine, TDisk, TNetworkInterfaceCard>(GetManagementEndpoint(propertyBagHelper), Hypervisor), workItem, propertyBagHelper);
        }

        /// <summary>The machines' performance samples, one object per machine with a value per counter.</summary>
        protected virtual WorkItemResponse CollectPerformance(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var managementEndpoint = GetManagementEndpoint(propertyBagHelper);
            var dataCollection = new DataCollection { Status = CollectionStatus.Success, ManagementEnpointName = managementEndpoint.Name };
            foreach (var metrics in Hypervisor.GetBasicMachinePerfMetrics(managementEndpoint))
            {
                var collectedObject = new CollectedObject(metrics.Identity, CollectedObjectType.VMPerformance);
                collectedObject.AddProperty(PropertyNames.Name, metrics.Name);
                foreach (var metric in metrics.PerfMetrics)
                {
                    collectedObject.AddProperty(metric.CounterName, metric.Value.ToString(CultureInfo.InvariantCulture));
                    collectedObject.AddProperty(PropertyNames.Timestamp, metric.TimeStamp.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
                }
                dataCollection.AddObject(collectedObject);
            }
            var response = CreateWorkItemResponse(workItem);
            response.Properties[PropertyBagKeys.AttachmentFile] = dataCollection.Serialize();
            return response;
        }

        public virtual WorkItemResponse TestConnection(WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            Hypervisor.Ping(GetManagementEndpoint(propertyBagHelper));
            return CreateWorkItemResponse(workItem);
        }

        /// <summary>
        /// Runs a collector and attaches its data collection to the response; a failed collection
        /// is still attached, with its status and message.
        /// </summary>
        protected WorkItemResponse EnumerateHypervisorResources(Collector<TMachine, TDisk, TNetworkInterfaceCard> collector, WorkItem workItem, PropertyBagHelper propertyBagHelper)
        {
            var response = CreateWorkItemResponse(workItem);
            try
            {
                collector.Collect();
            }
            catch (Exception e)
            {
                Logs.WriteException(string.Format(CultureInfo.InvariantCulture, "Error processing [{0}], error details: ", workItem.TaskType), e);
                collector.DataCollection.Status = e is WebException ? CollectionStatus.TargetNotReachable : CollectionStatus.Other;
                collector.DataCollection.Message = e.Message;
                response.Succeeded = false;
                response.Message = e.Message;
            }
            response.Properties[PropertyBagKeys.AttachmentFile] = collector.DataCollection.Serialize();
            return response;
        }

        #endregion

        #region responses

        protected WorkItemResponse CreateWorkItemResponse(WorkItem workItem)
        {
            return CreateWorkItemResponse(workItem, true, string.Empty);
        }

        protected WorkItemResponse CreateWorkItemResponse(WorkItem workItem, bool success, string message)
        {
            return CommonUtilities.BuildWorkitemResponse(workItem.WorkItemID, message, workItem.TaskType, success);
        }

        protected void AddMachineBuildFailureToWorkItemResponse(WorkItemResponse response, string reason)
        {
            response.Succeeded = false;
            response.Message = reason;
            response.Properties[PropertyBagKeys.VirtualMachineFailedToBuild] = bool.TrueString;
        }

        /// <summary>The machine's identity, and its BIOS GUID by which its guest agent knows it.</summary>
        protected void AddMachineGuidToWorkItemResponse(PropertyBagHelper propertyBagHelper, WorkItemResponse response, TMachine machine)
        {
            response.Properties[PropertyBagKeys.VirtualMachineIdentity] = machine.Identity;
            response.Properties[PropertyBagKeys.AgentIdentity] = machine.BiosGuid.ToString();
        }

        protected void AddMachineExternalReferenceIdToWorkItemResponse(PropertyBagHelper propertyBagHelper, WorkItemResponse response, TMachine machine)
        {
            response.Properties[BaseAgentPropertyNames.ExternalReferenceId] = machine.ExternalReferenceId;
        }

        /// <summary>Per disk: identity, name, device, storage, fixed flag and size in gigabytes.</summary>
        protected virtual void AddDisksIdToWorkItemResponse(TMachine machine, WorkItemResponse workItemResponse, IEnumerable<StoragePool> storagePools = null)
        {
            for (int index = 0; index < machine.Disks.Count; ++index)
            {
                var disk = machine.Disks[index];
                workItemResponse.Properties[PropertyBagKeys.FormDiskStorageKey(index)] = string.IsNullOrWhiteSpace(disk.StorageName) ? disk.StoragePoolName : disk.StorageName;
                workItemResponse.Properties[PropertyBagKeys.FormDiskUUIDKey(index)] = disk.Identity;
                workItemResponse.Properties[PropertyBagKeys.FormDiskNameKey(index)] = disk.Name;
                workItemResponse.Properties[PropertyBagKeys.FormDiskDeviceIDKey(index)] = disk.DeviceId;
                workItemResponse.Properties[PropertyBagKeys.FormDiskIsFixedKey(index)] = disk.IsFixed.ToString();
                workItemResponse.Properties[PropertyBagKeys.FormDiskSizeKey(index)] = (disk.SizeInBytes / 1024 / 1024 / 1024).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Free megabytes of each storage pool (and of the members of pool clusters), by name.</summary>
        private static Dictionary<string, long> GetFreeSpace(IEnumerable<StoragePool> storagePools)
        {
            var freeSpace = new Dictionary<string, long>();
            foreach (var pool in storagePools.Concat(storagePools.SelectMany(p => p.Children.Values)))
            {
                freeSpace[pool.Name] = (pool.Size - pool.Used) / BytesPerMegaByte;
            }
            return freeSpace;
        }

        /// <summary>Null when the storage pools cannot be read.</summary>
        protected Dictionary<string, long> GetStoragePoolFreeSpace(PropertyBagHelper propertyBagHelper)
        {
            try
            {
                return GetFreeSpace(Hypervisor.GetStoragePools(GetManagementEndpoint(propertyBagHelper)));
            }
            catch (Exception e)
            {
                Logs.WriteException("Cannot read the free space of the storage pools", e);
                return null;
            }
        }

        /// <summary>The free space of the machine's storage pool; all pools' free space is returned.</summary>
        protected Dictionary<string, long> AddStoragePoolFreeSpaceToWorkItemResponse(PropertyBagHelper propertyBagHelper, WorkItemResponse response, IEnumerable<StoragePool> storagePools = null)
        {
            var freeSpace = storagePools == null ? GetStoragePoolFreeSpace(propertyBagHelper) : GetFreeSpace(storagePools);
            long free;
            if (freeSpace != null && freeSpace.TryGetValue(propertyBagHelper.GetPropertyValue(PropertyBagKeys.StoragePoolName), out free))
            {
                response.Properties[PropertyBagKeys.StoragePoolFreeMegaBytes] = free.ToString(CultureInfo.InvariantCulture);
            }
            return freeSpace;
        }

        /// <summary>The free space of every storage the machine's disks are on, as "name:MB" pairs.</summary>
        protected void UpdateStoragesFreeMegaBytesUsedByVM(TMachine machine, PropertyBagHelper propertyBagHelper, WorkItemResponse response, Dictionary<string, long> freeSpace)
        {
            if (freeSpace == null)
            {
                return;
            }
            var storages = machine.Disks.Select(d => string.IsNullOrWhiteSpace(d.StorageName) ? d.StoragePoolName : d.StorageName)
                .Where(s => s != null && freeSpace.ContainsKey(s)).Distinct();
            response.Properties[PropertyBagKeys.UsedStoragesByVirtualMachineFreeMegaBytes] =
                string.Join(",", storages.Select(s => string.Format(CultureInfo.InvariantCulture, "{0}:{1}", s, freeSpace[s])));
        }

        protected void AddMacAddressesToWorkItemResponse(TMachine machine, WorkItemResponse response)
        {
            for (int index = 0; index < machine.NetworkInterfaceCards.Count; index++)
            {
                var macAddress = machine.NetworkInterfaceCards[index].MacAddress;
                if (macAddress != null && !string.IsNullOrEmpty(macAddress.Address))
                {
                    response.Properties[PropertyBagKeys.FormNetworkInterfaceCardMacAddressKey(index)] = macAddress.Address;
                }
            }
        }

        #endregion
    }
}
