/*
 * Lists Xen VMs that are neither templates nor the control domain and builds a XenVirtualMachine
 * for each, collected in Machines. For every VM, CreateMachineFromXenVirtualMachine fetches each
 * attached VIF with its network, and each VBD with its disk image and storage repository, at one
 * server call per record. It then maps power state, platform flags and metrics timestamps. Each
 * VIF and each VBD is loaded through its own CallActionAndIgnoreHandleInvalid call.
 * XenGetTemplatesRequest reuses the same builder with a different filter.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    using System;
    using System.Linq;
    using _VRM = XenAPI;

    public class XenGetMachinesRequest : XenQueryRequest<XenGetMachinesRequestData>
    {
        #region Accessors

        public ManagementObjectCollection<XenVirtualMachine> Machines { get; private set; }

        #endregion

        #region Constructors

        public XenGetMachinesRequest(XenGetMachinesRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
            Machines = new ManagementObjectCollection<XenVirtualMachine>();
        }

        #endregion

        // virtual interfaces
        private void AddVirtualInterfacesToMachine(XenVirtualMachine machine, _VRM.VM vm)
        {
            foreach (var vifRef in vm.VIFs)
            {
                CallActionAndIgnoreHandleInvalid(() => AddVirtualInterfaceToMachine(machine, vifRef));
            }
        }

        private void AddVirtualInterfaceToMachine(XenVirtualMachine machine, _VRM.XenRef<_VRM.VIF> vifRef)
        {
            // This costs two server round trips per interface: the VIF record, then its network,
            // whose uuid and label become the card's parent identity and network name.
            _VRM.VIF virtualInterface = _VRM.VIF.get_record(Session, vifRef.ServerOpaqueRef);
            _VRM.Network network = _VRM.Network.get_record(Session, virtualInterface.network.ServerOpaqueRef);

            MacAddress macAddress = new MacAddress(virtualInterface.MAC);

            XenNetworkInterfaceCard networkInterfaceCard = new XenNetworkInterfaceCard(
                virtualInterface.device, network.name_description,
                NetworkInterfaceCardType.Virtual, macAddress)
            {
                ParentIdentity = network.uuid,
                Identity = virtualInterface.uuid,
                NetworkName = network.name_label,
            };

            // Passes the number of cards already attached, which is the position this card takes
            // after the Add below, e.g. 2 when two VIFs were added before it.
            networkInterfaceCard.SetDeviceIndex(virtualInterface.device, machine.NetworkInterfaceCards.Count);
            machine.NetworkInterfaceCards.Add(networkInterfaceCard);
        }

        private void AddVirtualDisks(XenVirtualMachine machine, _VRM.VM vm)
        {
            foreach (var vbdRef in vm.VBDs)
            {
                CallActionAndIgnoreHandleInvalid(() => AddVirtualDisk(machine, vbdRef));
            }
        }

        private void AddVirtualDisk(XenVirtualMachine machine, _VRM.XenRef<_VRM.VBD> vbdRef)
        {
            var virtualBlockDevice = _VRM.VBD.get_record(Session, vbdRef.ServerOpaqueRef);

            // CD drives and disks go to separate builders; any other VBD type throws
            // ArgumentException.
            switch (virtualBlockDevice.type)
            {
                case _VRM.vbd_type.CD:
                    AddVirtualCD(machine, virtualBlockDevice);
                    break;
                case _VRM.vbd_type.Disk:
                    AddVirtualDisk(machine, virtualBlockDevice);
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        private void AddVirtualCD(XenVirtualMachine machine, _VRM.VBD vbd)
        {
            var cdRom = new CdRom();

            // An empty drive has no disk image to look up, so its CdRom is added with none of the
            // fields below set.
            if (!vbd.empty)
            {
                var virtualDiskImage = _VRM.VDI.get_record(Session, vbd.VDI.ServerOpaqueRef);
                var storageRepository = _VRM.SR.get_record(Session, virtualDiskImage.SR.ServerOpaqueRef);

                cdRom.Name = virtualDiskImage.name_label;
                cdRom.Description = virtualDiskImage.name_description;
                cdRom.SizeInBytes = (ulong)virtualDiskImage.virtual_size;
                cdRom.ParentIdentity = storageRepository.uuid;
                cdRom.Identity = virtualDiskImage.uuid;
                cdRom.IsCdInserted = true;
                cdRom.StoragePoolName = storageRepository.name_label;
                cdRom.IsoImageName = virtualDiskImage.name_label;
            }

            machine.CdRoms.Add(cdRom);
        }

        private void AddVirtualDisk(XenVirtualMachine machine, _VRM.VBD vbd)
        {
            var virtualDiskImage = _VRM.VDI.get_record(Session, vbd.VDI.ServerOpaqueRef);
            var storageRepository = _VRM.SR.get_record(Session, virtualDiskImage.SR.ServerOpaqueRef);

            // Only RW maps to ReadWrite; every other mode becomes ReadOnly.
            DiskMode diskMode = vbd.mode == _VRM.vbd_mode.RW ? DiskMode.ReadWrite : DiskMode.ReadOnly;
            BootableType bootableType = vbd.bootable == true ? BootableType.Bootable : BootableType.NonBootable;

            XenDisk disk = new XenDisk(virtualDiskImage.name_label, virtualDiskImage.name_description, (ulong)virtualDiskImage.virtual_size, diskMode, bootableType)
            {
                ParentIdentity = storageRepository.uuid,
                Identity = virtualDiskImage.uuid,
                StoragePoolName = storageRepository.name_label,
            };

            disk.Path = string.Format("{0}.vhd", disk.Identity);

            machine.Disks.Add(disk);
        }

        private void SetMachineState(XenVirtualMachine machine, _VRM.VM vm)
        {
            // Matches the Xen power state by name, so Enum.Parse throws ArgumentException unless
            // MachineState has a member with exactly that name.
            machine.MachineState = (MachineState)Enum.Parse(typeof(MachineState), vm.power_state.ToString());
        }

        private void SetMachinePlatformSupport(XenVirtualMachine machine, _VRM.VM vm)
        {
            foreach (string support in Enum.GetNames(typeof(PlatformSupport)))
            {
                // Keys are the lowercased enum names, e.g. a member named Acpi is looked up as
                // "acpi"; keys the VM lacks leave their dictionary entry untouched.
                string platformDictionaryKey = support.ToLower();

                if (vm.platform.ContainsKey(platformDictionaryKey))
                {
                    PlatformSupport platform = (PlatformSupport)Enum.Parse(typeof(PlatformSupport), support);
                    string val = vm.platform[platformDictionaryKey];
                    bool boolVal;
                    // bool.TryParse accepts "true" or "false" in any case; any other value counts
                    // as true only when it is exactly "1", so "0" or "yes" give false.
                    if (!bool.TryParse(val, out boolVal))
                        boolVal = val == "1";

                    machine.PlatformSupportDictionary[platform] = boolVal;
                }
            }
        }

        /// <summary>
        /// Protected so XenGetTemplatesRequest can build template machines the same way; the VCPU
        /// count is cast to uint and the dynamic maximum memory to ulong.
        /// </summary>
        protected void CreateMachineFromXenVirtualMachine(_VRM.VM vm)
        {
            XenVirtualMachine machine = new XenVirtualMachine(vm.name_label, vm.name_description,
                (uint)vm.VCPUs_at_startup, (ulong)vm.memory_dynamic_max);

            machine.Identity = vm.uuid;
            SetMachineParentIdentity(machine, vm);
            SetMachineExternalReferenceId(machine, vm);

            // The machine joins Machines only after every step below returns, so an exception
            // escaping any of them keeps that VM out of the results.
            AddVirtualInterfacesToMachine(machine, vm);
            AddVirtualDisks(machine, vm);
            SetMachineState(machine, vm);
            SetMachinePlatformSupport(machine, vm);
            SetMachineParentIdentity(machine, vm);
            SetEndpoint(machine, vm);
            SetPowerEventTimeStamps(machine, vm);

            Machines.Add(machine);
        }

        #region Overrides

        protected override void ExecuteImpl()
        {
            foreach (var record in _VRM.VM.get_all_records(Session))
            {
                if (record.Value.is_a_template) continue;

                if (record.Value.is_control_domain) continue;

                CreateMachineFromXenVirtualMachine(record.Value);
            }
        }

        private bool IsXenDateTimeNull(DateTime dateTime)
        {
            // The Unix epoch at midnight is treated as an unset Xen time; only that exact value
            // matches, and any other time passes through unchanged.
            return (dateTime == new DateTime(1970, 1, 1));
        }

        private DateTime? GetDateTime(System.DateTime dateTime)
        {
            if (IsXenDateTimeNull(dateTime))
                return null;

            return dateTime;
        }

        private void SetPowerEventTimeStamps(XenVirtualMachine machine, _VRM.VM vm)
        {
            if (vm.is_a_template)
                return;

            // Install and start times each come from a separate call on the VM's metrics record,
            // and become null when they equal the epoch.
            machine.CreatedDate = GetDateTime(_VRM.VM_metrics.get_install_time(Session, vm.metrics.ServerOpaqueRef));
            machine.LastPowerOnDate = GetDateTime(_VRM.VM_metrics.get_start_time(Session, vm.metrics.ServerOpaqueRef));
            machine.LastPowerOffDate = null;
        }

        #endregion
    }
}
