/*
 * Gathers the virtual machines under one vSphere compute resource and turns each into a
 * VSphereVirtualMachine held in Machines. ExecuteImpl resolves the endpoint's inventory path to a
 * managed object, fetches a fixed set of properties for every machine beneath it, and hands each
 * machine's property set to a callback. The callback skips machines still in a transient state and
 * machines owned by the excluded extension, then builds a model through
 * CreateVirtualMachineFromProperties, whose setters read the property dictionary and the hardware
 * device list. Power and creation timestamps are queried from the event manager on background
 * tasks, and ExecuteImpl waits for all of them before returning.
 */
namespace WellaNor.Vrm.Agent.vSphere {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Threading.Tasks;

	using WellaNor.Common;
	using WellaNor.ManagementModel;
	using WellaNor.EvteToModel;
	using WellaNor.Repository.Tracking;

	using EvteTo.vSphere;

	using Evteto.VSphereInterface;

	internal class VSphereGetMachinesRequest<TRequestData> : VSphereQueryRequest<TRequestData>
		where TRequestData : VSphereGetMachinesRequestData
	{
		/// <summary>
		/// Matched as a prefix in IsCollectMachine, so any extension key beginning with this text
		/// also excludes the machine.
		/// </summary>
		private const string SRM_EXTENSION = "com.evteto.vcDr";
		/// <summary>
		/// Filled during ExecuteImpl, while timestamp tasks may still be writing to the machines it
		/// holds; only complete once ExecuteImpl returns.
		/// </summary>
		public ManagementObjectCollection<VSphereVirtualMachine> Machines
		{
			get { return _machines; }
		}

		private readonly ManagementObjectCollection<VSphereVirtualMachine> _machines =
			new ManagementObjectCollection<VSphereVirtualMachine>();

		/// <summary>
		/// Caches datastore reference value to datastore identity for this request, so every disk
		/// on the same datastore costs one remote lookup. Empty or null identities are cached too,
		/// so an unknown datastore is looked up once but warned about for every disk on it.
		/// </summary>
		private Dictionary<string, string> datastoreIdentities = new Dictionary<string, string>();

		public VSphereGetMachinesRequest(
			TRequestData requestData,
			VSphereHypervisorData hypervisorData,
			VSphereServer vsphereServer)
			: base(requestData, hypervisorData, vsphereServer)
		{
		}

		/// <summary>
		/// The cast assumes the key is present; ExecuteImpl only builds machines whose property set
		/// passed IsMachineReadyForDataCollection, which checks for this key.
		/// </summary>
		protected bool IsTemplate(Dictionary<string, object> properties)
		{
			return (bool)properties[ManagedObjectProperty.VirtualMachine.IsTemplate.Path];
		}

		private VirtualHardware GetVirtualHardware(Dictionary<string, object> properties)
		{
			return (VirtualHardware)properties[ManagedObjectProperty.VirtualMachine.Hardware.Path];
		}

		/// <summary>
		/// Returns false when the machine has no managing-extension property. With matchPrefix
		/// false the comparison is exact and ordinal; with true, an extension such as the SRM key
		/// followed by any suffix still matches.
		/// </summary>
		private bool IsManagedByExtension(Dictionary<string, object> properties, string extensionName, bool matchPrefix)
		{
			if (properties.ContainsKey(ManagedObjectProperty.VirtualMachine.ManagedByExtension.Path))
			{
				var managedByExtension = (string)properties[ManagedObjectProperty.VirtualMachine.ManagedByExtension.Path];
				if (!matchPrefix)
				{
					return managedByExtension.Equals(extensionName);
				}
				return managedByExtension.StartsWith(extensionName);
			}
			return false;
		}

		/// <summary>
		/// Virtual so subclasses can change which machines are kept; the default keeps every
		/// machine not managed by an extension starting with SRM_EXTENSION.
		/// </summary>
		protected virtual bool IsCollectMachine(Dictionary<string, object> properties)
		{
			return !IsManagedByExtension(properties, SRM_EXTENSION, true);
		}

		private string GetVirtualMachineDescription(Dictionary<string, object> properties)
		{
			if (!properties.ContainsKey(ManagedObjectProperty.VirtualMachine.Description.Path))
			{
				return string.Empty;
			}
			return (string)properties[ManagedObjectProperty.VirtualMachine.Description.Path];
		}

		/// <summary>
		/// Every machine gets the management endpoint's identity as its parent, whatever the
		/// properties contain.
		/// </summary>
		private void SetParentIdentity(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			machine.ParentIdentity = RequestData.ManagementEndpoint.Identity;
		}

		private void SetBiosGuid(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			// Throws if the BIOS GUID property is absent or not a valid GUID string; the caller's
			// catch then drops the whole machine.
			machine.BiosGuid = new Guid((string)properties[ManagedObjectProperty.VirtualMachine.BiosGuid.Path]);
		}

		/// <summary>
		/// Identity comes from the backing type: the uuid for flat and sparse disks, "RDM-" plus
		/// the LUN uuid for raw mappings, and the backing file name whenever that leaves it empty.
		/// For raw mappings the size is forced to 0.
		/// </summary>
		private void SetVirtualDiskIdentity(VSphereVirtualMachine machine, VSphereDisk disk, VirtualDeviceFileBackingInfo backingInfo)
		{

			if (backingInfo is VirtualDiskFlatVer2BackingInfo)
			{
				disk.Identity = ((VirtualDiskFlatVer2BackingInfo)backingInfo).uuid;
				bool isThinProvisioned = ((VirtualDiskFlatVer2BackingInfo)backingInfo).thinProvisioned;
				// The first flat disk fixes the machine-wide thin-provision flag; later flat disks
				// only compare against it. With disks thin, thick, thin the flag stays true and
				// the second disk produces one info message.
				if (machine.IsThinProvision == null)
				{
					machine.IsThinProvision = isThinProvisioned;
				}
				if (machine.IsThinProvision != isThinProvisioned)
				{
					var message = string.Format(Resource.MachineDiskThinProvisionMismatchTemplate,
						machine.Name, machine.IsThinProvision, disk.Identity, isThinProvisioned);

					Logs.WriteInfo(message);
				}
			}
			else if (backingInfo is VirtualDiskSparseVer2BackingInfo)
			{
				disk.Identity = ((VirtualDiskSparseVer2BackingInfo)backingInfo).uuid;
			}
			else if (backingInfo is VirtualDiskRawDiskMappingVer1BackingInfo)
			{
				disk.SizeInBytes = 0;
				disk.Identity = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "RDM-", ((VirtualDiskRawDiskMappingVer1BackingInfo)backingInfo).lunUuid);
			}
			if (string.IsNullOrEmpty(disk.Identity))
			{
				disk.Identity = backingInfo.fileName;
			}
		}

