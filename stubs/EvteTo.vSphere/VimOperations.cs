// Stand-in for a vCenter server (EvteTo.vSphere SDK): what the server's methods do to the
// in-memory inventory - creating, cloning, reconfiguring, powering, moving and destroying
// machines, folders, datastore files, custom fields, guest customization, storage DRS placement,
// performance samples and OVF import.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Xml;

namespace EvteTo.vSphere
{
    public partial class VimInventory
    {
        internal class PerfSample
        {
            internal string Entity;
            internal string Counter;
            internal int Interval;
            internal DateTime Timestamp;
            internal long Value;
        }

        private class Placement
        {
            internal StoragePlacementSpec Spec;
            internal DatastoreMo Destination;
        }

        internal readonly List<PerfSample> PerfSamples = new List<PerfSample>();
        private readonly Dictionary<string, Placement> placements = new Dictionary<string, Placement>();

        #region tasks

        /// <summary>
        /// Runs the work at once and records a finished task; a fault makes the task end in error
        /// with the fault and its message, as the server reports it.
        /// </summary>
        internal ManagedObjectReference RunTask(string name, ManagedObjectReference entity, Func<object> work)
        {
            var info = new TaskInfo
            {
                name = name,
                descriptionId = name,
                entity = entity,
                queueTime = DateTime.UtcNow,
                state = TaskInfoState.running
            };
            var task = Add(new TaskMo { info = info }, "task-");
            info.key = task.Self.Value;
            info.task = task.Self;
            try
            {
                info.result = work();
                info.state = TaskInfoState.success;
            }
            catch (SoapException e)
            {
                info.state = TaskInfoState.error;
                info.error = new LocalizedMethodFault { fault = FaultOf(e), localizedMessage = e.Message };
            }
            return Copy(task.Self);
        }

        #endregion

        #region virtual machines

        private static SoapException InvalidState(string message)
        {
            return Fault(new InvalidState(), message);
        }

        private HostMo PickHost(ResourcePoolMo pool, DatastoreMo datastore)
        {
            var owner = Get<ComputeResourceMo>(pool.owner);
            var host = owner.Hosts.Select(h => Get<HostMo>(h))
                .Where(h => h.runtime.connectionState == HostSystemConnectionState.connected && !h.runtime.inMaintenanceMode)
                .FirstOrDefault(h => datastore == null || datastore.Hosts.Contains(h.Self));
            if (host == null)
            {
                throw InvalidState(string.Format(CultureInfo.InvariantCulture, "No host of '{0}' can run the machine.", owner.name));
            }
            return host;
        }

        private static void ValidateGuestId(string guestId)
        {
            if (string.IsNullOrEmpty(guestId) || !guestId.EndsWith("Guest", StringComparison.Ordinal))
            {
                throw Fault(new InvalidArgument { invalidProperty = "configSpec.guestId" }, "A specified parameter was not correct: configSpec.guestId");
            }
        }

        private string FreeFolderName(DatastoreMo datastore, string name)
        {
            var folder = name;
            for (int i = 1; datastore.Files.ContainsKey(folder + "/"); i++)
            {
                folder = name + "_" + i.ToString(CultureInfo.InvariantCulture);
            }
            return folder;
        }

        /// <summary>
        /// A disk file that the filer behind an NFS datastore holds (written there, e.g. a file
        /// clone): listed on the datastore, taking no space of its own (a file clone shares its
        /// blocks), its capacity read from the descriptor's extent line ("RW sectors ...").
        /// </summary>
        private static bool FindOnNfsExport(DatastoreMo datastore, string relative, VirtualDisk disk)
        {
            var descriptor = datastore.NfsRemoteHost == null ? null : NetApp.Manage.NaFiler.ReadExportedFile(datastore.NfsRemoteHost, datastore.NfsRemotePath, relative);
            if (descriptor == null)
            {
                return false;
            }
            var extent = Regex.Match(descriptor, @"^RW (\d+) ", RegexOptions.Multiline);
            if (disk.capacityInKB == 0 && extent.Success)
            {
                disk.capacityInKB = long.Parse(extent.Groups[1].Value, CultureInfo.InvariantCulture) / 2;
            }
            PutFile(datastore, relative, new DatastoreFile());
            return true;
        }

        private static string NextDiskFile(DatastoreMo datastore, string folder, string machineName)
        {
            var path = string.Format(CultureInfo.InvariantCulture, "{0}/{1}.vmdk", folder, machineName);
            for (int i = 1; datastore.Files.ContainsKey(path); i++)
            {
                path = string.Format(CultureInfo.InvariantCulture, "{0}/{1}_{2}.vmdk", folder, machineName, i);
            }
            return path;
        }

