/*
 * Builds a new BIOS-booted machine from scratch on a Xen server. ExecuteImpl first checks the disk
 * count. It then fills a local VM record with actions, restriction hints, boot order, platform
 * flags, processors and memory, and creates the machine from that record. Disks, one CD drive and
 * network cards are attached only after that, because each attachment needs the new machine's
 * reference. Storage pool and network names are turned into uuids through the two caches given to
 * the constructor. Finally the server record is read back for the uuid, the parent identity and
 * the MAC addresses of the attached cards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenCreateRequest : XenActionRequest<XenCreateRequestData>
    {
        #region Constants
        /// <summary>
        /// Applied unchanged to every machine this request creates.
        /// </summary>
        private const double DEFAULT_HVM_SHADOW_MULTIPLIER = 1.0;
        #endregion

        #region Private Interface

        /// <summary>
        /// Turns storage pool names into uuids. It also finds ISO images by pool name.
        /// </summary>
        private readonly XenStoragePoolIdentityCache _storagePoolIdentityCache;

        /// <summary>
        /// Turns network names into network uuids for the network cards.
        /// </summary>
        private readonly XenNetworkIdentityCache _networkIdentityCache;

        private XenStoragePoolIdentityCache StoragePoolIdentityCache
        {
            get { return _storagePoolIdentityCache; }
        }

        private XenNetworkIdentityCache NetworkIdentityCache
        {
            get { return _networkIdentityCache; }
        }

        /// <summary>
        /// Startup and maximum counts are equal, so the machine starts with all its processors.
        /// </summary>
        private void AttachCpu(VM record)
        {
            var numberOfProcsessors = RequestData.Machine.NumberOfProcessors;
            record.VCPUs_at_startup = numberOfProcsessors;
            record.VCPUs_max = numberOfProcsessors;
        }

        /// <summary>
        /// All four limits get the same value, which gives the machine a fixed memory size.
        /// </summary>
        private void AttachMemory(VM record)
        {
            var memory = (long)RequestData.Machine.MemoryInBytes;
            record.memory_dynamic_max = memory;
            record.memory_dynamic_min = memory;
            record.memory_static_max = memory;
            record.memory_static_min = memory;
        }

        /// <summary>
        /// Creates an unshared system VDI in the storage repository whose uuid must already be in
        /// the disk's ParentIdentity. It then writes the new VDI's uuid back into the disk as its
        /// Identity.
        /// </summary>
        private XenRef<VDI> CreateVdi(Disk config)
        {
            var vdiRecord = new VDI
            {
                name_label = config.Name,
                name_description = config.Description,
                virtual_size = (long) config.SizeInBytes,
                read_only = (config.Mode == DiskMode.ReadOnly),
                SR = SR.get_by_uuid(Session, config.ParentIdentity),
                sharable = false,
                type = vdi_type.system
            };

            var vdi = VDI.create(Session, vdiRecord);
            config.Identity = VDI.get_uuid(Session, vdi);
            return vdi;
        }

        /// <summary>
        /// A null VDI reference makes the drive empty, which is how a CD drive without an ISO is
        /// attached. The Disk's type picks CD or disk, and its mode picks read-only or read-write.
        /// </summary>
        private void CreateVbd(Disk config, String device, XenRef<VDI> vdiRef, XenRef<VM> vmRef)
        {
            var vbdRecord = new VBD
            {
                VDI = vdiRef,
                VM = vmRef,
                empty = (vdiRef == null),
                bootable = (config.BootableType == BootableType.True),
                userdevice = device,
                type = (config.Type == DiskType.CdRom) ? vbd_type.CD : vbd_type.Disk,
                mode = (config.Mode == DiskMode.ReadOnly) ? vbd_mode.RO : vbd_mode.RW
            };

            VBD.create(Session, vbdRecord);
        }

        /// <summary>
        /// Hard disks are attached before the CD drive.
        /// </summary>
        private void AttachDisks(XenRef<VM> vmRef)
        {
            AttachVirtualHardDisks(vmRef);
            AttachVirtualCdRom(vmRef);
        }

        /// <summary>
        /// A disk's position in the list picks its device name: disk 0 is hda, disk 1 is hdb, and
        /// so on. The count check in ExecuteImpl keeps the index within the first four entries.
        /// </summary>
        private void AttachVirtualHardDisks(XenRef<VM> vmRef)
        {
            for (var index = 0; index < RequestData.Machine.Disks.Count; index++)
            {
                // The pool name is turned into a uuid and stored on the disk, where CreateVdi
                // reads it.
                RequestData.Machine.Disks[index].ParentIdentity = StoragePoolIdentityCache[RequestData.Machine.Disks[index].StoragePoolName];
                var diskDeviceName = UserDeviceTable.Table[index];
                AttachVirtualHardDisk(RequestData.Machine.Disks[index], diskDeviceName, vmRef);
            }
        }

        /// <summary>
        /// Position of hdd in UserDeviceTable. The CD drive always takes the fourth slot, which is
        /// why only three disks may go with it.
        /// </summary>
        private int _cdromOffset = 3;
        private void AttachVirtualCdRom(XenRef<VM> vmRef)
        {
            // Only the first CD drive in the request is attached, and any others are ignored.
            if (RequestData.Machine.CdRoms.Count == 0)
            {
                return;
            }

            var cdrom = RequestData.Machine.CdRoms[0];
            // When both an ISO name and a pool name are given, the ISO's uuid becomes the drive's
            // Identity. Otherwise the drive keeps whatever Identity it arrived with.
            if (!String.IsNullOrEmpty(cdrom.IsoImageName) && !String.IsNullOrEmpty(cdrom.StoragePoolName))
            {
                InsertIsoImageIntoCdRom(cdrom);
            }
            var cdromDeviceName = UserDeviceTable.Table[_cdromOffset];
            AttachCdRom(cdrom, cdromDeviceName, vmRef);
        }

        /// <summary>
        /// Finds the pool by name, then finds the ISO among that pool's disks by name, and records
        /// both uuids on the drive.
        /// </summary>
        private void InsertIsoImageIntoCdRom(CdRom cdrom)
        {
            var storagePool = StoragePoolIdentityCache.GetStoragePoolByName(cdrom.StoragePoolName);
            cdrom.ParentIdentity = storagePool.Identity;
            cdrom.Identity = storagePool.Disks.GetItemByName(cdrom.IsoImageName).Identity;
        }

        private void AttachVirtualHardDisk(Disk disk, string diskDeviceName, XenRef<VM> vmRef)
        {
            var vdiRef = CreateVdi(disk);
            CreateVbd(disk, diskDeviceName, vdiRef, vmRef);
        }

        /// <summary>
        /// A drive without an Identity gets a null VDI reference and is created empty.
        /// </summary>
        private void AttachCdRom(CdRom cdrom, string diskDeviceName, XenRef<VM> vmRef)
        {
            XenRef<VDI> vdiRef = null;
            if (cdrom.Identity != null)
            {
                vdiRef = VDI.get_by_uuid(Session, cdrom.Identity);
            }
            CreateVbd(cdrom, diskDeviceName, vdiRef, vmRef);
        }

        /// <summary>
        /// The device number is the card's list index as invariant-culture text. A MAC is written
        /// only for static addresses, and SetMacAddress later reads back the address that the
        /// server holds.
        /// </summary>
        private void CreateVif(NetworkInterfaceCard networkInterfaceCard, int device, XenRef<VM> vmRef)
        {
            var vifRecord = new VIF
            {
                network = XenAPI.Network.get_by_uuid(Session, networkInterfaceCard.ParentIdentity),
                device = device.ToString(CultureInfo.InvariantCulture),
                VM = vmRef,
                MTU = networkInterfaceCard.MTU
            };
            if (networkInterfaceCard.MacAddress.MacAddressType == MacAddressType.Static)
            {
                vifRecord.MAC = networkInterfaceCard.MacAddress.Address;
            }
            VIF.create(Session, vifRecord);
        }

        /// <summary>
        /// Each card's index is used both as its Xen device number and as its DeviceIndex.
        /// SetMacAddress relies on this to match server VIFs back to cards.
        /// </summary>
        private void AttachVirtualNetworkInterfaceCards(XenRef<VM> vmRef)
        {
            for (var index = 0; index < RequestData.Machine.NetworkInterfaceCards.Count; index++)
            {
                var networkInterfaceCard = RequestData.Machine.NetworkInterfaceCards[index];
                // The network name is turned into a uuid, which CreateVif passes to the server
                // lookup.
                networkInterfaceCard.ParentIdentity = NetworkIdentityCache[networkInterfaceCard.NetworkName];
                networkInterfaceCard.SetDeviceIndex("" + index, index);
                CreateVif(networkInterfaceCard, index, vmRef);
            }
        }

        /// <summary>
        /// Boot letters: c is CD, d is disk, n is network. For example, disk then network gives
        /// "dn". An empty list falls back to "cdn".
        /// </summary>
        public void SetBootOrder(VM record)
        {
            // BIOS order makes the machine boot in the order held in HVM_boot_params.
            record.HVM_boot_policy = "BIOS order";
            var order = "";

            if (RequestData.Machine.BootOrder.Count == 0)
            {
                order = "cdn";
            }
            else 
            {
                foreach (var bootableDevice in RequestData.Machine.BootOrder)
                {
                    // Each listed device adds one letter, in list order. An unknown device type
                    // throws before the machine is created on the server.
                    switch (bootableDevice.BootableDeviceEnum)
                    {
                        case BootableDeviceType.DiskDrive:
                            order += "d";
                            break;
                        case BootableDeviceType.CdRomDrive:
                            order += "c";
                            break;
                        case BootableDeviceType.NetworkCard:
                            order += "n";
                            break;
                        default:
                            throw new ArgumentException();
                    }
                }
            }

            var bootParams = new Dictionary<string, string> { { "order", order } };
            record.HVM_boot_params = bootParams;
        }

        /// <summary>
        /// Keeps any existing platform keys and overwrites five of them with lower-case true or
        /// false strings. For example, IsViridianPlatform false gives viridian=false.
        /// </summary>
        private void SetPlatform(VM record)
        {
            if (record.platform == null)
            {
                record.platform = new Dictionary<string, string>();
            }
            record.platform["acpi"] = Boolean.TrueString.ToLower();
            record.platform["apic"] = Boolean.TrueString.ToLower();
            record.platform["nx"] = Boolean.FalseString.ToLower();
            record.platform["pae"] = Boolean.TrueString.ToLower();
            record.platform["viridian"] = RequestData.Machine.IsViridianPlatform.ToString().ToLower();
        }

        /// <summary>
        /// A crash or a reboot restarts the machine, and a shutdown destroys its running domain.
        /// </summary>
        private void SetActions(VM record)
        {
            record.actions_after_crash = on_crash_behaviour.restart;
            record.actions_after_reboot = on_normal_exit.restart;
            record.actions_after_shutdown = on_normal_exit.destroy;
        }

        /// <summary>
        /// Builds restriction hints as XML: memory-static-max up to 34359738368 bytes (32 GiB), up
        /// to 8 VCPUs, and up to 7 VBDs and 7 VIFs. They are stored on the record as
        /// recommendations only.
        /// </summary>
        private void SetRecommendations(VM record)
        {
            var xml = "";
            xml += "<restrictions>";
            xml += "  <restriction field=\"memory-static-max\" max=\"" + 34359738368L + "\" />";
            xml += "  <restriction field=\"vcpus-max\" max=\"8\" />";
            xml += "  <restriction property=\"number-of-vbds\" max=\"7\" />";
            xml += "  <restriction property=\"number-of-vifs\" max=\"7\" />";
            xml += "</restrictions>";
            record.recommendations = xml;
        }

        /// <summary>
        /// Copies the MAC of each VIF on the server onto the request card whose DeviceIndex equals
        /// the VIF's device number, keeping the card's address type. Parse throws on a non-numeric
        /// device, and First throws if no card matches.
        /// </summary>
        private void SetMacAddress(XenRef<VM> virtualMachineRef)
        {
            var vm = VM.get_record(Session, virtualMachineRef);

            foreach (var vifRef in vm.VIFs)
            {
                var vif = VIF.get_record(Session, vifRef);
                var index = Int32.Parse(vif.device);
                var networkInterfaceCard = RequestData.Machine.NetworkInterfaceCards.Where(nk => nk.DeviceIndex == index).First();
                networkInterfaceCard.MacAddress = new MacAddress(vif.MAC, networkInterfaceCard.MacAddress.MacAddressType);
            }
        }
        #endregion

        #region Constructor(s)

        /// <summary>
        /// The caches come from the caller and are used for name lookups while disks and cards are
        /// attached.
        /// </summary>
        public XenCreateRequest(XenCreateRequestData requestData, XenHypervisorData hypervisorData, XenStoragePoolIdentityCache storagePoolIdentityCache, XenNetworkIdentityCache networkIdentityCache)
            : base(requestData, hypervisorData)
        {
            _storagePoolIdentityCache = storagePoolIdentityCache;
            _networkIdentityCache = networkIdentityCache;
        }

        #endregion
        
        #region Public Interface

        protected override void ExecuteImpl()
        {
            // More than four disks, or four disks together with a CD drive, is rejected before anything is created on the server.
            if (RequestData.Machine.Disks.Count > 4 || (RequestData.Machine.Disks.Count > _cdromOffset && RequestData.Machine.CdRoms.Count > 0))
            {
                throw new ArgumentException(Resource.CreateSupportsMaximumFourDisks);
            }

            // Create Container
            var record = new VM
            {
                name_label = RequestData.Machine.Name,
                name_description = RequestData.Machine.Description,
                is_a_template = false,
                is_control_domain = false,
                HVM_shadow_multiplier = DEFAULT_HVM_SHADOW_MULTIPLIER
            };

            // Define container layout (psuedo physical)
            SetActions(record);

            SetRecommendations(record);

            SetBootOrder(record);

            SetPlatform(record);

            AttachCpu(record);

            AttachMemory(record);

            // Attach resources
            var virtualMachineRef = VM.create(Session, record);

            // Disks and cards are attached only after VM.create, because their records need the
            // machine reference. Nothing here removes the created machine if a later step throws.
            AttachDisks(virtualMachineRef);

            AttachVirtualNetworkInterfaceCards(virtualMachineRef);

            // Retrieve new virtual machine record, after these changes
            var vmRecord = VM.get_record(Session, virtualMachineRef);

            // Parent identity is the pool or host uuid looked up once per request. Identity and
            // ExternalReferenceId both get the machine's uuid.
            SetMachineParentIdentity(RequestData.Machine, vmRecord);
            RequestData.Machine.Identity = vmRecord.uuid;
            SetMachineExternalReferenceId(RequestData.Machine, vmRecord);

            // Runs last so that every attached VIF's MAC, including ones the request did not set,
            // reaches the request's cards.
            SetMacAddress(virtualMachineRef);
        }

        #endregion
    }
}
