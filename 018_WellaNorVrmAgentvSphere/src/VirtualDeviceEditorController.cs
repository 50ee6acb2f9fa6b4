using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Plans SCSI controllers and hands out free disk slots; each AllocateDiskSlot call consumes
    /// one slot and may queue a new controller spec.
    /// </summary>
    internal class VirtualDeviceEditorController : VirtualDeviceEditor
    {
        /// <summary>
        /// New device keys count down from -1000, so planned controllers get negative keys that do
        /// not clash with keys the server assigned.
        /// </summary>
        public const int STARTING_KEY = -1000;
        private const int MAX_SCSI_CONTROLLERS = 4;
        /// <summary>
        /// Fifteen usable units per controller because unit 7 is left out of the unit list.
        /// </summary>
        private const int MAX_DISKS_PER_SCSI_CONTROLLER = 15;
        private const int MAX_UNITS_PER_SCSI_CONTROLLER = 16;
        private readonly List<int> controllerKeys;
        private readonly List<VirtualSCSIController> preExistingDevices;
        private readonly List<VirtualDeviceDiskSlot> diskSlots;
        /// <summary>
        /// Unit 7 is omitted, leaving fifteen disk units per controller.
        /// </summary>
        private static List<int> SCSI_UNIT_NUMBERS = new List<int>()
                {0, 1, 2, 3, 4, 5, 6, 8, 9, 10, 11, 12, 13, 14, 15};

        private int allocatedDiskSlots;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualDeviceEditorController"/> class.
        /// </summary>
        /// <param name="machine">
        /// The machine.
        /// </param>
        public VirtualDeviceEditorController(VSphereVirtualMachine machine)
            : base(machine)
        {
            controllerKeys = new List<int>();
            preExistingDevices = new List<VirtualSCSIController>();
            allocatedDiskSlots = 0;
            diskSlots = new List<VirtualDeviceDiskSlot>();
        }

        /// <summary>
        /// Gets the controller keys.
        /// </summary>
        /// <value>
        /// The controller keys.
        /// </value>
        internal List<int> ControllerKeys
        {
            get
            {
                return controllerKeys;
            }
        }

        #region Base Property/Method Overrides

        /// <summary>
        /// Initializes the controller virtual device configuration specification with existing device keys and disk slot info.
        /// </summary>
        /// <param name="hardware">The VirtualHardware for the associated VirtualMachine.</param>
        public override void Initialize(VirtualHardware hardware)
        {
            // add existing (non-disk) devices
            SetDeviceKeys(hardware);

            // add existing scsi controllers
            SetExistingControllerDeviceKeys(hardware);

            // get the existing unit numbers indexed on controller
            SetExistingDiskSlots(hardware);
        }
        #endregion

        /// <summary>
        /// Allocates a free disk slot, adding a new virtual storage controller configuration when no slot is available.
        /// </summary>
        /// <returns>The allocated disk slot.</returns>
        public VirtualDeviceDiskSlot AllocateDiskSlot()
        {
            // At most 4 × 15 = 60 disks are handed out per editor; the count covers only this
            // editor's allocations, not pre-existing disks.
            CheckLimits(this.allocatedDiskSlots + 1);

            allocatedDiskSlots++;

            // add controller if it was not discovered
            if (diskSlots.Count == 0)
            {
                VirtualDeviceConfigSpec controllerConfigSpec = CreateVirtualDiskControllerConfigSpec();
                VirtualDeviceConfigSpecs.Add(controllerConfigSpec);

                // add newly allocated disk slots
                AddDiskSlots(controllerConfigSpec.device.key);
            }

            // pull out first slot in list
            var result = diskSlots[0];
            diskSlots.RemoveAt(0);

            return result;
        }

        /// <summary>
        /// Gets the starting key for the controller.
        /// </summary>
        /// <returns>
        /// Device key.
        /// </returns>
        protected override int GetStartingDeviceKey()
        {
            return VirtualDeviceEditorController.STARTING_KEY;
        }

        #region Controller Helper Methods

        /// <summary>
        /// Not called by the shown code; AllocateDiskSlot adds controllers through AddDiskSlots
        /// instead.
        /// </summary>
        private void AllocateController()
        {
            // add new controller if there are no more disk slots available
            VirtualDeviceConfigSpec controllerConfigSpec = CreateVirtualDiskControllerConfigSpec();
            VirtualDeviceConfigSpecs.Add(controllerConfigSpec);

            // 15 potential slots are created
            VirtualDeviceDiskSlot newSlot;
            foreach (int units in SCSI_UNIT_NUMBERS)
            {
                newSlot = new VirtualDeviceDiskSlot(controllerConfigSpec.device.key, units);
                diskSlots.Add(newSlot);
            }
        }

        /// <summary>
        /// Sets the device key for existing SCSI controller devices.
        /// </summary>
        /// <param name="hardware">The virtual hardware.</param>
        private void SetExistingControllerDeviceKeys(VirtualHardware hardware)
        {
            // Find all the controllers
            var controllers = CollectDevices<VirtualSCSIController>(hardware.device);

            // Could continue to build the list of controllers - but there is no guarantee
            // that the controllers have added to the list in ascending order (AddExistingDevice);
            // since the keys need to be added in busNumber (0,1,2,3), sort before adding
            controllers.Sort(new VirtualControllerComparer<VirtualSCSIController>());
            controllerKeys.AddRange(controllers.Select(x => x.key));
        }

        /// <summary>
        /// Sets the existing disk slots.
        /// </summary>
        /// <param name="hardware">The hardware.</param>
        private void SetExistingDiskSlots(VirtualHardware hardware)
        {
            // get all the virtual disk devices currently existing      
            var preExistingDisks = CollectDevices<VirtualDisk>(hardware.device);

            // now determine the free disk slots
            IEnumerable<VirtualDeviceDiskSlot> freeSlots;
            // Only slots on existing SCSI controllers count; disks on other controllers are
            // ignored.
            for (int controllerKeyIndex = 0; controllerKeyIndex < controllerKeys.Count; controllerKeyIndex++)
            {
                freeSlots = SCSI_UNIT_NUMBERS.Where(unitNumber =>
                                                    !preExistingDisks.Any(
                                                        x =>
                                                        x.controllerKey == controllerKeys[controllerKeyIndex] &&
                                                        x.unitNumber == unitNumber))
                                             .Select(unitNumber => new VirtualDeviceDiskSlot(
                                                             controllerKeys[controllerKeyIndex],
                                                             unitNumber));

                diskSlots.AddRange(freeSlots);
            }

            // Keeps slots ordered by controller key then unit number.
            diskSlots.Sort(new VirtualDeviceDiskSlotComparer());
        }

        private void SetScsiControllerSharing(VirtualSCSIController scsiController)
        {
            switch (Machine.ScsiSharing)
            {
                case VirtualScsiSharing.PhysicalSharing:
                    scsiController.sharedBus = VirtualSCSISharing.physicalSharing;
                    break;
                case VirtualScsiSharing.VirtualSharing:
                    scsiController.sharedBus = VirtualSCSISharing.virtualSharing;
                    break;
                case VirtualScsiSharing.noSharing:
                    scsiController.sharedBus = VirtualSCSISharing.noSharing;
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Creates the virtual disk controller.
        /// </summary>
        /// <returns>A Virtual SCSI controller device for the machines virtual storage controller.</returns>
        /// <exception cref="System.ArgumentException">Disk Controller Type undefined.</exception>
        private VirtualSCSIController CreateVirtualDiskController()
        {
            VirtualSCSIController result;
            switch (Machine.VirtualDiskAdapterType)
            {
                case VirtualDiskAdapterType.busLogic:
                    result = new VirtualBusLogicController();
                    SetScsiControllerSharing(result);
                    break;
                case VirtualDiskAdapterType.lsiLogic:
                    result = new VirtualLsiLogicController();
                    SetScsiControllerSharing(result);
                    break;
                case VirtualDiskAdapterType.lsiLogicSas:
                    result = new VirtualLsiLogicSASController();
                    SetScsiControllerSharing(result);
                    break;
                case VirtualDiskAdapterType.pvscsi:
                    result = new ParaVirtualSCSIController();
                    SetScsiControllerSharing(result);
                    break;
                default:
                    throw new ArgumentException();
            }

            // The new controller takes the next bus number after those already known, e.g. bus 2
            // when two exist.
            result.busNumber = controllerKeys.Count;
            result.key = GetNextDeviceKey();
            controllerKeys.Add(result.key);
            return result;
        }

        /// <summary>
        /// Adds the disk slots.
        /// </summary>
        /// <param name="controllerKey">The controller key.</param>
        private void AddDiskSlots(int controllerKey)
        {
            SCSI_UNIT_NUMBERS.ForEach(
                    unitNumber => diskSlots.Add(new VirtualDeviceDiskSlot(controllerKey, unitNumber)));

            diskSlots.Sort(new VirtualDeviceDiskSlotComparer());
        }

        /// <summary>
        /// Creates the disk controller configuration spec.
        /// </summary>
        /// <returns>A virtual device configuration spec with an associated virtual device created via CreateVirtualDiskController.</returns>
        private VirtualDeviceConfigSpec CreateVirtualDiskControllerConfigSpec()
        {
            return new VirtualDeviceConfigSpec()
            {
                device = CreateVirtualDiskController(),
                operation = VirtualDeviceConfigSpecOperation.add,
                operationSpecified = true
            };
        }
        #endregion

        /// <summary>
        /// Checks the limits.
        /// </summary>
        /// <param name="allocatedDiskSlots">The allocated disk slots.</param>
        private void CheckLimits(int allocatedDiskSlots)
        {
            // More than 60 allocations throws before the counter is raised.
            bool result = allocatedDiskSlots > ((MAX_SCSI_CONTROLLERS * MAX_DISKS_PER_SCSI_CONTROLLER));

            if (result)
            {
                var message = string.Format(Resource.ExceededMaxNumberOfDisksTemplate, Machine.Name);
                throw new ArgumentOutOfRangeException(message);
            }
        }
    }
}
