using System;
using System.Collections.Generic;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Builds the machine a work item describes from its property bag: name, identity, endpoint,
    /// processors, memory, disks, network cards, CD drive and boot order.
    /// </summary>
    public abstract class MachineFactory<TMachine, TDisk, TNetworkInterfaceCard>
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>, new()
        where TDisk : Disk, new()
        where TNetworkInterfaceCard : NetworkInterfaceCard, new()
    {
        private const ulong BytesInMegaByte = 1024ul * 1024ul;
        private const ulong BytesInGigaByte = 1024ul * BytesInMegaByte;

        private readonly PropertyBagHelper _propertyBagHelper;

        protected MachineFactory(PropertyBagHelper propertyBagHelper)
        {
            _propertyBagHelper = propertyBagHelper;
        }

        protected PropertyBagHelper PropertyBagHelper
        {
            get { return _propertyBagHelper; }
        }

        /// <summary>
        /// The endpoint named by the work item, with its addresses Endpoint0, Endpoint1... in order.
        /// </summary>
        public ManagementEndpoint CreateManagementEndpoint()
        {
            var endpoints = new List<string>();
            for (var index = 0; PropertyBagHelper.KeyExists(PropertyBagKeys.FormManagementEndpointEndpoint(index)); index++)
            {
                endpoints.Add(PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormManagementEndpointEndpoint(index)));
            }

            return new ManagementEndpoint(PropertyBagHelper.GetPropertyValue(PropertyBagKeys.ManagementEndpointName),
                                          PropertyBagHelper.GetPropertyValue(PropertyBagKeys.ManagementEndpointIdentity),
                                          endpoints);
        }

        private TMachine CreateIdentifiedMachine()
        {
            var machine = new TMachine
            {
                Name = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineName),
                Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineDescription),
                Owner = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineOwner),
                ParentIdentity = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.HostIdentity),
                ManagementEndpoint = CreateManagementEndpoint()
            };

            var identity = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineIdentity);
            if (!string.IsNullOrEmpty(identity))
            {
                machine.Identity = identity;
            }

            return machine;
        }

        /// <summary>
        /// The machine as far as an action on an existing machine needs it: name, identity and endpoint.
        /// </summary>
        public virtual TMachine CreateMinimalMachine()
        {
            return CreateIdentifiedMachine();
        }

        /// <summary>
        /// The whole machine to build. Memory is given in megabytes, disk sizes in gigabytes.
        /// </summary>
        public virtual TMachine CreateMachine()
        {
            var machine = CreateIdentifiedMachine();

            machine.NumberOfProcessors = (uint)PropertyBagHelper.GetPropertyIntOrDefault(PropertyBagKeys.VirtualMachineNumberOfProcessors, 1);
            machine.MemoryInBytes = (ulong)PropertyBagHelper.GetPropertyIntOrDefault(PropertyBagKeys.VirtualMachineMemoryInMegaBytes, 0) * BytesInMegaByte;
            machine.VMStoragePath = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.StoragePoolName);
            machine.IsThinProvision = PropertyBagHelper.GetPropertyValueBool(PropertyBagKeys.ThinProvision);

            CreateDisks(machine);
            CreateNetworkInterfaceCards(machine);
            CreateCdRom(machine);
            CreateBootOrder(machine);

            return machine;
        }

        /// <summary>
        /// One disk for each VirtualMachine.DiskN.Size, from 0 up to the first gap. A disk without its
        /// own storage goes to the machine's storage pool; disk 0 is the boot disk.
        /// </summary>
        protected virtual void CreateDisks(TMachine machine)
        {
            for (var index = 0; PropertyBagHelper.KeyExists(PropertyBagKeys.FormDiskSizeKey(index)); index++)
            {
                var storage = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskStorageKey(index));
                var name = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskNameKey(index));
                var identity = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskUUIDKey(index));

                var disk = new TDisk
                {
                    Name = string.IsNullOrEmpty(name) ? string.Format("{0}_disk{1}", machine.Name, index) : name,
                    Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskDescriptionKey(index)),
                    SizeInBytes = (ulong)PropertyBagHelper.GetPropertyIntOrDefault(PropertyBagKeys.FormDiskSizeKey(index), 0) * BytesInGigaByte,
                    Mode = DiskMode.ReadWrite,
                    BootableType = index == 0 ? BootableType.Bootable : BootableType.NonBootable,
                    StoragePoolName = string.IsNullOrEmpty(storage) ? machine.VMStoragePath : storage,
                    Identity = string.IsNullOrEmpty(identity) ? null : identity
                };
                machine.Disks.Add(disk);
            }
        }

        /// <summary>
        /// One card for each VirtualMachine.NetworkN.Name, from 0 up to the first gap; a MAC address
        /// type of "static" keeps the given address.
        /// </summary>
        protected virtual void CreateNetworkInterfaceCards(TMachine machine)
        {
            for (var index = 0; PropertyBagHelper.KeyExists(PropertyBagKeys.FormNetworkInterfaceCardNameKey(index)); index++)
            {
                var macAddressType = string.Equals(PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardMacTypeKey(index)),
                                                   "static", StringComparison.OrdinalIgnoreCase)
                                         ? MacAddressType.Static
                                         : MacAddressType.Generated;
                var macAddress = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardMacAddressKey(index));

                var networkInterfaceCard = new TNetworkInterfaceCard
                {
                    Name = string.Format("Network {0}", index),
                    Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardDescriptionKey(index)),
                    Type = NetworkInterfaceCardType.Virtual,
                    NetworkName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardNameKey(index)),
                    MacAddress = new MacAddress(string.IsNullOrEmpty(macAddress) ? null : macAddress, macAddressType)
                };
                machine.NetworkInterfaceCards.Add(networkInterfaceCard);
            }
        }

        /// <summary>
        /// A CD drive unless VirtualMachine.CDROM.Attach is false; the ISO named by Image.ISO.Name in
        /// the pool Image.ISO.Location is inserted.
        /// </summary>
        protected virtual void CreateCdRom(TMachine machine)
        {
            if (!PropertyBagHelper.GetPropertyValueBool(PropertyBagKeys.AttachCdRomDeviceToVirtualMachine))
            {
                return;
            }

            var cdRom = new CdRom();
            if (PropertyBagHelper.KeyExists(PropertyBagKeys.IsoImageName))
            {
                cdRom.StoragePoolName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.IsoImageStoragePoolName);
                cdRom.IsoImageName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.IsoImageName);
                cdRom.IsCdInserted = true;
            }
            machine.CdRoms.Add(cdRom);
        }

        /// <summary>
        /// VirtualMachine.Admin.BootOrder lists device types separated by commas, for example
        /// "Disk,Network".
        /// </summary>
        protected virtual void CreateBootOrder(TMachine machine)
        {
            var bootOrder = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.BootOrder);
            foreach (var device in bootOrder.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var bootableDeviceType = (BootableDeviceType)Enum.Parse(typeof(BootableDeviceType), device.Trim(), true);
                machine.BootOrder.Add(new BootableDevice(null, bootableDeviceType));
            }
        }
    }
}
