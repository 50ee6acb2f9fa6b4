/*
 * Builds the add-device spec for a machine's CD-ROM from its first CdRom entry, attached as unit 0
 * on the given IDE controller. When a disc is marked inserted, the ISO must exist on its
 * datastore, and the device is connected at start with an ISO backing of the form "[pool] iso".
 * Otherwise the backing file name is empty and the device starts disconnected.
 */
using System;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VirtualDeviceConfigSpecCreatorCdrom
    {
        private VSphereVirtualMachine machine;
        private IDataStoreFileExists dataStoreFileExists;
        private VirtualIDEController ideController;
        /// <summary>
        /// Set to the shared CdromDeviceKey constant, so each spec built this way uses the same
        /// device key.
        /// </summary>
        private int cdromKey;

        public VirtualDeviceConfigSpecCreatorCdrom(VSphereVirtualMachine machine, IDataStoreFileExists dataStoreFileExists, VirtualIDEController ideController)
        {
            this.machine = machine;
            this.dataStoreFileExists = dataStoreFileExists;
            this.ideController = ideController;

            cdromKey = VirtualMachineConfigSpecCreator.CdromDeviceKey;
        }

        private string FormFullyQualifiedIsoFileName()
        {
            // Only the first CdRom entry is used. Pool "ds1" with image "isos/os.iso" gives "[ds1]
            // isos/os.iso".
            CdRom cdrom = machine.CdRoms[0];

            return string.Format("{0} {1}",
                                 VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(cdrom.StoragePoolName),
                                 cdrom.IsoImageName);
        }

        private VirtualCdromIsoBackingInfo CreateVirtualCdromBacking(CdRom cdrom)
        {

    
            // An empty file name is used when no disc is inserted, so the backing object exists in
            // both cases.
            return new VirtualCdromIsoBackingInfo
                                                                         {
                                                                             fileName = cdrom.IsCdInserted ? FormFullyQualifiedIsoFileName() : string.Empty
                                                                         };
        }

        private VirtualCdrom CreateCdrom()
        {
            CdRom cd = machine.CdRoms[0];

            if (cd.IsCdInserted)
            {
                // The existence check only runs for an inserted disc. A missing ISO fails the
                // whole spec with ArgumentException before any device is built.
                if (!dataStoreFileExists.FileExists(VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(cd.StoragePoolName), cd.IsoImageName))
                {
                    string message = string.Format(Resource.DataStoreFileDoesNotExistTemplate,
                                                   FormFullyQualifiedIsoFileName());
                    throw new ArgumentException(message);
                }
            }

            // The guest may always connect or eject the device. Connected and start-connected
            // follow whether a disc is inserted.
            VirtualDeviceConnectInfo connectInfo = new VirtualDeviceConnectInfo
                                                       {
                                                           allowGuestControl = true,
                                                           connected = cd.IsCdInserted,
                                                           startConnected = cd.IsCdInserted
                                                       };

            // The Specified flags must be set to true, or the controller key and unit number are
            // not sent with the spec.
            return new VirtualCdrom
                                            {
                                                backing = CreateVirtualCdromBacking(cd),
                                                connectable = connectInfo,
                                                controllerKey = ideController.key,
												controllerKeySpecified = true,
                                                key = cdromKey,
                                                unitNumber = 0,
												unitNumberSpecified = true
                                            };
        }

        public VirtualDeviceConfigSpec CreateVirtualDeviceConfigSpec()
        {
            // The operation is always add, so this spec describes a new device, not an edit.
            return new VirtualDeviceConfigSpec
                                                                  {
                                                                      device = CreateCdrom(),
                                                                      operation = VirtualDeviceConfigSpecOperation.add,
												operationSpecified = true
                                                                  };
        }
    }
}
