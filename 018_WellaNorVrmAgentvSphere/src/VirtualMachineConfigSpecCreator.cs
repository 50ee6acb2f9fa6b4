/*
 * Assembles one VirtualMachineConfigSpec for a new machine from its model. CreateDevices fills in
 * name, CPU and memory first, then disks, the CD-ROM and network cards. The public setters add the
 * file location, hardware version, boot option and guest attributes. Every device change goes into
 * one list, which is copied back to deviceChange after each addition, so the spec always holds all
 * devices added so far.
 */
using EvteTo.vSphere;
using System.Collections.Generic;
using System.Linq;

namespace WellaNor.Vrm.Agent.vSphere
{
    public class VirtualMachineConfigSpecCreator
    {
        /// <summary>
        /// Fixed device keys shared with other builders. The CD-ROM builder takes its key from
        /// CdromDeviceKey.
        /// </summary>
        public const int CdromDeviceKey = -3000;
        public const int NetworkInterfaceCardKeyDeviceKey = -4000;
        private VSphereVirtualMachine machine;
        private ConfigTarget configTarget;
        private VirtualMachineConfigSpec virtualMachineConfigSpec;
        private List<VirtualDeviceConfigSpec> virtualDeviceConfigSpecs;
        private IDataStoreFileExists dataStoreFileExists;

        public VirtualMachineConfigSpecCreator(VSphereVirtualMachine machine,
            ConfigTarget configTarget,
            IDataStoreFileExists dataStoreFileExists)
        {
            this.machine = machine;
            this.configTarget = configTarget;
            this.dataStoreFileExists = dataStoreFileExists;

            virtualMachineConfigSpec = new VirtualMachineConfigSpec();
            virtualDeviceConfigSpecs = new List<VirtualDeviceConfigSpec>();
        }

        public VirtualMachineConfigSpec VirtualMachineConfigSpec
        {
            get { return virtualMachineConfigSpec; }
        }

        private VirtualHardware GetEmptyVirtualHardware()
        {
            return new VirtualHardware
                       {
                           device = new VirtualDevice[0],
                       };
        }

        /// <summary>
        /// Recopying the whole list on each call keeps deviceChange in step with the list, because
        /// the spec holds an array, not the list.
        /// </summary>
        private void AddRangeVirtualDeviceConfigSpecs(IEnumerable<VirtualDeviceConfigSpec> configSpecs)
        {
            virtualDeviceConfigSpecs.AddRange(configSpecs);
            virtualMachineConfigSpec.deviceChange = virtualDeviceConfigSpecs.ToArray();
        }

        private void AddVirtualDeviceConfigSpecs(VirtualDeviceConfigSpec configSpecs)
        {
            virtualDeviceConfigSpecs.Add(configSpecs);
            virtualMachineConfigSpec.deviceChange = virtualDeviceConfigSpecs.ToArray();
        }

        private void CreateCdrom(VirtualIDEController controller)
        {


            // A machine with no CD-ROM entries gets no CD-ROM device. The builder reads only the
            // first entry.
            if (machine.CdRoms.Count == 0)
            {
                return;
            }

            var creator = new VirtualDeviceConfigSpecCreatorCdrom(machine, dataStoreFileExists, controller);
            AddVirtualDeviceConfigSpecs(creator.CreateVirtualDeviceConfigSpec());
        }

        private void CreateDisks()
        {
            var editor = new VirtualDeviceEditorDisk(machine);
            // Starting from empty hardware means each disk is added as a new device, with none
            // matched to existing hardware.
            editor.Initialize(GetEmptyVirtualHardware());

            foreach (VSphereDisk disk in machine.Disks)
            {
                editor.AddDisk(disk);
            }

            AddRangeVirtualDeviceConfigSpecs(editor.VirtualDeviceConfigSpecs);
        }

        private void CreateNetworkInterfaceCards()
        {
            var editor = new VirtualDeviceEditorNetwork(machine, configTarget);

            editor.Initialize(GetEmptyVirtualHardware());
            // The network editor also starts from empty hardware, so its specs are all additions
            // for the machine's cards.
            AddRangeVirtualDeviceConfigSpecs(editor.GetDeviceConfigSpecs());
        }

        private void CreateSkeleton()
        {
            var creator = new VirtualDeviceConfigSpecCreatorSkeleton(machine);
            creator.SetVirtualMachineConfigSpec(virtualMachineConfigSpec);
        }

        private TDevice GetFirstOrDefaultDevice<TDevice>(VirtualDevice[] virtualDevices) where TDevice : VirtualDevice
        {
            return (TDevice)virtualDevices.FirstOrDefault(x => x is TDevice);
        }

        public void CreateDevices(VirtualDevice[] virtualDevice)
        {
            // The skeleton sets the spec's scalar fields. The three device steps then append to
            // deviceChange in this order. The CD-ROM uses the first IDE controller in the given
            // device array, or null if there is none.
            CreateSkeleton();
            CreateDisks();
            CreateCdrom(this.GetFirstOrDefaultDevice<VirtualIDEController>(virtualDevice));
            CreateNetworkInterfaceCards();
        }

        public void SetVirtualMachineConfigFileDataStore()
        {
            var creator = new VirtualMachineFileInfoCreator(machine);
            virtualMachineConfigSpec.files = creator.CreateVirtualMachineFileInfo();
        }

        public void SetVirtualMachineVersion()
        {
            // Only set the hardware version if it is specified.
            if (!string.IsNullOrEmpty(machine.HardwareVersion))
            {
                virtualMachineConfigSpec.version = machine.HardwareVersion;
            }
        }

        public void SetBootCdromOnly()
        {
            var bootOrderCreator = new VirtualMachineBootOrderCreator();

            // Goes through AddExtraConfig, so any options already on the spec are kept.
            AddExtraConfig(new List<OptionValue>(1){bootOrderCreator.BootFromCdromOnly()});
        }

        public void SetGuestAttributes()
        {
            var attributesCreator = new VirtualMachineGuestAttributeCreator(machine);

            AddExtraConfig(attributesCreator.CreateVirtualMachineGuestAttributes());
        }

        private void AddExtraConfig(List<OptionValue> extraConfig)
        {
            // New options come first, and existing extraConfig entries are appended after them.
            if (virtualMachineConfigSpec.extraConfig != null)
            {
                extraConfig.AddRange(virtualMachineConfigSpec.extraConfig);
            }
            virtualMachineConfigSpec.extraConfig = extraConfig.ToArray();
        }

        public static string GetCanonicalDataStoreName(string dataStoreName)
        {
            // Wraps a datastore name in brackets. For example, "ds1" becomes "[ds1]".
            return string.Format("[{0}]", dataStoreName);
        }

        public static string GetCanonicalDataStorePath(string dataStoreName, string path)
        {
            // Joins an already bracketed name and a path with a space. For example, "[ds1]" and
            // "vm/vm.vmdk" give "[ds1] vm/vm.vmdk".
            return string.Format("{0} {1}", dataStoreName, path);
        }
    }
}
