/*
 * Enumerates the Hyper-V virtual machines through WMI and turns each one into a
 * HyperVVirtualMachine carrying processor count, memory, network adapters, CD-ROMs, disks, state,
 * BIOS data, host identity and power timestamps. ExecuteImpl asks the manager service for the VMs
 * and builds each one through CreateMachineFromWmiComputerSystemInstance, which calls the helper
 * methods in a fixed order. Most helpers select setting objects whose InstanceID contains
 * "Microsoft:" followed by the VM's Name. If building one VM throws, the error is logged and that
 * VM is left out, so the other VMs are still collected.
 */
using System;
using System.IO;
using System.Management;

using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.HyperV;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;
using ComputerSystem = WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetMachinesRequest : HyperVQueryRequest<HyperVGetMachinesRequestData>
    {
        /// <summary>
        /// Empty until ExecuteImpl runs; each machine that is built without error is appended in
        /// enumeration order.
        /// </summary>
        public virtual ManagementObjectCollection<HyperVVirtualMachine> Machines
        {
            get
            {
                return _machines;
            }
        }

        private readonly ManagementObjectCollection<HyperVVirtualMachine> _machines = new ManagementObjectCollection<HyperVVirtualMachine>();

        public HyperVGetMachinesRequest(HyperVGetMachinesRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        /// <summary>
        /// Asks the virtual system service for one summary value and reads NumberOfProcessors from
        /// the first entry it returns, so an empty result throws and the whole machine is skipped.
        /// </summary>
        private uint GetNumberOfProcessors(ComputerSystem computerSystem)
        {
            var virtualSystemSummaryInformation = VirtualSystemService.GetSummaryInformation(computerSystem, new uint[] { 4 });
            return virtualSystemSummaryInformation[0].NumberOfProcessors;
        }

        private ulong GetBytesOfMemory(ComputerSystem computerSystem)
        {
            // The % wildcards match any InstanceID that contains "Microsoft:" followed by the VM's
            // Name.
            var memorySettingDataWmiQuery = string.Format("InstanceID LIKE '%Microsoft:{0}%'", computerSystem.Name);

            ulong memoryBytes = 0;

            // Only one memory setting object is read, so the sum starts at zero and receives a
            // single value.
            using (var memorySetting = new MemorySettingData(ManagerService.CreateWmiObject(WmiClasses.MemorySettingData, memorySettingDataWmiQuery)))
            {
                // VirtualQuantity is scaled from megabytes to bytes in ulong arithmetic, for
                // example 2048 becomes 2048 * 1024 * 1024 = 2147483648.
                memoryBytes += memorySetting.VirtualQuantity * 1024ul * 1024ul;
            }

            return memoryBytes;
        }

        /// <summary>
        /// Takes a MAC address that is missing its colon characters and
        /// adds them back.
        /// </summary>
        public static string GetFormattedMacAddressFromString(string unformattedMacAddress)
        {
            // Needs at least 12 characters: a shorter string throws IndexOutOfRangeException and
            // any characters after the twelfth are dropped. For example "00155D0A0B0C" becomes
            // "00:15:5D:0A:0B:0C".
            return string.Format("{0}{1}:{2}{3}:{4}{5}:{6}{7}:{8}{9}:{10}{11}", unformattedMacAddress[0],
                                                    unformattedMacAddress[1], unformattedMacAddress[2],
                                                    unformattedMacAddress[3], unformattedMacAddress[4],
                                                    unformattedMacAddress[5], unformattedMacAddress[6],
                                                    unformattedMacAddress[7], unformattedMacAddress[8],
                                                    unformattedMacAddress[9], unformattedMacAddress[10],
                                                    unformattedMacAddress[11]);
        }

        /// <summary>
        /// Gets the Emulated ethernet port models that are attached to a
        /// Virtual Machine and adds them to the Machine in a Virtual
        /// Machine TM format
        /// </summary>
        private void AddVirtualEmulatedInterfacesToMachine(ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            // Uses the same InstanceID filter as the memory lookup, applied to emulated ethernet
            // port settings.
            var emulatedNetworkAdapterWmiQuery = string.Format("InstanceID LIKE '%Microsoft:{0}%'", computerSystem.Name);

            using (var emulatedEthernetPortCollection = ManagerService.CreateWmiObjects(WmiClasses.EmulatedEthernetPortSettingData, emulatedNetworkAdapterWmiQuery))
            {
                foreach (var wmiObject in emulatedEthernetPortCollection)
                {
                    var emulatedEthernetPort = new EmulatedEthernetPortSettingData(wmiObject);

                    // The adapter's Address is expected to hold the 12 characters of a MAC address
                    // without separators.
                    var address = new MacAddress(GetFormattedMacAddressFromString(emulatedEthernetPort.Address));

                    var networkInterfaceCard = new HyperVNetworkInterfaceCard(emulatedEthernetPort.ElementName, emulatedEthernetPort.Description, NetworkInterfaceCardType.Emulated, address);
                    // Any exception while resolving the switch port or the switch is swallowed,
                    // and that adapter is then left off the machine; this includes an empty
                    // Connection array. The remaining adapters are still processed.
                    try
                    {
                        // The first Connection entry is used as the WMI object path of the switch
                        // port that the adapter is connected to.
                        var switchPort = new SwitchPort(ManagerService.ManagementScope, new System.Management.ManagementPath(emulatedEthernetPort.Connection[0]));
                        using (switchPort)
                        {
                            // The switch is looked up by the port's SystemName, and the same value
                            // becomes the adapter's ParentIdentity.
                            var virtualSwitch = new VirtualSwitch(ManagerService.ManagementScope, WmiClasses.VirtualSwitch, switchPort.SystemName);
                            networkInterfaceCard.Identity = emulatedEthernetPort.InstanceID;
                            networkInterfaceCard.ParentIdentity = switchPort.SystemName;
                            networkInterfaceCard.NetworkName = virtualSwitch.ElementName;

                            machine.NetworkInterfaceCards.Add(networkInterfaceCard);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Synthetic ethernet port models that are attached to a 
        /// Virtual Machine and adds them to the Machine in a Virtual
        /// Machine TM format
        /// </summary>
        private void AddVirtualSytheticInterfacesToMachine(ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            // Same InstanceID filter as the emulated adapters, applied to synthetic ethernet port
            // settings.
            var syntheticNetworkAdapterWmiQuery = string.Format("InstanceID LIKE '%Microsoft:{0}%'", computerSystem.Name);

            using (var emulatedEthernetPortCollection = ManagerService.CreateWmiObjects(WmiClasses.SyntheticEthernetPortSettingData, syntheticNetworkAdapterWmiQuery))
            {
                foreach (var wmiObject in emulatedEthernetPortCollection)
                {
                    var emulatedEthernetPort = new SyntheticEthernetPortSettingData(wmiObject);

                    var address = new MacAddress(GetFormattedMacAddressFromString(emulatedEthernetPort.Address));

                    var networkInterfaceCard = new HyperVNetworkInterfaceCard(emulatedEthernetPort.ElementName, emulatedEthernetPort.Description, NetworkInterfaceCardType.Emulated, address);
                    // There is no try here, so any exception reaching the switch port or switch
                    // aborts the whole machine, and ExecuteImpl logs that machine and skips it.
                    var switchPort = new SwitchPort(ManagerService.ManagementScope, new System.Management.ManagementPath(emulatedEthernetPort.Connection[0]));
                    var virtualSwitch = new VirtualSwitch(ManagerService.ManagementScope, WmiClasses.VirtualSwitch, switchPort.SystemName);

                    networkInterfaceCard.Identity = emulatedEthernetPort.InstanceID;
                    networkInterfaceCard.ParentIdentity = switchPort.SystemName;
                    networkInterfaceCard.NetworkName = virtualSwitch.ElementName;
                    machine.NetworkInterfaceCards.Add(networkInterfaceCard);

                    // The port is disposed after its SystemName has been copied to the adapter.
                    switchPort.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the ethernet port models that are attached to a Virtual
        /// Machine and adds them to the Machine in a Virtual Machine TM
        /// format
        /// </summary>
        private void AddVirtualInterfacesToMachine(ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            // Emulated adapters are added first, so they come before synthetic ones in
            // NetworkInterfaceCards.
            AddVirtualEmulatedInterfacesToMachine(computerSystem, machine);
            AddVirtualSytheticInterfacesToMachine(computerSystem, machine);
        }

        /// <summary>
        /// Looks for the image resource whose Parent is the DVD drive's WMI path and writes its
        /// file name and size into the ref arguments. The file name is set whenever exactly one
        /// image is found, but the size is set only if WMI reports that the file exists, so a
        /// missing file gives a name with size 0.
        /// </summary>
        private void GetVirtualCdRomNameAndSize(ComputerSystem computerSystem, ResourceAllocationSettingData dvdDrive, ref ulong isoImageFileSize, ref string isoImageFilename)
        {
            // The drive's WMI path is turned into a WQL string literal so that the Parent
            // comparison is valid WQL.
            var dvdWmiQuery = string.Format("Parent={0}", ManagerService.ToWqlStringLiteral(dvdDrive.Path.Path));
            
            using (var isoImages = ImageService.CreateWmiObjects(WmiClasses.ResourceAllocationSettingData, dvdWmiQuery))
            {
                // Zero matches, such as an empty drive, or more than one match leave both ref
                // values as the caller set them.
                if (isoImages.Count != 1)
                {
                    return;
                }

                // The single element is read by advancing an enumerator once.
                var isoImagesEnumerator = isoImages.GetEnumerator();
                isoImagesEnumerator.MoveNext();
                var isoImage = new ResourceAllocationSettingData((ManagementObject) isoImagesEnumerator.Current);
                // The first Connection entry of the image resource is taken as the ISO file path.
                isoImageFilename = isoImage.Connection[0];

                var wmiFileManagementService = new WmiFileManagementService(ManagementScope);
                if ( wmiFileManagementService.FileExists(isoImageFilename) )
                {
                    isoImageFileSize = wmiFileManagementService.FileSizeInBytes(isoImageFilename);
                }
            }
        }

        private CdRom GetVirtualCdRom(ComputerSystem computerSystem, ResourceAllocationSettingData dvdDrive)
        {
            // These defaults remain for an empty drive: size 0, an empty file name, and so
            // IsCdInserted false.
            ulong isoImageSize = 0;
            string isoImageFilename = string.Empty;

            GetVirtualCdRomNameAndSize(computerSystem, dvdDrive, ref isoImageSize, ref isoImageFilename);

            var virtualCdRom = new CdRom(dvdDrive.ElementName, dvdDrive.Description, isoImageSize);

            // The Identity property typically would be the CD-ROM's Image property, but since ISO images aren't identified in
            // HyperV, we just set it to the filename for ease of use.
            virtualCdRom.Identity = isoImageFilename;
            virtualCdRom.ParentIdentity = dvdDrive.InstanceID;

            virtualCdRom.IsoImageName = isoImageFilename;
            virtualCdRom.SizeInBytes = isoImageSize;
            // No storage pool is set for a mounted ISO, unlike disks, which always get "default".
            virtualCdRom.StoragePoolName = null;
            // A file name counts as inserted even when its size could not be read, for example a
            // path whose file no longer exists.
            virtualCdRom.IsCdInserted = !string.IsNullOrEmpty(isoImageFilename);

            return virtualCdRom;
        }

        private void AddVirtualCdRomsToMachine(ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            // Selects this VM's resource settings with the given resource type and the synthetic
            // DVD drive subtype; each match becomes one CdRom on the machine.
            var dvdDriveWmiQuery = string.Format("InstanceID LIKE '%Microsoft:{0}%' AND ResourceType='{1}' AND ResourceSubType='{2}'",
                                                 computerSystem.Name, 16, "Microsoft Synthetic DVD Drive");

            using (var dvdDriveCollection = ImageService.CreateWmiObjects(WmiClasses.ResourceAllocationSettingData, dvdDriveWmiQuery))
            {
                foreach (var wmiObject in dvdDriveCollection)
                {
                    var dvdDrive = new ResourceAllocationSettingData((ManagementObject) wmiObject);

                    var virtualCdRom = GetVirtualCdRom(computerSystem, dvdDrive);
                    machine.CdRoms.Add(virtualCdRom);
                }
            }
        }

        /// <summary>
        /// Returns the disk's maximum internal size. If the lookup fails it logs the first
        /// Connection path, or null when there is none, and returns 0, so the disk is still listed.
        /// </summary>
        private ulong GetSizeOfDiskInBytes(ResourceAllocationSettingData diskDrive)
        {
            try
            {
                var diskInfo = ImageService.GetVirtualHardDiskInfo(diskDrive);
                return diskInfo.MaxInternalSize;
            }
            catch (Exception e)
            {
                Logs.WriteErrorFormatted(Resources.GetVirtualHardDiskInfoFailed, diskDrive.Connection != null && diskDrive.Connection.Length > 0 ? diskDrive.Connection[0] : null);
                Logs.WriteError(e);
                return 0;
            }
        }
        
        /// <summary>
        /// A disk counts as thin provisioned only if its image type is Dynamic; a failed lookup is
        /// logged and counts as not thin.
        /// </summary>
        private bool IsThinProvisioned(ResourceAllocationSettingData diskDrive)
        {
            try
            {
                var diskInfo = ImageService.GetVirtualHardDiskInfo(diskDrive);

                return diskInfo.Type == WmiVirtualHardDiskImageType.Dynamic;
            }
            catch (Exception e)
            {
                Logs.WriteErrorFormatted(Resources.GetVirtualHardDiskInfoFailed, diskDrive.Connection != null && diskDrive.Connection.Length > 0 ? diskDrive.Connection[0] : null);
                Logs.WriteError(e);
                return false;
            }
        }

        /// <summary>
        /// Adds one HyperVDisk per virtual hard disk setting of this VM, all placed in the
        /// "default" storage pool whose identity comes from the request's cache. The machine's
        /// IsThinProvision is taken from the first disk, and later disks that differ are only
        /// logged.
        /// </summary>
        private void AddVirtualDisksToMachine(ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            var hardDiskDriveWmiQuery = string.Format("InstanceID LIKE '%Microsoft:{0}%' AND ResourceType='{1}' AND ResourceSubType='{2}'",
                                                      computerSystem.Name, 21, "Microsoft Virtual Hard Disk");

            using (var diskDriveCollection = ImageService.CreateWmiObjects(WmiClasses.ResourceAllocationSettingData, hardDiskDriveWmiQuery))
            {
                foreach (var wmiObject in diskDriveCollection)
                {
                    var diskDrive = new ResourceAllocationSettingData(wmiObject);

                    var diskDriveSize = GetSizeOfDiskInBytes(diskDrive);

                    var path = diskDrive.Connection[0];

                    // The disk name is the file name without extension, for example
                    // "D:\\VMs\\web01.vhd" gives "web01".
                    string name = Path.GetFileNameWithoutExtension(path);
                    const string storagePoolName = "default";

                    var hyperVDisk = new HyperVDisk(
                        name: name,
                        description: diskDrive.Description,
                        sizeInBytes: diskDriveSize,
                        diskMode: DiskMode.Persistent, // Default
                        bootableType: BootableType.NonBootable);

                    hyperVDisk.Identity = diskDrive.InstanceID;
                    // The cache is indexed by the same "default" key that becomes StoragePoolName.
                    hyperVDisk.ParentIdentity = base.RequestData.StoragePoolIdentityCache[storagePoolName];
                    hyperVDisk.StoragePoolName = storagePoolName;

                    hyperVDisk.Path = path;

                    var disk = hyperVDisk;
                    machine.Disks.Add(disk);

                    var isThinProvisioned = IsThinProvisioned(diskDrive);
                    // Only the first disk sets the value; a machine with no disks leaves
                    // IsThinProvision as it was.
                    if (!machine.IsThinProvision.HasValue)
                    {
                        machine.IsThinProvision = isThinProvisioned; // All disks should be the same
                    }
                    
                    // For disks that are dynamic then fixed, IsThinProvision stays true and one
                    // info message names the fixed disk; the machine value is never changed
                    // afterwards.
                    if (machine.IsThinProvision.Value != isThinProvisioned)
                    {
                        var mismatchedThinProvision = string.Format(Resources.MachineDiskThinProvisionMismatchTemplate,
                                                                    machine.Name,
                                                                    machine.IsThinProvision.Value,
                                                                    name,
                                                                    isThinProvisioned);
                        Logs.WriteInfo(mismatchedThinProvision);
                    }
                }
            }
        }

        private void SetMachineStateOnMachine(ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            // Maps WMI EnabledState to MachineState: Starting and Stopping count as Running,
            // Deleted counts as Stopped, and Paused, Pausing or any value not listed become
            // UNKNOWN.
            var machineState = (ComputerSystemEnabledState)computerSystem.EnabledState;

            switch (machineState)
            {
                case ComputerSystemEnabledState.Enabled:
                case ComputerSystemEnabledState.Starting:
                case ComputerSystemEnabledState.Stopping:
                    machine.MachineState = MachineState.Running;
                    break;

                case ComputerSystemEnabledState.Disabled:
                case ComputerSystemEnabledState.Deleted:
                    machine.MachineState = MachineState.Stopped;
                    break;

                case ComputerSystemEnabledState.Suspended:
                    machine.MachineState = MachineState.Suspended;
                    break;

                case ComputerSystemEnabledState.Unknown:
                case ComputerSystemEnabledState.Paused:
                case ComputerSystemEnabledState.Pausing:
                default:
                    {
                        machine.MachineState = MachineState.UNKNOWN;
                    }
                    break;
            }
        }

        /// <summary>
        /// Appends one BootableDevice per recognised boot entry, keeping the WMI order. Legacy maps
        /// to Network, unrecognised values are skipped, and no entry names a specific device.
        /// </summary>
        private void SetBiosBootOrderOnMachine(HyperVVirtualMachine machine, ushort[] biosBootOrder)
        {
            foreach (var wmiBiosBootOrder in biosBootOrder)
            {
                var bootOrder = (BiosElementBootOrder) wmiBiosBootOrder;
                switch (bootOrder)
                {
                    case BiosElementBootOrder.Floppy:
                        machine.BootOrder.Add(new BootableDevice(null, BootableDeviceType.Floppy));
                        break;
                    case BiosElementBootOrder.CDRom:
                        machine.BootOrder.Add(new BootableDevice(null, BootableDeviceType.Cd));
                        break;
                    case BiosElementBootOrder.Disk:
                        machine.BootOrder.Add(new BootableDevice(null, BootableDeviceType.Disk));
                        break;
                    case BiosElementBootOrder.Legacy:
                        machine.BootOrder.Add(new BootableDevice(null, BootableDeviceType.Network));
                        break;
                }
            }
        }

        private void SetBiosInformationOnMachine(ComputerSystem computerSystem, HyperVVirtualMachine machine)
        {
            using (var virtualSystemSettingData = VirtualSystemService.CreateVirtualSystemSettingData(computerSystem))
            {
                // The Guid string constructor throws on a malformed BIOSGUID, which aborts this
                // machine in ExecuteImpl.
                machine.BiosGuid = new Guid(virtualSystemSettingData.BIOSGUID);
                SetBiosBootOrderOnMachine(machine, virtualSystemSettingData.BootOrder);
            }
        }

        /// <summary>
        /// CreatedDate is always the install date. The last state change time goes to
        /// LastPowerOffDate for Stopped and to LastPowerOnDate for Running, and Suspended or
        /// UNKNOWN machines get neither.
        /// </summary>
        private void SetPowerEventTimeStamps(ComputerSystem computerSystem, HyperVVirtualMachine machine, MachineState machineState)
        {
            machine.CreatedDate = computerSystem.InstallDate;

            switch (machineState)
            {
                case MachineState.Stopped:
                    machine.LastPowerOffDate = computerSystem.TimeOfLastStateChange;
                    break;
                case MachineState.Running:
                    machine.LastPowerOnDate = computerSystem.TimeOfLastStateChange;
                    break;
            }
        }

        private void SetVirtualMachineParentIdentity(HyperVVirtualMachine machine)
        {
            // Every machine gets the identity of the host behind the request's management endpoint
            // as its parent.
            var hypervisorIdentity = GetHostIdentity(RequestData.ManagementEndpoint);
            machine.ParentIdentity = hypervisorIdentity;
        }

        private HyperVVirtualMachine CreateMachineFromWmiComputerSystemInstance(ManagementObject instance)
        {
            var computerSystem = new ComputerSystem(instance);
            using (var virtualSystemSettingData = VirtualSystemService.CreateVirtualSystemSettingData(computerSystem))
            {
                var machineProcessorCount = GetNumberOfProcessors(computerSystem);
                var memoryBytes = GetBytesOfMemory(computerSystem);

                // The settings' ElementName becomes the machine name and its Notes the
                // description; Identity is the WMI computer system Name, which is also the value
                // the InstanceID filters match on.
                var machine = new HyperVVirtualMachine(virtualSystemSettingData.ElementName, virtualSystemSettingData.Notes, machineProcessorCount, memoryBytes);
                machine.Identity = computerSystem.Name;
                machine.Endpoint = virtualSystemSettingData.ElementName;

                AddVirtualInterfacesToMachine(computerSystem, machine);
                AddVirtualCdRomsToMachine(computerSystem, machine);
                AddVirtualDisksToMachine(computerSystem, machine);
                // The state must be set before SetPowerEventTimeStamps, which picks the timestamp
                // field from machine.MachineState.
                SetMachineStateOnMachine(computerSystem, machine);
                SetBiosInformationOnMachine(computerSystem, machine);
                SetVirtualMachineParentIdentity(machine);
                SetPowerEventTimeStamps(computerSystem, machine, machine.MachineState);

                // Every machine gets the image service's default hard disk directory, not a path
                // of its own.
                machine.VMStoragePath = ImageService.DefaultHardDiskDirectory;

                return machine;
            }
        }

        protected override void ExecuteImpl()
        {
            foreach (ManagementObject vmWmiObject in ManagerService.QueryForVirtualMachines())
            {
                try
                {
                    var machine = CreateMachineFromWmiComputerSystemInstance(vmWmiObject);
                    Machines.Add(machine);
                }
                catch (Exception e)
                {
                    // The WMI path identifies which VM failed; the loop then moves on to the next
                    // VM.
                    Logs.WriteError("HyperVGetMachinesRequest::ExecuteImpl - failed to enumerate the virtual machine {0}", vmWmiObject.Path.Path);
                    Logs.WriteError(e);
                }
            }
        }
    }
}