		/// <summary>
		/// Returns false, so the disk is not added, when the backing has no datastore or the
		/// datastore's identity cannot be found. Storage pool name is taken from the bracketed
		/// datastore part of the file path, independently of the identity lookup.
		/// </summary>
		private bool SetVirtualDiskDataStore(VSphereDisk disk, VirtualDeviceFileBackingInfo backingInfo)
		{

			if (backingInfo.datastore == null)
			{
				return false;
			}

			disk.StoragePoolName = VSphereDisk.GetDataStoreFromFullyQualifiedPath(backingInfo.fileName);
			string datastoreIdentity;
			if (!datastoreIdentities.TryGetValue(backingInfo.datastore.Value, out datastoreIdentity))
			{
				datastoreIdentity = GetManagedObjectReferencePropertyOrDefault<string>(backingInfo.datastore, ManagedObjectProperty.Datastore.Identity.Path);
				datastoreIdentities.Add(backingInfo.datastore.Value, datastoreIdentity);
			}

			if (string.IsNullOrEmpty(datastoreIdentity))
			{
				Logs.WriteWarningFormatted(Resource.CannotFindDataStore, backingInfo.datastore.Value);
				return false;
			}
			disk.ParentIdentity = datastoreIdentity;

			return true;
		}

		/// <summary>
		/// Only file-backed disks that also resolve to a datastore succeed; their path, identity,
		/// name and description are filled, with the device label replacing the placeholder "diskN"
		/// name.
		/// </summary>
		private bool SetVirtualDiskProperties(VSphereVirtualMachine machine, VSphereDisk disk, VirtualDisk device)
		{
			if (device.backing is VirtualDeviceFileBackingInfo)
			{
				VirtualDeviceFileBackingInfo backingInfo = (VirtualDeviceFileBackingInfo)device.backing;
				disk.Path = backingInfo.fileName;

				SetVirtualDiskIdentity(machine, disk, backingInfo);
				if (SetVirtualDiskDataStore(disk, backingInfo))
				{
					Description deviceInfo = device.deviceInfo;
					disk.Name = deviceInfo.label;
					disk.Description = deviceInfo.summary;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds one VSphereDisk per virtual disk device. A failure on one disk is logged and the
		/// loop goes on, so a machine can end up with fewer disks than devices.
		/// </summary>
		private void SetVirtualDisks(VSphereVirtualMachine machine, VirtualHardware hardware)
		{
			int diskCount = 0;
			foreach (var device in CollectDevices<VirtualDisk>(hardware.device))
			{
				try
				{
					// Size converts KB to bytes, e.g. capacityInKB 1048576 gives 1073741824 bytes.
					// The counter advances for every disk that reaches this initializer, including
					// disks later dropped.
					var disk = new VSphereDisk
					{
						BootableType = BootableType.NonBootable,
						Mode = DiskMode.Persistent,
						Name = string.Format("disk{0}", diskCount++),
						SizeInBytes = (ulong)(device.capacityInKB * 1024),
						DeviceId = VSphereDisk.GetDiskDeviceID(device, machine.Name)
					};
					// IsFixed is true when the backing has a parent; backings of other types leave
					// IsFixed at its default.
					if (device.backing is VirtualDiskFlatVer2BackingInfo)
					{
						disk.IsFixed = ((VirtualDiskFlatVer2BackingInfo)device.backing).parent != null;
					}
					else if (device.backing is VirtualDiskSparseVer2BackingInfo)
					{
						disk.IsFixed = ((VirtualDiskSparseVer2BackingInfo)device.backing).parent != null;
					}

					if (SetVirtualDiskProperties(machine, disk, device))
					{
						machine.Disks.Add(disk);
					}
				}
				catch (Exception ex)
				{
					var message = string.Format(Resource.CannotCollectDiskInformationTemplate, machine.Name);
					Logs.WriteError(message);
					Logs.WriteException(ex);
				}
			}
		}

		/// <summary>
		/// Only the first SCSI controller decides the type. No controller gives none; a controller
		/// of a type not listed below leaves the existing value unchanged.
		/// </summary>
		private void SetVirtualDiskAdapterType(VSphereVirtualMachine machine, VirtualHardware hardware)
		{
			var controller = CollectDevices<VirtualSCSIController>(hardware.device).FirstOrDefault();
			if (controller == null)
			{
				machine.VirtualDiskAdapterType = VirtualDiskAdapterType.none;
				return;
			}
			if (controller is VirtualLsiLogicController)
			{
				machine.VirtualDiskAdapterType = VirtualDiskAdapterType.lsiLogic;
				return;
			}
			if (controller is VirtualBusLogicController)
			{
				machine.VirtualDiskAdapterType = VirtualDiskAdapterType.busLogic;
				return;
			}
			if (controller is VirtualLsiLogicSASController)
			{
				machine.VirtualDiskAdapterType = VirtualDiskAdapterType.lsiLogicSas;
				return;
			}
			if (controller is ParaVirtualSCSIController)
			{
				machine.VirtualDiskAdapterType = VirtualDiskAdapterType.pvscsi;
				return;
			}
		}

		/// <summary>
		/// A drive is recorded only when it has a backing. Only ISO backings fill details, and only
		/// when the drive starts connected; other backings add an empty CdRom.
		/// </summary>
		private void SetVirtualCDRoms(VSphereVirtualMachine machine, VirtualHardware hardware)
		{
			foreach (var device in CollectDevices<VirtualCdrom>(hardware.device))
			{
				var cdRom = new CdRom();
				if (device.backing != null)
				{
					if (device.backing is VirtualCdromIsoBackingInfo)
					{
						var backingInfo = (VirtualCdromIsoBackingInfo)device.backing;
						cdRom.IsCdInserted = device.connectable.startConnected;
						if (device.connectable.startConnected)
						{
							cdRom.IsoImageName = backingInfo.fileName;
							// Takes the text after the opening bracket of a path such as "[ds1]
							// iso/x.iso" as the storage pool name.
							cdRom.StoragePoolName = backingInfo.fileName.Substring(
								backingInfo.fileName.IndexOf("[") + 1,
								backingInfo.fileName.IndexOf("]") - 1);
						}
					}

					machine.CdRoms.Add(cdRom);
				}
			}
		}

		/// <summary>
		/// Only the first Ethernet card decides the type. With no card the type becomes Vlance and
		/// none of the later checks match; a card of an unlisted type leaves the value unchanged.
		/// </summary>
		private void SetNetworkAdatperType(VSphereVirtualMachine machine, VirtualHardware hardware)
		{
			var nic = CollectDevices<VirtualEthernetCard>(hardware.device).FirstOrDefault();
			if (nic == null)
			{
				machine.NetworkAdapterType = EvteToNetworkAdapterType.Vlance;
			}
			if (nic is VirtualE1000)
			{
				machine.NetworkAdapterType = EvteToNetworkAdapterType.E1000;
				return;
			}
			if (nic is VirtualVmxnet3)
			{
				machine.NetworkAdapterType = EvteToNetworkAdapterType.VMXNET3;
				return;
			}
			if (nic is VirtualVmxnet2)
			{
				machine.NetworkAdapterType = EvteToNetworkAdapterType.VMXNET2;
				return;
			}
			// Tested last because in the vSphere API the Vmxnet2 and Vmxnet3 types derive from
			// VirtualVmxnet; testing it earlier would report them as plain VMXNET.
			if (nic is VirtualVmxnet)
			{
				machine.NetworkAdapterType = EvteToNetworkAdapterType.VMXNET;
				return;
			}
		}

		/// <summary>
		/// Called only for non-templates; stores the datastore part of the path to the machine's
		/// configuration file.
		/// </summary>
		private void SetVMStorageName(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			var filesInfo = (VirtualMachineFileInfo)properties[ManagedObjectProperty.VirtualMachine.Files.Path];
			machine.VMStoragePath = VSphereDisk.GetDataStoreFromFullyQualifiedPath(filesInfo.vmPathName);
		}

		/// <summary>
		/// Off, on and suspended map directly; any other power state becomes Other.
		/// </summary>
		private void SetMachineState(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			switch ((VirtualMachinePowerState)properties[ManagedObjectProperty.VirtualMachine.MachineState.Path])
			{
				case VirtualMachinePowerState.poweredOff:
					machine.MachineState = MachineState.Off;
					break;

				case VirtualMachinePowerState.poweredOn:
					machine.MachineState = MachineState.On;
					break;

				case VirtualMachinePowerState.suspended:
					machine.MachineState = MachineState.Paused;
					break;

				default:
					machine.MachineState = MachineState.Other;
					break;
			}
		}

		/// <summary>
		/// A missing values property gives an empty array, so every defined field then reads as an
		/// empty string.
		/// </summary>
		private CustomFieldValue[] GetCustomFieldValues(Dictionary<string, object> properties)
		{
			if (!properties.ContainsKey(ManagedObjectProperty.VirtualMachine.CustomPropertyValues.Path))
			{
				return new CustomFieldValue[0];
			}
			return (CustomFieldValue[])properties[ManagedObjectProperty.VirtualMachine.CustomPropertyValues.Path];
		}

		/// <summary>
		/// Adds one entry per custom field definition, keyed by the definition's name. A value is
		/// used only when one with the same key exists and is a string value; anything else becomes
		/// an empty string.
		/// </summary>
		private void SetCustomProperties(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			if (properties.ContainsKey(ManagedObjectProperty.VirtualMachine.CustomPropertyNames.Path))
			{
				var customValues = GetCustomFieldValues(properties);
				var definitions = (CustomFieldDef[])properties[ManagedObjectProperty.VirtualMachine.CustomPropertyNames.Path];
				foreach (var definition in definitions)
				{
					var fieldValue = customValues.FirstOrDefault(x => x.key == definition.key) as CustomFieldStringValue;
					var value = fieldValue == null ? string.Empty : fieldValue.value;
					machine.CustomProperties.Add(definition.name, value);
				}
			}
		}

		/// <summary>
		/// Falls back to the machine name when the endpoint property is missing, null or empty, so
		/// the name must already be set (it comes from the constructor).
		/// </summary>
		private void SetEndpoint(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			if (properties.ContainsKey(ManagedObjectProperty.VirtualMachine.Endpoint.Path))
			{
				machine.Endpoint = (string)properties[ManagedObjectProperty.VirtualMachine.Endpoint.Path];
			}
			if (string.IsNullOrEmpty(machine.Endpoint))
			{
				machine.Endpoint = machine.Name;
			}
		}

		/// <summary>
		/// Queries the event manager for this machine only, without child entities, and needs
		/// ExternalReferenceId already set. Runs on a background task started by ExecuteImpl,
		/// through the retry wrapper.
		/// </summary>
		private void SetPowerEventTimeStamps(VSphereVirtualMachine machine)
		{

			Event[] events = RetryRequestWrapper.Execute(() =>
				VimService.QueryEvents(ServiceContent.eventManager, new EventFilterSpec
				{
					entity = new EventFilterSpecByEntity
					{
						entity = new ManagedObjectReference
						{
							type = ManagedObjectType.VirtualMachine.ToTypeString(),
							Value = machine.ExternalReferenceId
						},
						recursion = EventFilterSpecRecursionOption.self
					},
					type = new[]
					{
						// Handle events from creation date set
						"VmCreatedEvent",
						"VmClonedEvent",
						"VmDeployedEvent",
						
						// Handle events from power
						"VmPoweredOffEvent",
						"VmPoweredOnEvent",
						"DrsVmPoweredOnEvent"
					}
				}));

			foreach (var evt in events)
			{
				if (evt == null)
				{
					continue;
				}

				// Creation events overwrite CreatedDate each time, so when several are returned
				// the last one in the returned order wins.
				if (evt is VmCreatedEvent || evt is VmClonedEvent || evt is VmDeployedEvent)
				{
					machine.CreatedDate = evt.createdTime;
					continue;
				}
				if (evt is VmPoweredOffEvent)
				{
					// Only set if there is no date yet or the date is older
					if (machine.LastPowerOffDate == null || machine.LastPowerOffDate < evt.createdTime)
					{
						machine.LastPowerOffDate = evt.createdTime;
					}
					continue;
				}
				if (evt is VmPoweredOnEvent || evt is DrsVmPoweredOnEvent)
				{
					// Only set if there is no date yet or the date is older
					if (machine.LastPowerOnDate == null || machine.LastPowerOnDate < evt.createdTime)
					{
						machine.LastPowerOnDate = evt.createdTime;
					}
					continue;
				}
			}
		}

		private void SetHardwareVersion(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			if (properties.ContainsKey(ManagedObjectProperty.VirtualMachine.HardwareVersion.Path))
			{
				machine.HardwareVersion = (string)properties[ManagedObjectProperty.VirtualMachine.HardwareVersion.Path];
			}
		}

		/// <summary>
		/// Reads the owner from custom properties, so it must run after SetCustomProperties.
		/// </summary>
		private void SetMachineOwner(VSphereVirtualMachine machine)
		{
			if (machine.CustomProperties.ContainsKey(VrmCustomProperties.Owner))
			{
				machine.Owner = machine.CustomProperties[VrmCustomProperties.Owner];
			}
		}

		private void SetOperatingSystem(VSphereVirtualMachine machine, Dictionary<string, object> properties)
		{
			// The guest identifier is stored as both family and type. Both casts expect the keys
			// to be present, as requested in EnumerateVirtualMachines.
			machine.OperatingSystem = (string)properties[ManagedObjectProperty.VirtualMachine.GuestOSName.Path];
			machine.OperatingSystemFamily = (string)properties[ManagedObjectProperty.VirtualMachine.GuestOSIdentifier.Path];
			machine.OperatingSystemType = machine.OperatingSystemFamily;
		}

		/// <summary>
		/// The setter order matters: custom properties before owner, external reference id before
		/// the background event query, and name (set in the constructor) before the endpoint
		/// fallback. Any exception escapes to ExecuteImpl, which logs it and skips the machine.
		/// </summary>
		protected VSphereVirtualMachine CreateVirtualMachineFromProperties(Dictionary<string, object> properties)
		{
			VirtualHardware hardware = GetVirtualHardware(properties);
			var networkMoRefsArray = GetNetworksMoRefs(properties);

			// Memory is cast to ulong before multiplying, so 4096 MB gives 4294967296 bytes
			// without int overflow.
			var machine = new VSphereVirtualMachine(
					(string)properties[ManagedObjectProperty.VirtualMachine.Name.Path],
					GetVirtualMachineDescription(properties),
					(uint)hardware.numCPU,
					(ulong)hardware.memoryMB * 1024 * 1024) //in bytes
			{
				Identity = (string)properties[ManagedObjectProperty.VirtualMachine.Identity.Path],
				ManagementEndpoint = RequestData.ManagementEndpoint
			};

			SetParentIdentity(machine, properties);
			SetExternalReferenceId(machine, properties, null);
			SetBiosGuid(machine, properties);
			SetVirtualDisks(machine, hardware);
			SetVirtualDiskAdapterType(machine, hardware);
			SetVirtualCDRoms(machine, hardware);
			SetVirtualNetworkInterfaceCards(machine, hardware, networkMoRefsArray);
			SetNetworkAdatperType(machine, hardware);
			SetMachineState(machine, properties);
			SetCustomProperties(machine, properties);
			SetMachineOwner(machine);
			SetOperatingSystem(machine, properties);
			SetEndpoint(machine, properties);
			SetHardwareVersion(machine, properties);

			// Templates get the IsTemplate flag instead of a storage path.
			if (!IsTemplate(properties))
			{
				SetVMStorageName(machine, properties);
			}
			else
			{
				machine.IsTemplate = true;
			}

			return machine;
		}

		/// <summary>
		/// Returns the hosts of a compute resource through its host property.
		/// </summary>
		private List<ManagedObjectReference> GetClusterHostMoRefs(ManagedObjectReference computeResourceMoRef)
		{
			var hostMoRefs = new List<ManagedObjectReference>();
			hostMoRefs.AddRange(GetManagedObjectReferenceProperty<ManagedObjectReference[]>(
					computeResourceMoRef,
					ManagedObjectProperty.ComputeResource.Host.Path));
			return hostMoRefs;
		}

		/// <summary>
		/// A single host yields itself as the only starting point; a cluster yields each of its
		/// hosts. An unresolved path throws NullReferenceException with the resource message, and
		/// any other object type throws ArgumentException.
		/// </summary>
		protected virtual List<ManagedObjectReference> GetStartingMoRefs()
		{
			var datacenterRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);
			FindHostByUuid(ref datacenterRef);
			if (datacenterRef == null)
			{
				string message = string.Format(Resource.CannotFindComputeResource, RequestData.ManagementEndpoint.Identity);
				throw new NullReferenceException(message);
			}
			var startingPoints = new List<ManagedObjectReference>();

			switch (datacenterRef.type)
			{
				case "HostSystem":
					startingPoints.Add(datacenterRef);
					break;

				case "ClusterComputeResource":
					startingPoints.AddRange(GetClusterHostMoRefs(datacenterRef));
					break;

				default:
					throw new ArgumentException(
						string.Format("Invalid datacollection moref [{0}] for {1}", datacenterRef.Value, RequestData.ManagementEndpoint.Identity)
					);
			}

			return startingPoints;
		}

		/// <summary>
		/// Virtual so subclasses can supply a different traversal; the default returns
		/// TraversalPathVirtualMachines.
		/// </summary>
		protected virtual TraversalPath GetTraversalPath()
		{
			return new TraversalPathVirtualMachines();
		}

		/// <summary>
		/// A machine whose property set lacks the template flag is treated as being in a transient
		/// state and is not collected.
		/// </summary>
		private bool IsMachineReadyForDataCollection(Dictionary<string, object> properties)
		{
			return properties.ContainsKey(ManagedObjectProperty.VirtualMachine.IsTemplate.Path);
		}

		/// <summary>
		/// Blocks until the fetch finishes, calling the handler once per machine reached from
		/// computeResourceRef. The requested properties are the only ones the builders can read
		/// from the dictionary.
		/// </summary>
		private void EnumerateVirtualMachines(
			ManagedObjectReference computeResourceRef,
			Action<ObjectContent> handler)
		{
			VSphereServer.PropertyFetcher.GetPropertiesAsync(
				new[]
				{
					PropertyFetcher.TraverseComputeResourceToVirtualMachines(computeResourceRef)
				},
				// Say which property to fetch for each object
				new[] 
				{
					PropertyFetcher.Properties(
						ManagedObjectProperty.VirtualMachine.Network,
						ManagedObjectProperty.VirtualMachine.BiosGuid,
						ManagedObjectProperty.VirtualMachine.CustomPropertyNames,
						ManagedObjectProperty.VirtualMachine.CustomPropertyValues,
						ManagedObjectProperty.VirtualMachine.Description,
						ManagedObjectProperty.VirtualMachine.Endpoint,
						ManagedObjectProperty.VirtualMachine.Hardware,
						ManagedObjectProperty.VirtualMachine.HardwareVersion,
						ManagedObjectProperty.VirtualMachine.GuestOSIdentifier,
						ManagedObjectProperty.VirtualMachine.Files,
						ManagedObjectProperty.VirtualMachine.GuestOSName,
						ManagedObjectProperty.VirtualMachine.Identity,
						ManagedObjectProperty.VirtualMachine.IsTemplate,
						ManagedObjectProperty.VirtualMachine.MachineState,
						ManagedObjectProperty.VirtualMachine.Name,
						ManagedObjectProperty.VirtualMachine.ParentIdentity,
						ManagedObjectProperty.VirtualMachine.ManagedByExtension
					)
				}, handler).Wait();
		}

		protected override void ExecuteImpl()
		{
			// The resolved reference may be replaced by FindHostByUuid before enumeration starts.
			ManagedObjectReference computeResourceRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);
			FindHostByUuid(ref computeResourceRef);

			var taskList = new List<Task>();

			EnumerateVirtualMachines(
				computeResourceRef,
				objectContent =>
				{
					Dictionary<string, object> properties = objectContent.propSet.ToDictionary(prop => prop.name, prop => prop.val);
					// Adds the machine's own reference under "__object__" so it travels with the
					// property values into the builders.
					properties.Add("__object__", objectContent.obj);
					// Detemine if machine is not in a transient state
					if (IsMachineReadyForDataCollection(properties))
					{
						if (IsCollectMachine(properties))
						{
							try
							{
								var machine = CreateVirtualMachineFromProperties(properties);
								_machines.Add(machine);
								// Get power event time stamps in background
								taskList.Add(Task.Factory.StartNew(() => SetPowerEventTimeStamps(machine)));
							}
							catch (Exception ex)
							{
								// The name may be missing from the property set, so "unknown"
								// stands in for the log message.
								var vmName = properties.ContainsKey(ManagedObjectProperty.VirtualMachine.Name.Path)
									? (string)properties[ManagedObjectProperty.VirtualMachine.Name.Path]
									: "unknown";
								string message = string.Format(Resource.ErrorEnumeratingVirtualMachineTemplate, vmName);
								Logs.WriteException(message, ex);
							}
						}
					}
					else
					{
						var vmName = properties.ContainsKey(ManagedObjectProperty.VirtualMachine.Name.Path)
							? (string)properties[ManagedObjectProperty.VirtualMachine.Name.Path]
							: "unknown";
						Logs.WriteWarningFormatted(Resource.ErrorEnumeratingVirtualMachineTemplateMachineInTransiantState, vmName);
					}
				});
			// Runs after EnumerateVirtualMachines has finished waiting, so every timestamp task
			// has been added to the list; an exception in any task surfaces here as an
			// AggregateException.
			Task.WaitAll(taskList.ToArray());
		}
	}
}
