using System;
using System.Collections.Generic;
using System.Globalization;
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

    /// <summary>Builds disk N from the "VirtualMachine.DiskN.*" properties.</summary>
    public class DiskFactory<TDisk> : PropertyBagFactory where TDisk : Disk, new()
    {
        private const ulong BytesPerGigaByte = 1024UL * 1024 * 1024;

        public DiskFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        /// <summary>Disks are numbered from 0 up to the first number without a size or storage.</summary>
        public bool DiskExists(int diskNumber)
        {
            return PropertyBagHelper.KeyExists(PropertyBagKeys.FormDiskSizeKey(diskNumber))
                || PropertyBagHelper.KeyExists(PropertyBagKeys.FormDiskStorageKey(diskNumber));
        }

        public virtual TDisk CreateDisk(int diskNumber)
        {
            var disk = new TDisk
            {
                Name = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskNameKey(diskNumber)),
                Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskDescriptionKey(diskNumber)),
                Identity = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskUUIDKey(diskNumber)),
                DeviceId = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskDeviceIDKey(diskNumber)),
                Mode = DiskMode.Persistent,
                BootableType = diskNumber == 0 ? BootableType.Bootable : BootableType.NotBootable,
                Type = DiskType.Disk
            };

            // The size is given in gigabytes.
            ApplyPropertyValueToAction(PropertyBagKeys.FormDiskSizeKey(diskNumber),
                s => disk.SizeInBytes = ulong.Parse(s, CultureInfo.InvariantCulture) * BytesPerGigaByte);
            ApplyPropertyValueToAction(PropertyBagKeys.FormDiskIsFixedKey(diskNumber),
                s => disk.IsFixed = bool.Parse(s));

            // A disk without a storage of its own goes to the machine's storage.
            disk.StoragePoolName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskStorageKey(diskNumber));
            if (string.IsNullOrEmpty(disk.StoragePoolName))
            {
                disk.StoragePoolName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.StoragePoolName);
            }
            disk.StorageName = disk.StoragePoolName;

            return disk;
        }
    }

    /// <summary>Builds network card N from the "VirtualMachine.NetworkN.*" properties.</summary>
    public class NetworkInterfaceCardFactory<TNetworkInterfaceCard> : PropertyBagFactory
        where TNetworkInterfaceCard : NetworkInterfaceCard, new()
    {
        public NetworkInterfaceCardFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        public virtual TNetworkInterfaceCard CreateNetworkInterfaceCard(int networkNumber)
        {
            var address = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardMacAddressKey(networkNumber));
            var addressType = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardMacTypeKey(networkNumber));

            // A given address is used as it is unless the type asks the hypervisor to generate one.
            var macAddressType = !string.IsNullOrEmpty(address) && !addressType.Equals("generated", StringComparison.OrdinalIgnoreCase)
                ? MacAddressType.Static
                : MacAddressType.Automatic;

            return new TNetworkInterfaceCard
            {
                Name = string.Format(CultureInfo.InvariantCulture, "{0}{1}", PropertyBagKeys.NetworkInterfaceCardType, networkNumber),
                Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardDescriptionKey(networkNumber)),
                NetworkName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardNameKey(networkNumber)),
                PortID = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormNetworkInterfaceCardPortIDKey(networkNumber)),
                NetworkInterfaceCardType = NetworkInterfaceCardType.Standard,
                MacAddress = new MacAddress(macAddressType == MacAddressType.Static ? address : null, macAddressType)
            };
        }
    }

    /// <summary>
    /// Builds the machine a work item is about from its properties: name, owner, processors,
    /// memory, placement, storage, disks, network cards and CD-ROM.
    /// </summary>
    public abstract class MachineFactory<TMachine, TDisk, TNetworkInterfaceCard> : PropertyBagFactory
        where TMachine : Machine<TDisk, TNetworkInterfaceCard>, new()
        where TDisk : Disk, new()
        where TNetworkInterfaceCard : NetworkInterfaceCard, new()
    {
        private NetworkInterfaceCardFactory<TNetworkInterfaceCard> networkInterfaceCardFactory;

        protected MachineFactory(PropertyBagHelper propertyBagHelper) : base(propertyBagHelper)
        {
        }

        protected NetworkInterfaceCardFactory<TNetworkInterfaceCard> NetworkInterfaceCardFactory
        {
            get
            {
                return networkInterfaceCardFactory ?? (networkInterfaceCardFactory = CreateNetworkInterfaceCardFactory());
            }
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

        public ManagementEndpoint CreateManagementEndpoint()
        {
            var endpoints = new List<string>();
            for (int i = 0; PropertyBagHelper.KeyExists(PropertyBagKeys.FormManagementEndpointEndpoint(i)); i++)
            {
                endpoints.Add(PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormManagementEndpointEndpoint(i)));
            }

            return new ManagementEndpoint(
                PropertyBagHelper.GetPropertyValue(PropertyBagKeys.ManagementEndpointName),
                PropertyBagHelper.GetPropertyValue(PropertyBagKeys.ManagementEndpointIdentity),
                endpoints);
        }

        /// <summary>The machine's identity, placement and ownership, without its devices.</summary>
        public virtual TMachine CreateMinimalMachine()
        {
            return CreateMachineIdentity();
        }

        private TMachine CreateMachineIdentity()
        {
            var machine = new TMachine
            {
                Name = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineName),
                Description = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineDescription),
                Owner = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineOwner),
                Identity = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.VirtualMachineIdentity),
                ExternalReferenceId = PropertyBagHelper.GetPropertyValue(BaseAgentPropertyNames.ExternalReferenceId),
                ParentIdentity = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.HostIdentity),
                VMStoragePath = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.StoragePoolName),
                ResourcePoolName = GetResourcePoolName(),
                SysprepName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.SysprepName),
                ManagementEndpoint = CreateManagementEndpoint()
            };

            ApplyPropertyValueToAction(PropertyBagKeys.VirtualMachineId, s => machine.InternalId = new Guid(s));
            return machine;
        }

        public virtual TMachine CreateMachine()
        {
            var machine = CreateMachineIdentity();

            machine.NumberOfProcessors = 1;
            ApplyPropertyValueToAction(PropertyBagKeys.VirtualMachineNumberOfProcessors,
                s => machine.NumberOfProcessors = uint.Parse(s, CultureInfo.InvariantCulture));
            ApplyPropertyValueToAction(PropertyBagKeys.VirtualMachineMemoryInMegaBytes,
                s => machine.MemoryInBytes = ulong.Parse(s, CultureInfo.InvariantCulture) * 1024 * 1024);
            ApplyPropertyValueToAction(PropertyBagKeys.ThinProvision,
                s => machine.IsThinProvision = PropertyBagHelper.GetPropertyValueBool(PropertyBagKeys.ThinProvision));

            CreateDisks(machine);
            CreateNetworkInterfaceCards(machine);
            CreateCdRom(machine);
            return machine;
        }

        protected void CreateDisks(TMachine machine)
        {
            var diskFactory = CreateDiskFactory();
            for (int diskNumber = 0; diskFactory.DiskExists(diskNumber); diskNumber++)
            {
                machine.Disks.Add(diskFactory.CreateDisk(diskNumber));
            }
        }

        /// <summary>
        /// Creates device 0, 1, ... for as long as any of the device's keys is present.
        /// </summary>
        protected void CreateDevice(TMachine machine, List<Func<int, string>> deviceKeys, Action<TMachine, int> createDevice)
        {
            for (int deviceNumber = 0; deviceKeys.Any(key => PropertyBagHelper.KeyExists(key(deviceNumber))); deviceNumber++)
            {
                createDevice(machine, deviceNumber);
            }
        }

        protected virtual void CreateNetworkInterfaceCards(TMachine machine)
        {
            CreateDevice(machine, new List<Func<int, string>> { PropertyBagKeys.FormNetworkInterfaceCardNameKey }, CreateNetworkInterfaceCard);
        }

        protected virtual void CreateNetworkInterfaceCard(TMachine machine, int networkNumber)
        {
            machine.NetworkInterfaceCards.Add(NetworkInterfaceCardFactory.CreateNetworkInterfaceCard(networkNumber));
        }

        /// <summary>A CD-ROM when one is to be attached, with the ISO image named by the request.</summary>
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