        private static string FolderOfFile(string datastorePath)
        {
            var match = Regex.Match(datastorePath ?? string.Empty, @"^\s*\[[^\]]*\]\s*(.*)/[^/]*$");
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        private static void CheckSpace(DatastoreMo datastore, long bytes)
        {
            if (bytes > datastore.FreeSpace)
            {
                throw Fault(new NoDiskSpace { datastore = datastore.name }, string.Format(CultureInfo.InvariantCulture, "Insufficient disk space on datastore '{0}'.", datastore.name));
            }
        }

        private void WriteVmx(VirtualMachineMo vm)
        {
            string relative;
            var datastore = SplitDatastorePath(vm.config.files.vmPathName, out relative);
            if (datastore != null)
            {
                PutFile(datastore, relative, new DatastoreFile { Size = 4096, Content = Copy(vm.config) });
            }
        }

        /// <summary>
        /// Only the two IDE controllers are created here, whereas a machine made by the real server
        /// also gets a PCI controller, PS/2 and SIO controllers, a video card, a keyboard and a
        /// pointing device, so device lists read back from this stub are shorter than the server's.
        /// </summary>
        private static VirtualDevice[] DefaultDevices()
        {
            return new VirtualDevice[]
            {
                new VirtualIDEController { key = 200, busNumber = 0, deviceInfo = new Description { label = "IDE 0", summary = "IDE 0" }, device = new int[0] },
                new VirtualIDEController { key = 201, busNumber = 1, deviceInfo = new Description { label = "IDE 1", summary = "IDE 1" }, device = new int[0] }
            };
        }

        internal VirtualMachineMo CreateVm(FolderMo folder, ResourcePoolMo pool, HostMo host, VirtualMachineConfigSpec spec)
        {
            if (string.IsNullOrEmpty(spec.name))
            {
                throw Fault(new InvalidArgument { invalidProperty = "configSpec.name" }, "A specified parameter was not correct: configSpec.name");
            }
            CheckNameFree(folder, spec.name);
            ValidateGuestId(spec.guestId);
            string relative;
            var datastore = SplitDatastorePath(spec.files == null ? null : spec.files.vmPathName, out relative);
            if (datastore == null)
            {
                throw Fault(new InvalidArgument { invalidProperty = "configSpec.files.vmPathName" }, "A specified parameter was not correct: configSpec.files.vmPathName");
            }
            host = host ?? PickHost(pool, datastore);
            if (!datastore.Hosts.Contains(host.Self))
            {
                throw Fault(new InvalidArgument { invalidProperty = "configSpec.files.vmPathName" }, string.Format(CultureInfo.InvariantCulture, "Datastore '{0}' is not accessible from host '{1}'.", datastore.name, host.name));
            }
            var folderName = FreeFolderName(datastore, spec.name);
            var vm = Add(new VirtualMachineMo { name = spec.name, parent = folder.Self, resourcePool = pool.Self }, "vm-");
            vm.config = new VirtualMachineConfigInfo
            {
                name = spec.name,
                guestId = spec.guestId,
                guestFullName = spec.guestId,
                version = spec.version ?? "vmx-11",
                uuid = spec.uuid ?? Guid.NewGuid().ToString(),
                instanceUuid = spec.instanceUuid ?? Guid.NewGuid().ToString(),
                annotation = spec.annotation ?? string.Empty,
                files = new VirtualMachineFileInfo { vmPathName = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}/{2}.vmx", datastore.name, folderName, spec.name) },
                hardware = new VirtualHardware { numCPU = 1, numCoresPerSocket = 1, memoryMB = 256, device = DefaultDevices() },
                extraConfig = new OptionValue[0],
                memoryAllocation = new ResourceAllocationInfo()
            };
            vm.runtime = new VirtualMachineRuntimeInfo { host = host.Self, connectionState = HostSystemConnectionState.connected, powerState = VirtualMachinePowerState.poweredOff };
            vm.guest = new GuestInfo { toolsStatus = VirtualMachineToolsStatus.toolsNotInstalled, guestId = spec.guestId, guestFullName = spec.guestId };
            try
            {
                PutFile(datastore, folderName + "/", new DatastoreFile());
                ApplyConfigSpec(vm, spec, datastore, folderName);
            }
            catch
            {
                DeleteFiles(vm);
                Remove(vm);
                throw;
            }
            folder.Children.Add(vm.Self);
            pool.Vms.Add(vm.Self);
            host.Vms.Add(vm.Self);
            WriteVmx(vm);
            RaiseEvent<VmCreatedEvent>(vm, string.Format(CultureInfo.InvariantCulture, "Created virtual machine {0}", vm.name));
            return vm;
        }

        private void CheckNameFree(FolderMo folder, string name)
        {
            var existing = folder.Children.Select(c => (EntityMo)objects[c.Value]).FirstOrDefault(c => c.name == name);
            if (existing != null)
            {
                throw Fault(new DuplicateName { name = name, @object = existing.Self }, string.Format(CultureInfo.InvariantCulture, "The name '{0}' already exists.", name));
            }
        }

        internal void ApplyConfigSpec(VirtualMachineMo vm, VirtualMachineConfigSpec spec, DatastoreMo defaultDatastore, string folderName)
        {
            if (spec == null)
            {
                return;
            }
            if (spec.guestId != null)
            {
                ValidateGuestId(spec.guestId);
                vm.config.guestId = spec.guestId;
                vm.config.guestFullName = spec.guestId;
            }
            if (spec.memoryMBSpecified)
            {
                if (spec.memoryMB <= 0 || spec.memoryMB % 4 != 0)
                {
                    throw Fault(new InvalidArgument { invalidProperty = "configSpec.memoryMB" }, "Memory size must be a positive multiple of 4 MB.");
                }
                vm.config.hardware.memoryMB = (int)spec.memoryMB;
            }
            if (spec.numCPUsSpecified)
            {
                vm.config.hardware.numCPU = spec.numCPUs;
            }
            if (spec.numCoresPerSocketSpecified)
            {
                vm.config.hardware.numCoresPerSocket = spec.numCoresPerSocket;
            }
            if (spec.annotation != null)
            {
                vm.config.annotation = spec.annotation;
            }
            if (spec.version != null)
            {
                vm.config.version = spec.version;
            }
            if (spec.memoryAllocation != null)
            {
                vm.config.memoryAllocation = Copy(spec.memoryAllocation);
            }
            if (spec.extraConfig != null)
            {
                var options = vm.config.extraConfig.ToList();
                foreach (var option in spec.extraConfig)
                {
                    options.RemoveAll(o => o.key == option.key);
                    if (option.value != null && !string.Empty.Equals(option.value))
                    {
                        options.Add(Copy(option));
                    }
                }
                vm.config.extraConfig = options.ToArray();
            }
            ApplyDeviceChanges(vm, spec.deviceChange, defaultDatastore, folderName);
            if (spec.name != null && spec.name != vm.name)
            {
                RenameEntity(vm, spec.name);
            }
        }

        private void ApplyDeviceChanges(VirtualMachineMo vm, VirtualDeviceConfigSpec[] changes, DatastoreMo defaultDatastore, string folderName)
        {
            if (changes == null || changes.Length == 0)
            {
                return;
            }
            var devices = vm.config.hardware.device.ToList();
            var added = new Dictionary<VirtualDeviceConfigSpec, VirtualDevice>();
            var keyMap = new Dictionary<int, int>();
            foreach (var change in changes.Where(c => c.operation == VirtualDeviceConfigSpecOperation.add))
            {
                if (change.device == null)
                {
                    throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device" }, "A device is required.");
                }
                var device = Copy(change.device);
                if (device.key <= 0 || devices.Any(d => d.key == device.key))
                {
                    var key = NewKey(device, devices.Concat(added.Values));
                    keyMap[device.key] = key;
                    device.key = key;
                }
                added[change] = device;
            }
            foreach (var device in added.Values.Where(d => keyMap.ContainsKey(d.controllerKey)))
            {
                device.controllerKey = keyMap[device.controllerKey];
            }
            var createdFiles = new List<KeyValuePair<DatastoreMo, string>>();
            try
            {
                foreach (var change in changes)
                {
                    switch (change.operation)
                    {
                        case VirtualDeviceConfigSpecOperation.add:
                            var device = added[change];
                            if (device is VirtualController)
                            {
                                devices.Add(device);
                            }
                            else
                            {
                                PrepareDevice(vm, device, change, devices, defaultDatastore, folderName, createdFiles);
                                devices.Add(device);
                            }
                            break;
                        case VirtualDeviceConfigSpecOperation.edit:
                            var index = devices.FindIndex(d => d.key == change.device.key);
                            if (index < 0)
                            {
                                throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.key" }, string.Format(CultureInfo.InvariantCulture, "The device '{0}' does not exist.", change.device.key));
                            }
                            var edited = Copy(change.device);
                            edited.deviceInfo = edited.deviceInfo ?? devices[index].deviceInfo;
                            if (edited is VirtualEthernetCard || edited is VirtualCdrom)
                            {
                                PrepareDevice(vm, edited, change, devices, defaultDatastore, folderName, createdFiles);
                            }
                            devices[index] = edited;
                            break;
                        case VirtualDeviceConfigSpecOperation.remove:
                            var removed = devices.FirstOrDefault(d => d.key == change.device.key);
                            if (removed == null)
                            {
                                throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.key" }, string.Format(CultureInfo.InvariantCulture, "The device '{0}' does not exist.", change.device.key));
                            }
                            devices.Remove(removed);
                            if (removed is VirtualDisk && change.fileOperationSpecified && change.fileOperation == VirtualDeviceConfigSpecFileOperation.destroy)
                            {
                                DeleteDatastorePath(((VirtualDeviceFileBackingInfo)removed.backing).fileName);
                            }
                            break;
                    }
                }
            }
            catch
            {
                foreach (var file in createdFiles)
                {
                    file.Key.Files.Remove(file.Value);
                }
                throw;
            }
            vm.config.hardware.device = devices.ToArray();
        }

        private void PrepareDevice(VirtualMachineMo vm, VirtualDevice device, VirtualDeviceConfigSpec change, List<VirtualDevice> devices,
            DatastoreMo defaultDatastore, string folderName, List<KeyValuePair<DatastoreMo, string>> createdFiles)
        {
            var disk = device as VirtualDisk;
            if (disk != null)
            {
                var controller = devices.OfType<VirtualController>().FirstOrDefault(c => c.key == disk.controllerKey);
                if (controller == null)
                {
                    throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.controllerKey" }, "The disk's controller does not exist.");
                }
                if (!disk.unitNumberSpecified)
                {
                    disk.unitNumber = Enumerable.Range(0, 16).First(u => u != 7 && !devices.Any(d => d.controllerKey == controller.key && d.unitNumber == u));
                    disk.unitNumberSpecified = true;
                }
                var backing = disk.backing as VirtualDeviceFileBackingInfo;
                if (backing == null)
                {
                    throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.backing" }, "A disk needs a file backing.");
                }
                string relative;
                var datastore = SplitDatastorePath(backing.fileName, out relative);
                if (datastore == null)
                {
                    if (!string.IsNullOrEmpty(backing.fileName) && backing.fileName.TrimStart().StartsWith("[", StringComparison.Ordinal))
                    {
                        throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.backing.fileName" }, string.Format(CultureInfo.InvariantCulture, "Invalid datastore path '{0}'.", backing.fileName));
                    }
                    datastore = defaultDatastore;
                    relative = backing.fileName;
                }
                var create = change.fileOperationSpecified && change.fileOperation == VirtualDeviceConfigSpecFileOperation.create;
                if (string.IsNullOrWhiteSpace(relative))
                {
                    relative = NextDiskFile(datastore, folderName, vm.name);
                }
                if (create)
                {
                    if (datastore.Files.ContainsKey(relative))
                    {
                        throw Fault(new FileAlreadyExists { file = relative }, string.Format(CultureInfo.InvariantCulture, "Cannot complete the operation because the file or folder [{0}] {1} already exists", datastore.name, relative));
                    }
                    var thin = backing is VirtualDiskFlatVer2BackingInfo && ((VirtualDiskFlatVer2BackingInfo)backing).thinProvisioned;
                    var size = thin ? 0 : disk.capacityInKB * 1024;
                    CheckSpace(datastore, size);
                    PutFile(datastore, relative, new DatastoreFile { Size = size });
                    createdFiles.Add(new KeyValuePair<DatastoreMo, string>(datastore, relative));
                }
                else if (!datastore.Files.ContainsKey(relative) && !FindOnNfsExport(datastore, relative, disk))
                {
                    // A missing disk file is reported here as InvalidArgument, while the real
                    // server reports a missing datastore file with a FileNotFound fault.
                    throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.backing.fileName" }, string.Format(CultureInfo.InvariantCulture, "File [{0}] {1} was not found", datastore.name, relative));
                }
                backing.fileName = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", datastore.name, relative);
                backing.datastore = datastore.Self;
                var flat = backing as VirtualDiskFlatVer2BackingInfo;
                if (flat != null)
                {
                    flat.uuid = flat.uuid ?? NewDiskUuid();
                    flat.diskMode = string.IsNullOrEmpty(flat.diskMode) ? "persistent" : flat.diskMode;
                }
                disk.deviceInfo = new Description { label = "Hard disk " + (devices.OfType<VirtualDisk>().Count() + 1).ToString(CultureInfo.InvariantCulture), summary = disk.capacityInKB.ToString("N0", CultureInfo.InvariantCulture) + " KB" };
                return;
            }
            var nic = device as VirtualEthernetCard;
            if (nic != null)
            {
                var standard = nic.backing as VirtualEthernetCardNetworkBackingInfo;
                if (standard != null)
                {
                    var host = Get<HostMo>(vm.runtime.host);
                    var network = host.Networks.Select(n => Get<NetworkMo>(n)).FirstOrDefault(n => n.name == standard.deviceName);
                    if (network == null)
                    {
                        throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.backing.deviceName" }, string.Format(CultureInfo.InvariantCulture, "Network '{0}' is not available on host '{1}'.", standard.deviceName, host.name));
                    }
                    standard.network = network.Self;
                }
                var distributed = nic.backing as VirtualEthernetCardDistributedVirtualPortBackingInfo;
                if (distributed != null && !All<DistributedVirtualPortgroupMo>().Any(p => distributed.port != null && p.key == distributed.port.portgroupKey))
                {
                    throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.backing.port" }, "The distributed port group does not exist.");
                }
                if (nic.addressType == "manual")
                {
                    if (nic.macAddress == null || !Regex.IsMatch(nic.macAddress, "^([0-9a-fA-F]{2}:){5}[0-9a-fA-F]{2}$"))
                    {
                        throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.macAddress" }, string.Format(CultureInfo.InvariantCulture, "Invalid MAC address '{0}'.", nic.macAddress));
                    }
                }
                else if (nic.macAddress == null || change.operation == VirtualDeviceConfigSpecOperation.add)
                {
                    nic.addressType = "assigned";
                    nic.macAddress = NewMacAddress();
                }
                nic.deviceInfo = nic.deviceInfo ?? new Description { label = "Network adapter " + (devices.OfType<VirtualEthernetCard>().Count() + 1).ToString(CultureInfo.InvariantCulture) };
                return;
            }
            var cdrom = device as VirtualCdrom;
            if (cdrom != null)
            {
                var iso = cdrom.backing as VirtualCdromIsoBackingInfo;
                if (iso != null && !string.IsNullOrEmpty(iso.fileName))
                {
                    string relative;
                    var datastore = SplitDatastorePath(iso.fileName, out relative);
                    if (datastore == null || !datastore.Files.ContainsKey(relative))
                    {
                        throw Fault(new InvalidArgument { invalidProperty = "deviceChange.device.backing.fileName" }, string.Format(CultureInfo.InvariantCulture, "File {0} was not found", iso.fileName));
                    }
                    iso.datastore = datastore.Self;
                }
                cdrom.deviceInfo = cdrom.deviceInfo ?? new Description { label = "CD/DVD drive " + (devices.OfType<VirtualCdrom>().Count() + 1).ToString(CultureInfo.InvariantCulture) };
            }
        }

        private static string NewDiskUuid()
        {
            return "6000C29" + Guid.NewGuid().ToString("N").Substring(7);
        }

        internal VirtualMachineMo CloneVm(VirtualMachineMo source, FolderMo folder, string name, VirtualMachineCloneSpec spec)
        {
            if (spec == null || spec.location == null)
            {
                throw Fault(new InvalidArgument { invalidProperty = "spec.location" }, "A specified parameter was not correct: spec.location");
            }
            CheckNameFree(folder, name);
            if (spec.snapshot != null && !SnapshotsOf(source).Any(s => s.snapshot.Value == spec.snapshot.Value))
            {
                throw Fault(new InvalidArgument { invalidProperty = "spec.snapshot" }, "The snapshot does not belong to the source machine.");
            }
            var pool = spec.location.pool != null ? Get<ResourcePoolMo>(spec.location.pool) : Get<ResourcePoolMo>(source.resourcePool);
            var vmxDatastore = spec.location.datastore != null ? Get<DatastoreMo>(spec.location.datastore) : DatastoreOfPath(source.config.files.vmPathName);
            var host = spec.location.host != null ? Get<HostMo>(spec.location.host) : PickHost(pool, vmxDatastore);
            if (!vmxDatastore.Hosts.Contains(host.Self))
            {
                throw Fault(new InvalidArgument { invalidProperty = "spec.location.datastore" }, string.Format(CultureInfo.InvariantCulture, "Datastore '{0}' is not accessible from host '{1}'.", vmxDatastore.name, host.name));
            }
            var folderName = FreeFolderName(vmxDatastore, name);
            var vm = Add(new VirtualMachineMo { name = name, parent = folder.Self, resourcePool = pool.Self, ToolsInstalled = source.ToolsInstalled }, "vm-");
            var config = Copy(source.config);
            config.name = name;
            config.uuid = Guid.NewGuid().ToString();
            config.instanceUuid = Guid.NewGuid().ToString();
            config.template = spec.template;
            config.files = new VirtualMachineFileInfo { vmPathName = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}/{2}.vmx", vmxDatastore.name, folderName, name) };
            vm.config = config;
            vm.runtime = new VirtualMachineRuntimeInfo { host = host.Self, connectionState = HostSystemConnectionState.connected, powerState = VirtualMachinePowerState.poweredOff };
            vm.guest = new GuestInfo
            {
                toolsStatus = source.ToolsInstalled ? VirtualMachineToolsStatus.toolsNotRunning : VirtualMachineToolsStatus.toolsNotInstalled,
                guestId = config.guestId,
                guestFullName = config.guestFullName
            };
            var createdFiles = new List<KeyValuePair<DatastoreMo, string>>();
            try
            {
                PutFile(vmxDatastore, folderName + "/", new DatastoreFile());
                foreach (var disk in config.hardware.device.OfType<VirtualDisk>())
                {
                    var locator = spec.location.disk == null ? null : spec.location.disk.FirstOrDefault(l => l.diskId == disk.key);
                    var sourceBacking = (VirtualDeviceFileBackingInfo)disk.backing;
                    var target = locator != null && locator.datastore != null ? Get<DatastoreMo>(locator.datastore)
                        : spec.location.datastore != null ? vmxDatastore : DatastoreOfPath(sourceBacking.fileName);
                    var moveType = locator != null && locator.diskMoveType != null ? locator.diskMoveType : spec.location.diskMoveType;
                    var linked = moveType == "createNewChildDiskBacking";
                    var flat = sourceBacking as VirtualDiskFlatVer2BackingInfo;
                    var requested = locator == null ? null : locator.diskBackingInfo as VirtualDiskFlatVer2BackingInfo;
                    var thin = requested != null && requested.thinProvisionedSpecified ? requested.thinProvisioned
                        : spec.location.transformSpecified ? spec.location.transform == VirtualMachineRelocateTransformation.sparse
                        : flat != null && flat.thinProvisioned;
                    var relative = NextDiskFile(target, folderName, name);
                    var size = linked || thin ? 0 : disk.capacityInKB * 1024;
                    CheckSpace(target, size);
                    PutFile(target, relative, new DatastoreFile { Size = size });
                    createdFiles.Add(new KeyValuePair<DatastoreMo, string>(target, relative));
                    disk.backing = new VirtualDiskFlatVer2BackingInfo
                    {
                        fileName = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", target.name, relative),
                        datastore = target.Self,
                        diskMode = flat != null ? flat.diskMode : "persistent",
                        thinProvisioned = thin,
                        thinProvisionedSpecified = true,
                        uuid = NewDiskUuid(),
                        parent = linked ? flat : null
                    };
                }
                foreach (var nic in config.hardware.device.OfType<VirtualEthernetCard>().Where(n => n.addressType != "manual"))
                {
                    nic.macAddress = NewMacAddress();
                }
                ApplyConfigSpec(vm, spec.config, vmxDatastore, folderName);
            }
            catch
            {
                foreach (var file in createdFiles)
                {
                    file.Key.Files.Remove(file.Value);
                }
                vmxDatastore.Files.Remove(folderName + "/");
                Remove(vm);
                throw;
            }
            folder.Children.Add(vm.Self);
            pool.Vms.Add(vm.Self);
            host.Vms.Add(vm.Self);
            WriteVmx(vm);
            RaiseEvent<VmClonedEvent>(vm, string.Format(CultureInfo.InvariantCulture, "Clone of {0} completed", source.name));
            if (spec.customization != null)
            {
                vm.PendingCustomization = Copy(spec.customization);
            }
            if (spec.powerOn)
            {
                PowerOn(vm, null);
            }
            return vm;
        }

        private static IEnumerable<VirtualMachineSnapshotTree> SnapshotsOf(VirtualMachineMo vm)
        {
            var pending = new Stack<VirtualMachineSnapshotTree>(vm.snapshot == null ? new VirtualMachineSnapshotTree[0] : vm.snapshot.rootSnapshotList);
            while (pending.Count > 0)
            {
                var tree = pending.Pop();
                yield return tree;
                foreach (var child in tree.childSnapshotList ?? new VirtualMachineSnapshotTree[0])
                {
                    pending.Push(child);
                }
            }
        }

        internal void RelocateVm(VirtualMachineMo vm, VirtualMachineRelocateSpec spec)
        {
            var pool = spec.pool != null ? Get<ResourcePoolMo>(spec.pool) : Get<ResourcePoolMo>(vm.resourcePool);
            var host = spec.host != null ? Get<HostMo>(spec.host) : Get<HostMo>(vm.runtime.host);
            if (spec.host == null && spec.pool != null && pool.owner.Value != Get<ResourcePoolMo>(vm.resourcePool).owner.Value)
            {
                host = PickHost(pool, null);
            }
            foreach (var disk in vm.config.hardware.device.OfType<VirtualDisk>())
            {
                var locator = spec.disk == null ? null : spec.disk.FirstOrDefault(l => l.diskId == disk.key);
                var target = locator != null && locator.datastore != null ? locator.datastore : spec.datastore;
                var backing = (VirtualDeviceFileBackingInfo)disk.backing;
                if (target != null && (backing.datastore == null || backing.datastore.Value != target.Value))
                {
                    backing.fileName = MoveFile(backing.fileName, Get<DatastoreMo>(target), host);
                    backing.datastore = Copy(target);
                }
            }
            if (spec.datastore != null && DatastoreOfPath(vm.config.files.vmPathName).Self.Value != spec.datastore.Value)
            {
                vm.config.files.vmPathName = MoveFile(vm.config.files.vmPathName, Get<DatastoreMo>(spec.datastore), host);
            }
            if (vm.resourcePool.Value != pool.Self.Value)
            {
                Get<ResourcePoolMo>(vm.resourcePool).Vms.Remove(vm.Self);
                pool.Vms.Add(vm.Self);
                vm.resourcePool = pool.Self;
            }
            if (vm.runtime.host.Value != host.Self.Value)
            {
                Get<HostMo>(vm.runtime.host).Vms.Remove(vm.Self);
                host.Vms.Add(vm.Self);
                vm.runtime.host = host.Self;
            }
            WriteVmx(vm);
        }

        private string MoveFile(string datastorePath, DatastoreMo target, HostMo host)
        {
            if (!target.Hosts.Contains(host.Self))
            {
                throw Fault(new InvalidArgument { invalidProperty = "spec.datastore" }, string.Format(CultureInfo.InvariantCulture, "Datastore '{0}' is not accessible from host '{1}'.", target.name, host.name));
            }
            string relative;
            var source = SplitDatastorePath(datastorePath, out relative);
            DatastoreFile file;
            if (source == null || !source.Files.TryGetValue(relative, out file))
            {
                throw Fault(new InvalidArgument { invalidProperty = "fileName" }, string.Format(CultureInfo.InvariantCulture, "File {0} was not found", datastorePath));
            }
            if (target.Files.ContainsKey(relative))
            {
                throw Fault(new FileAlreadyExists { file = relative }, string.Format(CultureInfo.InvariantCulture, "Cannot complete the operation because the file or folder [{0}] {1} already exists", target.name, relative));
            }
            CheckSpace(target, file.Size);
            source.Files.Remove(relative);
            PutFile(target, relative, file);
            return string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", target.name, relative);
        }

        internal void PowerOn(VirtualMachineMo vm, HostMo host)
        {
            if (vm.config.template)
            {
                throw InvalidState("The operation is not allowed in the current state: the machine is a template.");
            }
            if (vm.runtime.powerState == VirtualMachinePowerState.poweredOn)
            {
                throw InvalidState("The attempted operation cannot be performed in the current state (Powered on).");
            }
            if (host != null && host.Self.Value != vm.runtime.host.Value)
            {
                if (host.parent.Value != Get<HostMo>(vm.runtime.host).parent.Value)
                {
                    throw Fault(new InvalidArgument { invalidProperty = "host" }, "The host is not part of the machine's compute resource.");
                }
                Get<HostMo>(vm.runtime.host).Vms.Remove(vm.Self);
                host.Vms.Add(vm.Self);
                vm.runtime.host = host.Self;
            }
            vm.runtime.powerState = VirtualMachinePowerState.poweredOn;
            vm.runtime.bootTime = DateTime.UtcNow;
            vm.guest.toolsStatus = vm.ToolsInstalled ? VirtualMachineToolsStatus.toolsOk : VirtualMachineToolsStatus.toolsNotInstalled;
            RaiseEvent<VmPoweredOnEvent>(vm, string.Format(CultureInfo.InvariantCulture, "{0} is powered on", vm.name));
            if (vm.PendingCustomization != null)
            {
                var customization = vm.PendingCustomization;
                vm.PendingCustomization = null;
                var fixedIp = customization.nicSettingMap == null ? null
                    : customization.nicSettingMap.Select(m => m.adapter == null ? null : m.adapter.ip as CustomizationFixedIp).FirstOrDefault(ip => ip != null);
                if (fixedIp != null && vm.ToolsInstalled)
                {
                    vm.guest.ipAddress = fixedIp.ipAddress;
                }
                // The guest host name is always set to the machine's name here, whereas the real
                // server takes it from the customization spec's identity settings, which may name
                // a fixed host name.
                vm.guest.hostName = vm.name;
                // The success event is raised at once during power-on here; on the real server it
                // is posted only after the guest has finished running the customization, some time
                // after boot.
                RaiseEvent<CustomizationSucceeded>(vm, string.Format(CultureInfo.InvariantCulture, "Customization of VM {0} succeeded.", vm.name));
            }
        }

        internal void PowerOff(VirtualMachineMo vm)
        {
            if (vm.runtime.powerState == VirtualMachinePowerState.poweredOff)
            {
                // Powering off a machine that is already off gives a plain InvalidState here,
                // whereas the real server raises InvalidPowerState, a subclass that also carries
                // the requested and existing power states.
                throw InvalidState("The attempted operation cannot be performed in the current state (Powered off).");
            }
            vm.runtime.powerState = VirtualMachinePowerState.poweredOff;
            vm.runtime.bootTime = null;
            vm.guest.toolsStatus = vm.ToolsInstalled ? VirtualMachineToolsStatus.toolsNotRunning : VirtualMachineToolsStatus.toolsNotInstalled;
            vm.guest.ipAddress = null;
            RaiseEvent<VmPoweredOffEvent>(vm, string.Format(CultureInfo.InvariantCulture, "{0} is powered off", vm.name));
        }

        internal void RequirePoweredOn(VirtualMachineMo vm)
        {
            if (vm.runtime.powerState != VirtualMachinePowerState.poweredOn)
            {
                throw InvalidState(string.Format(CultureInfo.InvariantCulture, "The attempted operation cannot be performed in the current state ({0}).", vm.runtime.powerState));
            }
        }

        internal void RequireToolsRunning(VirtualMachineMo vm)
        {
            RequirePoweredOn(vm);
            if (vm.guest.toolsStatus != VirtualMachineToolsStatus.toolsOk && vm.guest.toolsStatus != VirtualMachineToolsStatus.toolsOld)
            {
                throw InvalidState("Cannot complete operation because VMware Tools is not running in this virtual machine.");
            }
        }

        internal void UpgradeTools(VirtualMachineMo vm)
        {
            RequireToolsRunning(vm);
            vm.guest.toolsStatus = VirtualMachineToolsStatus.toolsOk;
        }

        internal void DestroyVm(VirtualMachineMo vm)
        {
            if (vm.runtime.powerState == VirtualMachinePowerState.poweredOn)
            {
                // Destroying a powered-on machine gives a plain InvalidState here, while the real
                // server raises InvalidPowerState for this case.
                throw InvalidState("The attempted operation cannot be performed in the current state (Powered on).");
            }
            Get<FolderMo>(vm.parent).Children.Remove(vm.Self);
            Get<ResourcePoolMo>(vm.resourcePool).Vms.Remove(vm.Self);
            Get<HostMo>(vm.runtime.host).Vms.Remove(vm.Self);
            DeleteFiles(vm);
            Remove(vm);
        }

        private void DeleteFiles(VirtualMachineMo vm)
        {
            if (vm.config == null)
            {
                return;
            }
            var paths = vm.config.hardware.device.OfType<VirtualDisk>().Select(d => ((VirtualDeviceFileBackingInfo)d.backing).fileName).ToList();
            paths.Add(vm.config.files.vmPathName);
            foreach (var path in paths)
            {
                string relative;
                var datastore = SplitDatastorePath(path, out relative);
                if (datastore == null || relative == null)
                {
                    continue;
                }
                datastore.Files.Remove(relative);
                var folder = relative.Contains("/") ? relative.Substring(0, relative.LastIndexOf('/') + 1) : null;
                if (folder != null && !datastore.Files.Keys.Any(k => k != folder && k.StartsWith(folder, StringComparison.Ordinal)))
                {
                    datastore.Files.Remove(folder);
                }
            }
        }

        internal void RenameEntity(EntityMo entity, string newName)
        {
            var parentFolder = entity.parent == null ? null : GetMo(entity.parent) as FolderMo;
            if (parentFolder != null)
            {
                CheckNameFree(parentFolder, newName);
            }
            entity.name = newName;
            var vm = entity as VirtualMachineMo;
            if (vm != null)
            {
                vm.config.name = newName;
                WriteVmx(vm);
            }
        }

        internal void MoveIntoFolder(FolderMo folder, ManagedObjectReference[] list)
        {
            foreach (var item in list)
            {
                // Nothing checks whether the target folder's childType allows this kind of entity,
                // whereas the real server rejects such a move with NotSupported, for example a
                // machine moved into a host folder.
                var entity = Get<EntityMo>(item);
                if (entity.parent != null && entity.parent.Value == folder.Self.Value)
                {
                    continue;
                }
                CheckNameFree(folder, entity.name);
                var oldParent = GetMo(entity.parent) as FolderMo;
                if (oldParent != null)
                {
                    oldParent.Children.Remove(entity.Self);
                }
                folder.Children.Add(entity.Self);
                entity.parent = folder.Self;
            }
        }

        internal void CustomizeVm(VirtualMachineMo vm, CustomizationSpec spec)
        {
            if (vm.runtime.powerState != VirtualMachinePowerState.poweredOff)
            {
                throw InvalidState("The machine must be powered off to be customized.");
            }
            var nicCount = vm.config.hardware.device.OfType<VirtualEthernetCard>().Count();
            // Only more settings than adapters is rejected here, and as InvalidArgument, whereas
            // the real server raises NicSettingMismatch whenever the counts differ, fewer settings
            // included.
            if (spec.nicSettingMap != null && spec.nicSettingMap.Length > nicCount)
            {
                throw Fault(new InvalidArgument { invalidProperty = "spec.nicSettingMap" }, "The number of network adapter settings in the customization specification does not match the number of network adapters.");
            }
            vm.PendingCustomization = Copy(spec);
        }

        internal CustomizationSpecItem GetCustomizationSpec(string name)
        {
            CustomizationSpecItem item;
            if (!CustomizationSpecs.TryGetValue(name, out item))
            {
                throw Fault(new InvalidArgument { invalidProperty = "name" }, string.Format(CultureInfo.InvariantCulture, "The customization specification '{0}' does not exist.", name));
            }
            return Copy(item);
        }

        internal CustomFieldDef AddCustomFieldDef(string name, string managedObjectType)
        {
            var existing = FieldDefs.FirstOrDefault(f => f.name == name);
            if (existing != null)
            {
                throw Fault(new DuplicateName { name = name, @object = Content.customFieldsManager }, string.Format(CultureInfo.InvariantCulture, "The name '{0}' already exists.", name));
            }
            var def = new CustomFieldDef { key = FieldDefs.Count + 1, name = name, type = "string", managedObjectType = managedObjectType };
            FieldDefs.Add(def);
            return Copy(def);
        }

        internal void SetCustomValue(ManagedObjectReference entity, string key, string value)
        {
            // Only virtual machines can carry custom values in this stub, while the real server
            // accepts any managed entity for custom field values.
            var vm = Get<VirtualMachineMo>(entity);
            var def = FieldDefs.FirstOrDefault(f => f.name == key && (f.managedObjectType == null || f.managedObjectType == "VirtualMachine"));
            if (def == null)
            {
                throw Fault(new InvalidArgument { invalidProperty = "key" }, string.Format(CultureInfo.InvariantCulture, "A specified parameter was not correct: key '{0}'", key));
            }
            vm.CustomValues[def.key] = value;
        }

        internal ManagedObjectReference RegisterVm(FolderMo folder, string path, string name, bool asTemplate, ResourcePoolMo pool, HostMo host)
        {
            string relative;
            var datastore = SplitDatastorePath(path, out relative);
            DatastoreFile file;
            if (datastore == null || !datastore.Files.TryGetValue(relative, out file) || !(file.Content is VirtualMachineConfigInfo))
            {
                throw Fault(new InvalidArgument { invalidProperty = "path" }, string.Format(CultureInfo.InvariantCulture, "File {0} was not found or is not a machine configuration", path));
            }
            if (All<VirtualMachineMo>().Any(v => v.config.files.vmPathName == path))
            {
                throw InvalidState(string.Format(CultureInfo.InvariantCulture, "The machine {0} is already registered.", path));
            }
            var config = Copy((VirtualMachineConfigInfo)file.Content);
            name = name ?? config.name;
            CheckNameFree(folder, name);
            if (pool == null && !asTemplate)
            {
                throw Fault(new InvalidArgument { invalidProperty = "pool" }, "A resource pool is required.");
            }
            pool = pool ?? Get<ResourcePoolMo>(Get<ComputeResourceMo>(Get<HostMo>(host.Self).parent).resourcePool);
            host = host ?? PickHost(pool, datastore);
            var vm = Add(new VirtualMachineMo { name = name, parent = folder.Self, resourcePool = pool.Self }, "vm-");
            config.name = name;
            config.template = asTemplate;
            config.files.vmPathName = path;
            vm.config = config;
            vm.runtime = new VirtualMachineRuntimeInfo { host = host.Self, connectionState = HostSystemConnectionState.connected, powerState = VirtualMachinePowerState.poweredOff };
            vm.guest = new GuestInfo { toolsStatus = VirtualMachineToolsStatus.toolsNotInstalled, guestId = config.guestId, guestFullName = config.guestFullName };
            folder.Children.Add(vm.Self);
            pool.Vms.Add(vm.Self);
            host.Vms.Add(vm.Self);
            WriteVmx(vm);
            return Copy(vm.Self);
        }

        #endregion

        #region configuration target

        internal ConfigTarget QueryConfigTarget(ManagedObjectReference environmentBrowser, ManagedObjectReference host)
        {
            var computeResource = Get<ComputeResourceMo>(Get<EnvironmentBrowserMo>(environmentBrowser).ComputeResource);
            var hosts = host != null ? new[] { Get<HostMo>(host) } : computeResource.Hosts.Select(h => Get<HostMo>(h)).ToArray();
            var datastores = hosts.SelectMany(h => h.Datastores).Distinct().Select(d => Get<DatastoreMo>(d)).ToList();
            var networks = hosts.SelectMany(h => h.Networks).Distinct().Select(n => Get<NetworkMo>(n)).ToList();
            // The port group type is always reported as "earlyBinding" and opaque networks are
            // always empty, whereas the real server reports each port group's configured binding
            // type and any opaque networks the hosts see.
            return new ConfigTarget
            {
                numCpus = hosts.Sum(h => h.hardware.cpuInfo.numCpuCores),
                datastore = datastores.Select(d => new VirtualMachineDatastoreInfo { name = d.name, datastore = d.summary, maxFileSize = d.Capacity }).ToArray(),
                network = networks.Where(n => !(n is DistributedVirtualPortgroupMo)).Select(n => new VirtualMachineNetworkInfo { name = n.name, network = n.summary }).ToArray(),
                distributedVirtualPortgroup = networks.OfType<DistributedVirtualPortgroupMo>().Select(p => new DistributedVirtualPortgroupInfo
                {
                    switchName = p.SwitchName,
                    switchUuid = p.SwitchUuid,
                    portgroupName = p.name,
                    portgroupKey = p.key,
                    portgroupType = "earlyBinding",
                    portgroup = p.Self
                }).ToArray(),
                opaqueNetwork = new OpaqueNetworkTargetInfo[0]
            };
        }

        internal VirtualMachineConfigOption QueryConfigOption(ManagedObjectReference environmentBrowser)
        {
            Get<EnvironmentBrowserMo>(environmentBrowser);
            // The same fixed option is returned for every browser: a version and the two default
            // IDE controllers, whereas the real server's config option also describes the
            // supported guest operating systems and hardware options and depends on the requested
            // key and host.
            return new VirtualMachineConfigOption { version = "vmx-11", defaultDevice = DefaultDevices() };
        }

        #endregion

        #region datastore files

        private static Regex GlobToRegex(string pattern, bool ignoreCase)
        {
            var expression = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return new Regex(expression, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }

        private static FileInfo[] MatchFiles(DatastoreMo datastore, string folder, HostDatastoreBrowserSearchSpec spec)
        {
            var patterns = (spec == null || spec.matchPattern == null ? new[] { "*" } : spec.matchPattern)
                .Select(p => GlobToRegex(p, spec != null && spec.searchCaseInsensitive)).ToList();
            // Folders are never listed here, and fileSize is always filled in, while the real
            // server also returns matching subfolders as folder entries and fills in size and
            // other details only when the spec's query flags ask for them.
            var files = datastore.Files
                .Where(f => !f.Key.EndsWith("/", StringComparison.Ordinal) && f.Key.StartsWith(folder, StringComparison.Ordinal) && f.Key.IndexOf('/', folder.Length) < 0)
                .Select(f => new FileInfo { path = f.Key.Substring(folder.Length), fileSize = f.Value.Size })
                .Where(f => patterns.Any(p => p.IsMatch(f.path)))
                .ToArray();
            return files.Length == 0 ? null : files;
        }

        private DatastoreMo DatastoreOfBrowser(ManagedObjectReference browser)
        {
            return Get<DatastoreMo>(Get<DatastoreBrowserMo>(browser).Datastore);
        }

        private static string FolderKey(string relative)
        {
            relative = (relative ?? string.Empty).Trim().Trim('/');
            return relative.Length == 0 ? string.Empty : relative + "/";
        }

        internal HostDatastoreBrowserSearchResults SearchDatastore(ManagedObjectReference browser, string datastorePath, HostDatastoreBrowserSearchSpec spec)
        {
            var datastore = DatastoreOfBrowser(browser);
            string relative;
            var named = SplitDatastorePath(datastorePath, out relative);
            if (named == null || named.Self.Value != datastore.Self.Value)
            {
                throw Fault(new InvalidArgument { invalidProperty = "datastorePath" }, string.Format(CultureInfo.InvariantCulture, "Invalid datastore path '{0}'.", datastorePath));
            }
            var folder = FolderKey(relative);
            if (folder.Length > 0 && !datastore.Files.ContainsKey(folder))
            {
                throw Fault(new InvalidArgument { invalidProperty = "datastorePath" }, string.Format(CultureInfo.InvariantCulture, "File {0} was not found", datastorePath));
            }
            return new HostDatastoreBrowserSearchResults { datastore = datastore.Self, folderPath = datastorePath, file = MatchFiles(datastore, folder, spec) };
        }

        internal HostDatastoreBrowserSearchResults[] SearchDatastoreSubFolders(ManagedObjectReference browser, string datastorePath, HostDatastoreBrowserSearchSpec spec)
        {
            var top = SearchDatastore(browser, datastorePath, spec);
            var datastore = DatastoreOfBrowser(browser);
            string relative;
            SplitDatastorePath(datastorePath, out relative);
            var start = FolderKey(relative);
            var results = new List<HostDatastoreBrowserSearchResults> { top };
            foreach (var folder in datastore.Files.Keys.Where(k => k.EndsWith("/", StringComparison.Ordinal) && k.StartsWith(start, StringComparison.Ordinal) && k != start).ToList())
            {
                results.Add(new HostDatastoreBrowserSearchResults
                {
                    datastore = datastore.Self,
                    folderPath = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", datastore.name, folder),
                    file = MatchFiles(datastore, folder, spec)
                });
            }
            // Folders where nothing matches are not reported.
            return results.Where(r => r.file != null).ToArray();
        }

        internal void MakeDirectory(string name, bool createParents)
        {
            string relative;
            var datastore = SplitDatastorePath(name, out relative);
            var folder = FolderKey(relative);
            if (datastore == null || folder.Length == 0)
            {
                throw Fault(new InvalidArgument { invalidProperty = "name" }, string.Format(CultureInfo.InvariantCulture, "Invalid datastore path '{0}'.", name));
            }
            if (datastore.Files.ContainsKey(folder))
            {
                throw Fault(new FileAlreadyExists { file = name }, string.Format(CultureInfo.InvariantCulture, "Cannot complete the operation because the file or folder {0} already exists", name));
            }
            var parent = folder.Substring(0, folder.TrimEnd('/').LastIndexOf('/') + 1);
            if (parent.Length > 0 && !datastore.Files.ContainsKey(parent) && !createParents)
            {
                // A missing parent folder is reported here as InvalidArgument, while the real
                // server raises FileNotFound.
                throw Fault(new InvalidArgument { invalidProperty = "name" }, string.Format(CultureInfo.InvariantCulture, "File [{0}] {1} was not found", datastore.name, parent));
            }
            datastore.Files[folder] = new DatastoreFile();
            for (; parent.Length > 0; parent = parent.Substring(0, parent.TrimEnd('/').LastIndexOf('/') + 1))
            {
                if (!datastore.Files.ContainsKey(parent))
                {
                    datastore.Files[parent] = new DatastoreFile();
                }
            }
        }

        internal void DeleteDatastorePath(string name)
        {
            string relative;
            var datastore = SplitDatastorePath(name, out relative);
            if (datastore == null)
            {
                throw Fault(new InvalidArgument { invalidProperty = "name" }, string.Format(CultureInfo.InvariantCulture, "Invalid datastore path '{0}'.", name));
            }
            relative = (relative ?? string.Empty).Trim();
            var folder = FolderKey(relative);
            var victims = datastore.Files.Keys.Where(k => k == relative || (folder.Length > 0 && k.StartsWith(folder, StringComparison.Ordinal))).ToList();
            if (victims.Count == 0)
            {
                // A path that matches nothing is reported here as InvalidArgument, while the real
                // server raises FileNotFound for a missing datastore file.
                throw Fault(new InvalidArgument { invalidProperty = "name" }, string.Format(CultureInfo.InvariantCulture, "File {0} was not found", name));
            }
            foreach (var victim in victims)
            {
                datastore.Files.Remove(victim);
            }
        }

        #endregion

        #region storage DRS

        private long RequiredBytes(StoragePlacementSpec spec)
        {
            switch (spec.type)
            {
                case "clone":
                case "relocate":
                    var vm = Get<VirtualMachineMo>(spec.vm);
                    return vm.config.hardware.device.OfType<VirtualDisk>().Sum(d => d.capacityInKB * 1024);
                default:
                    var config = spec.configSpec ?? (spec.cloneSpec == null ? null : spec.cloneSpec.config);
                    return config == null || config.deviceChange == null ? 0
                        : config.deviceChange.Where(c => c.operation == VirtualDeviceConfigSpecOperation.add).Select(c => c.device).OfType<VirtualDisk>().Sum(d => d.capacityInKB * 1024);
            }
        }

        internal StoragePlacementResult RecommendDatastores(StoragePlacementSpec spec)
        {
            var podSelection = spec.podSelectionSpec ?? new StorageDrsPodSelectionSpec();
            var podRef = podSelection.storagePod
                ?? (podSelection.initialVmConfig ?? new VmPodConfigForPlacement[0]).Select(c => c.storagePod).FirstOrDefault(p => p != null);
            if (podRef == null)
            {
                throw Fault(new InvalidArgument { invalidProperty = "podSelectionSpec" }, "A datastore cluster is required.");
            }
            var pod = Get<StoragePodMo>(podRef);
            if (spec.type == "relocate" && spec.vm != null && spec.vm.type != "VirtualMachine")
            {
                throw Fault(new InvalidArgument { invalidProperty = "vm" }, "A specified parameter was not correct: vm");
            }
            var host = spec.host != null ? Get<HostMo>(spec.host) : null;
            var required = RequiredBytes(spec);
            // One datastore is chosen, the one in the cluster with the most free space that fits
            // the disks' full capacity, thin or not, and it is offered as a single recommendation
            // with a fixed rating. The real storage DRS also weighs I/O load and affinity rules
            // and can return several ranked recommendations.
            var destination = pod.Children.Select(c => Get<DatastoreMo>(c))
                .Where(d => host == null || d.Hosts.Contains(host.Self))
                .OrderByDescending(d => d.FreeSpace)
                .FirstOrDefault(d => d.FreeSpace >= required);
            if (destination == null)
            {
                return new StoragePlacementResult
                {
                    recommendations = new ClusterRecommendation[0],
                    drsFault = new LocalizedMethodFault { fault = new NoDiskSpace { datastore = pod.name }, localizedMessage = string.Format(CultureInfo.InvariantCulture, "Insufficient disk space on datastore cluster '{0}'.", pod.name) }
                };
            }
            var key = "rec-" + (placements.Count + 1).ToString(CultureInfo.InvariantCulture);
            placements[key] = new Placement { Spec = Copy(spec), Destination = destination };
            return new StoragePlacementResult
            {
                recommendations = new[]
                {
                    new ClusterRecommendation
                    {
                        key = key, type = "V1", rating = 5, reason = "storagePlacement",
                        action = new[] { new StoragePlacementAction { vm = spec.vm, destination = destination.Self } }
                    }
                }
            };
        }

        internal object ApplyStorageDrsRecommendation(string[] keys)
        {
            Placement placement;
            // Only the first key is applied and any further keys are ignored, while the real
            // server applies every recommendation listed in the call.
            if (keys == null || keys.Length == 0 || !placements.TryGetValue(keys[0], out placement))
            {
                throw Fault(new InvalidArgument { invalidProperty = "key" }, "The recommendation does not exist.");
            }
            placements.Remove(keys[0]);
            var spec = placement.Spec;
            var destination = placement.Destination;
            ManagedObjectReference vmRef;
            switch (spec.type)
            {
                case "clone":
                    var cloneSpec = spec.cloneSpec;
                    cloneSpec.location = cloneSpec.location ?? new VirtualMachineRelocateSpec();
                    cloneSpec.location.datastore = destination.Self;
                    cloneSpec.location.pool = cloneSpec.location.pool ?? spec.resourcePool;
                    cloneSpec.location.host = cloneSpec.location.host ?? spec.host;
                    vmRef = CloneVm(Get<VirtualMachineMo>(spec.vm), Get<FolderMo>(spec.folder), spec.cloneName, cloneSpec).Self;
                    break;
                case "create":
                    spec.configSpec.files = new VirtualMachineFileInfo { vmPathName = "[" + destination.name + "]" };
                    vmRef = CreateVm(Get<FolderMo>(spec.folder), Get<ResourcePoolMo>(spec.resourcePool), spec.host == null ? null : Get<HostMo>(spec.host), spec.configSpec).Self;
                    break;
                case "reconfigure":
                    var vm = Get<VirtualMachineMo>(spec.vm);
                    ApplyConfigSpec(vm, spec.configSpec, destination, FolderOfFile(vm.config.files.vmPathName));
                    WriteVmx(vm);
                    vmRef = vm.Self;
                    break;
                default:
                    var relocateSpec = spec.relocateSpec ?? new VirtualMachineRelocateSpec();
                    relocateSpec.datastore = destination.Self;
                    RelocateVm(Get<VirtualMachineMo>(spec.vm), relocateSpec);
                    vmRef = spec.vm;
                    break;
            }
            return new ApplyStorageRecommendationResult { vm = Copy(vmRef) };
        }

        internal void ConfigureStorageDrsForPod(ManagedObjectReference pod, StorageDrsConfigSpec spec)
        {
            var podMo = Get<StoragePodMo>(pod);
            var podConfig = podMo.podStorageDrsEntry.storageDrsConfig.podConfig;
            var options = (podConfig.option ?? new OptionValue[0]).ToList();
            // Only the pod's advanced options are changed; any other settings in the spec are
            // ignored, whereas the real server also applies settings such as enabling storage DRS,
            // I/O load balancing, thresholds and per-machine settings.
            if (spec.podConfigSpec != null && spec.podConfigSpec.option != null)
            {
                foreach (var optionSpec in spec.podConfigSpec.option)
                {
                    options.RemoveAll(o => o.key == optionSpec.option.key);
                    if (optionSpec.operation != ArrayUpdateOperation.remove)
                    {
                        options.Add(Copy(optionSpec.option));
                    }
                }
            }
            podConfig.option = options.ToArray();
        }

        #endregion

        #region performance

        private int CounterKey(string counterName)
        {
            var manager = Get<PerformanceManagerMo>(Content.perfManager);
            var counter = manager.perfCounter.FirstOrDefault(c => c.groupInfo.key + "." + c.nameInfo.key + "." + c.rollupType == counterName);
            return counter == null ? -1 : counter.key;
        }

        private IEnumerable<PerfSample> Samples(ManagedObjectReference entity, int interval, DateTime? begin, DateTime? end)
        {
            return PerfSamples.Where(s => s.Entity == entity.Value && s.Interval == interval
                && (begin == null || s.Timestamp > begin.Value) && (end == null || s.Timestamp <= end.Value));
        }

        internal PerfMetricId[] QueryAvailablePerfMetric(ManagedObjectReference entity, DateTime? begin, DateTime? end, int interval)
        {
            GetMo(entity);
            return Samples(entity, interval, begin, end).Select(s => CounterKey(s.Counter)).Where(k => k > 0).Distinct()
                .Select(k => new PerfMetricId { counterId = k, instance = string.Empty }).ToArray();
        }

        internal PerfEntityMetricBase[] QueryPerf(PerfQuerySpec[] specs)
        {
            var result = new List<PerfEntityMetricBase>();
            foreach (var spec in specs)
            {
                // A spec with no metric ids gives no counters, so the entity is skipped below,
                // whereas the real server returns all available metrics when none are named.
                var counters = spec.metricId == null ? new int[0] : spec.metricId.Select(m => m.counterId).ToArray();
                // The spec's maxSample and format are ignored here, so every matching sample is
                // returned as an integer series, while the real server limits the count to
                // maxSample and can return CSV output.
                var samples = Samples(spec.entity, spec.intervalIdSpecified ? spec.intervalId : 300, spec.startTimeSpecified ? spec.startTime : (DateTime?)null, spec.endTimeSpecified ? spec.endTime : (DateTime?)null)
                    .Where(s => counters.Contains(CounterKey(s.Counter))).ToList();
                if (samples.Count == 0)
                {
                    continue;
                }
                var times = samples.Select(s => s.Timestamp).Distinct().OrderBy(t => t).ToList();
                result.Add(new PerfEntityMetric
                {
                    entity = Copy(spec.entity),
                    sampleInfo = times.Select(t => new PerfSampleInfo { timestamp = t, interval = spec.intervalId }).ToArray(),
                    value = counters.Select(c => (PerfMetricSeries)new PerfMetricIntSeries
                    {
                        id = new PerfMetricId { counterId = c, instance = string.Empty },
                        value = times.Select(t => samples.Where(s => s.Timestamp == t && CounterKey(s.Counter) == c).Select(s => s.Value).DefaultIfEmpty(-1).First()).ToArray()
                    }).ToArray()
                });
            }
            return result.ToArray();
        }

        #endregion

        #region OVF import

        /// <summary>
        /// Reads an OVF descriptor: the machine's name, CPU count, memory and disks (with the files
        /// that fill them).
        /// </summary>
        internal OvfCreateImportSpecResult CreateImportSpec(string ovfDescriptor, ManagedObjectReference datastore, OvfCreateImportSpecParams parameters)
        {
            var datastoreMo = Get<DatastoreMo>(datastore);
            var document = new XmlDocument();
            document.XmlResolver = null;
            try
            {
                document.LoadXml(ovfDescriptor);
            }
            catch (XmlException e)
            {
                return new OvfCreateImportSpecResult { error = new[] { new LocalizedMethodFault { fault = new InvalidArgument { invalidProperty = "ovfDescriptor" }, localizedMessage = e.Message } } };
            }
            Func<XmlNode, string, string> attribute = (node, localName) =>
                node.Attributes.Cast<XmlAttribute>().Where(a => a.LocalName == localName).Select(a => a.Value).FirstOrDefault();
            var elements = document.GetElementsByTagName("*").Cast<XmlElement>().ToList();
            var files = elements.Where(e => e.LocalName == "File").ToDictionary(e => attribute(e, "id"), e => e);
            var disks = elements.Where(e => e.LocalName == "Disk").ToDictionary(e => attribute(e, "diskId"), e => e);
            var system = elements.FirstOrDefault(e => e.LocalName == "VirtualSystem");
            if (system == null)
            {
                return new OvfCreateImportSpecResult { error = new[] { new LocalizedMethodFault { fault = new InvalidArgument { invalidProperty = "ovfDescriptor" }, localizedMessage = "The descriptor has no virtual system." } } };
            }
            var name = parameters != null && !string.IsNullOrEmpty(parameters.entityName) ? parameters.entityName : attribute(system, "id");
            // The guest id is always "otherGuest" and only CPU, memory and disk items are read,
            // whereas the real OVF manager maps the descriptor's operating system section to a
            // guest id and also handles networks, properties and warnings.
            var configSpec = new VirtualMachineConfigSpec
            {
                name = name,
                guestId = "otherGuest",
                files = new VirtualMachineFileInfo { vmPathName = "[" + datastoreMo.name + "]" },
                deviceChange = new[] { new VirtualDeviceConfigSpec { operation = VirtualDeviceConfigSpecOperation.add, device = new VirtualLsiLogicController { key = -100 } } }
            };
            var fileItems = new List<OvfFileItem>();
            var changes = configSpec.deviceChange.ToList();
            foreach (var item in system.GetElementsByTagName("*").Cast<XmlElement>().Where(e => e.LocalName == "Item"))
            {
                Func<string, string> value = localName => item.ChildNodes.Cast<XmlNode>().Where(n => n.LocalName == localName).Select(n => n.InnerText.Trim()).FirstOrDefault();
                switch (value("ResourceType"))
                {
                    case "3":
                        configSpec.numCPUs = int.Parse(value("VirtualQuantity"), CultureInfo.InvariantCulture);
                        configSpec.numCPUsSpecified = true;
                        break;
                    case "4":
                        configSpec.memoryMB = long.Parse(value("VirtualQuantity"), CultureInfo.InvariantCulture);
                        configSpec.memoryMBSpecified = true;
                        break;
                    case "17":
                        var hostResource = value("HostResource") ?? string.Empty;
                        XmlElement disk;
                        if (!disks.TryGetValue(hostResource.Substring(hostResource.LastIndexOf('/') + 1), out disk))
                        {
                            continue;
                        }
                        var unit = fileItems.Count;
                        var units = attribute(disk, "capacityAllocationUnits") ?? "byte";
                        var capacity = long.Parse(attribute(disk, "capacity"), CultureInfo.InvariantCulture) * (units.Contains("2^30") ? 1L << 30 : units.Contains("2^20") ? 1L << 20 : 1L);
                        changes.Add(new VirtualDeviceConfigSpec
                        {
                            operation = VirtualDeviceConfigSpecOperation.add,
                            fileOperation = VirtualDeviceConfigSpecFileOperation.create,
                            fileOperationSpecified = true,
                            device = new VirtualDisk { key = -200 - unit, controllerKey = -100, unitNumber = unit, unitNumberSpecified = true, capacityInKB = capacity / 1024, backing = new VirtualDiskFlatVer2BackingInfo { fileName = string.Empty, diskMode = "persistent" } }
                        });
                        XmlElement file;
                        var fileRef = attribute(disk, "fileRef");
                        if (fileRef != null && files.TryGetValue(fileRef, out file))
                        {
                            var size = attribute(file, "size");
                            fileItems.Add(new OvfFileItem
                            {
                                deviceId = string.Format(CultureInfo.InvariantCulture, "/{0}/VirtualLsiLogicController0:{1}", name, unit),
                                path = attribute(file, "href"),
                                size = size == null ? 0 : long.Parse(size, CultureInfo.InvariantCulture),
                                create = false
                            });
                        }
                        break;
                }
            }
            configSpec.deviceChange = changes.ToArray();
            return new OvfCreateImportSpecResult { importSpec = new VirtualMachineImportSpec { configSpec = configSpec }, fileItem = fileItems.ToArray() };
        }

        internal ManagedObjectReference ImportVApp(string serverUrl, ManagedObjectReference pool, ImportSpec spec, ManagedObjectReference folder, ManagedObjectReference host)
        {
            var importSpec = spec as VirtualMachineImportSpec;
            if (importSpec == null || folder == null)
            {
                throw Fault(new InvalidArgument { invalidProperty = folder == null ? "folder" : "spec" }, "A specified parameter was not correct.");
            }
            var vm = CreateVm(Get<FolderMo>(folder), Get<ResourcePoolMo>(pool), host == null ? null : Get<HostMo>(host), importSpec.configSpec);
            var lease = Add(new HttpNfcLeaseMo(), "session[" + Guid.NewGuid().ToString("N") + "]");
            var baseUrl = new Uri(serverUrl).GetLeftPart(UriPartial.Authority);
            lease.info = new HttpNfcLeaseInfo
            {
                lease = lease.Self,
                entity = vm.Self,
                deviceUrl = vm.config.hardware.device.OfType<VirtualDisk>().Select((d, i) => new HttpNfcLeaseDeviceUrl
                {
                    key = "/" + vm.Self.Value + "/" + d.key.ToString(CultureInfo.InvariantCulture),
                    importKey = string.Format(CultureInfo.InvariantCulture, "/{0}/VirtualLsiLogicController0:{1}", vm.name, d.unitNumber),
                    url = string.Format(CultureInfo.InvariantCulture, "{0}/nfc/{1}/disk-{2}.vmdk", baseUrl, lease.Self.Value, i)
                }).ToArray()
            };
            return Copy(lease.Self);
        }

        internal void CompleteLease(ManagedObjectReference lease, bool succeeded, LocalizedMethodFault fault)
        {
            var leaseMo = Get<HttpNfcLeaseMo>(lease);
            if (leaseMo.State != "ready")
            {
                throw InvalidState("The lease is no longer ready.");
            }
            leaseMo.State = succeeded ? "done" : "error";
            if (!succeeded)
            {
                // An abort destroys the machine the import created, as the real server does when a
                // lease is aborted; here a single call with a success flag does the work of the
                // server's separate complete and abort methods.
                leaseMo.error = fault ?? new LocalizedMethodFault { fault = new MethodFault(), localizedMessage = "The import was aborted." };
                Mo entity;
                if (objects.TryGetValue(leaseMo.info.entity.Value, out entity))
                {
                    DestroyVm((VirtualMachineMo)entity);
                }
            }
        }

        internal void LeaseProgress(ManagedObjectReference lease, int percent)
        {
            var leaseMo = Get<HttpNfcLeaseMo>(lease);
            if (leaseMo.State != "ready")
            {
                throw InvalidState("The lease is no longer ready.");
            }
            leaseMo.Progress = percent;
        }

        #endregion
    }
}
