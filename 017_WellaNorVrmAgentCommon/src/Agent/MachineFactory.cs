using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Base of the factories that build machines and their devices from a work item's properties.
    /// </summary>
    public abstract class PropertyBagFactory
    {
        protected PropertyBagFactory(PropertyBagHelper propertyBagHelper)
        {
            PropertyBagHelper = propertyBagHelper;
        }

        public PropertyBagHelper PropertyBagHelper { get; private set; }

        /// <summary>Runs the action with the property's value when the property is present and not empty.</summary>
        protected void ApplyPropertyValueToAction(string propertyName, Action<string> action)
        {
            var value = PropertyBagHelper.GetPropertyValue(propertyName);
            if (!string.IsNullOrEmpty(value))
            {
                action(value);
            }
        }
    }

    /// <summary>
    /// Builds disk N from the "VirtualMachine.DiskN.*" properties. A disk without its own storage
    /// goes to the machine's storage pool; disk 0 is the boot disk.
    /// </summary>
    public class DiskFactory<TDisk> : PropertyBagFactory where TDisk : Disk, new()
    {
        private const ulong BytesInGigaByte = 1024ul * 1024ul * 1024ul;

        public DiskFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        /// <summary>Disks are numbered from 0 up to the first number without a size.</summary>
        public bool DiskExists(int diskNumber)
        {
            return PropertyBagHelper.KeyExists(PropertyBagKeys.FormDiskSizeKey(diskNumber));
        }

        public virtual TDisk CreateDisk(int index)
        {
            var storage = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskStorageKey(index));
            var name = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskNameKey(index));
            var identity = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskUUIDKey(index));

            var disk = new TDisk
            {
                Name = string.IsNullOrEmpty(name) ? string.Format("{0}_disk{1}", PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineName), index) : name,
                Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskDescriptionKey(index)),
                SizeInBytes = (ulong)PropertyBagHelper.GetPropertyIntOrDefault(PropertyBagKeys.FormDiskSizeKey(index), 0) * BytesInGigaByte,
                Mode = DiskMode.ReadWrite,
                BootableType = index == 0 ? BootableType.Bootable : BootableType.NonBootable,
                StoragePoolName = string.IsNullOrEmpty(storage) ? PropertyBagHelper.GetPropertyValue(PropertyBagKeys.StoragePoolName) : storage,
                Identity = string.IsNullOrEmpty(identity) ? null : identity,
                DeviceId = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskDeviceIDKey(index))
            };
            disk.StorageName = disk.StoragePoolName;
            ApplyPropertyValueToAction(PropertyBagKeys.FormDiskIsFixedKey(index), s => disk.IsFixed = bool.Parse(s));
            return disk;
        }
    }

    /// <summary>
    /// Builds network card N from the "VirtualMachine.NetworkN.*" properties; a MAC address type of
    /// "static" keeps the given address.
    /// </summary>
    public class NetworkInterfaceCardFactory<TNetworkInterfaceCard> : PropertyBagFactory
        where TNetworkInterfaceCard : NetworkInterfaceCard, new()
    {
        public NetworkInterfaceCardFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        public virtual TNetworkInterfaceCard CreateNetworkInterfaceCard(int index)
        {
            var macAddressType = string.Equals(PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardMacTypeKey(index)),
                                               "static", StringComparison.OrdinalIgnoreCase)
                                     ? MacAddressType.Static
                                     : MacAddressType.Generated;
            var macAddress = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardMacAddressKey(index));

            return new TNetworkInterfaceCard
            {
                Name = string.Format("Network {0}", index),
                Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardDescriptionKey(index)),
                Type = NetworkInterfaceCardType.Virtual,
                NetworkName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardNameKey(index)),
                PortID = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardPortIDKey(index)),
                MacAddress = new MacAddress(string.IsNullOrEmpty(macAddress) ? null : macAddress, macAddressType)
            };
        }
    }

    /// <summary>
    /// Builds the machine a work item describes from its property bag: name, identity, endpoint,
    /// placement, processors, memory, disks, network cards, CD drive and boot order.
    /// </summary>
    public abstract class MachineFactory<TMachine, TDisk, TNetworkInterfaceCard> : PropertyBagFactory
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>, new()
        where TDisk : Disk, new()
        where TNetworkInterfaceCard : NetworkInterfaceCard, new()
    {
        private const ulong BytesInMegaByte = 1024ul * 1024ul;

        private NetworkInterfaceCardFactory<TNetworkInterfaceCard> _networkInterfaceCardFactory;

        protected MachineFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        protected NetworkInterfaceCardFactory<TNetworkInterfaceCard> NetworkInterfaceCardFactory
        {
            get { return _networkInterfaceCardFactory ?? (_networkInterfaceCardFactory = CreateNetworkInterfaceCardFactory()); }
        }

        protected virtual NetworkInterfaceCardFactory<TNetworkInterfaceCard> CreateNetworkInterfaceCardFactory()
        {
            return new NetworkInterfaceCardFactory<TNetworkInterfaceCard>(PropertyBagHelper);
        }

        protected virtual DiskFactory<TDisk> CreateDiskFactory()
        {
            return new DiskFactory<TDisk>(PropertyBagHelper);
        }

        protected virtual string GetResourcePoolName()
        {
            return PropertyBagHelper.GetPropertyValue(PropertyBagKeys.ResourcePoolName);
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
                ExternalReferenceId = PropertyBagHelper.GetPropertyValue(BaseAgentPropertyNames.ExternalReferenceId),
                VMStoragePath = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.StoragePoolName),
                ResourcePoolName = GetResourcePoolName(),
                SysprepName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.SysprepName),
                ManagementEndpoint = CreateManagementEndpoint()
            };
            ApplyPropertyValueToAction(PropertyBagKeys.VirtualMachineId, s => machine.InternalId = new Guid(s));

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
            machine.IsThinProvision = PropertyBagHelper.GetPropertyValueBool(PropertyBagKeys.ThinProvision);

            CreateDisks(machine);
            CreateNetworkInterfaceCards(machine);
            CreateCdRom(machine);
            CreateBootOrder(machine);

            return machine;
        }

        /// <summary>
        /// One disk for each VirtualMachine.DiskN.Size, from 0 up to the first gap.
        /// </summary>
        protected virtual void CreateDisks(TMachine machine)
        {
            var diskFactory = CreateDiskFactory();
            for (var index = 0; diskFactory.DiskExists(index); index++)
            {
                machine.Disks.Add(diskFactory.CreateDisk(index));
            }
        }

        /// <summary>
        /// Creates device 0, 1, ... for as long as any of the device's keys is present.
        /// </summary>
        protected void CreateDevice(TMachine machine, List<Func<int, string>> deviceKeys, Action<TMachine, int> createDevice)
        {
            for (var index = 0; deviceKeys.Any(key => PropertyBagHelper.KeyExists(key(index))); index++)
            {
                createDevice(machine, index);
            }
        }

        /// <summary>
        /// One card for each VirtualMachine.NetworkN.Name, from 0 up to the first gap.
        /// </summary>
        protected virtual void CreateNetworkInterfaceCards(TMachine machine)
        {
            CreateDevice(machine, new List<Func<int, string>> { PropertyBagKeys.FormNetworkInterfaceCardNameKey }, CreateNetworkInterfaceCard);
        }

        protected virtual void CreateNetworkInterfaceCard(TMachine machine, int index)
        {
            machine.NetworkInterfaceCards.Add(NetworkInterfaceCardFactory.CreateNetworkInterfaceCard(index));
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

    /// <summary>Work item and response properties of the agents that the common keys do not name.</summary>
    public static class BaseAgentPropertyNames
    {
        public const string ExternalReferenceId = "VirtualMachine.Admin.ExternalReferenceId";

        public const string OvfUrl = "EvteTo.Ovf.Url";

        public const string OvfUserName = "EvteTo.Ovf.UserName";

        public const string OvfPassword = "EvteTo.Ovf.Password";

        public const string OvfThumbprint = "EvteTo.Ovf.Thumbprint";

        public const string OvfTrustAllCertificates = "EvteTo.Ovf.TrustAllCertificates";

        public const string OvfConfigurationPrefix = "EvteTo.Ovf.Configuration.";
    }
}
