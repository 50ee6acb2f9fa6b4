/*
 * Manages virtual hard disks, ISO images and IDE-attached drives of Hyper-V virtual machines
 * through WMI, building on the base virtualization management service. The constructor binds the
 * image management WMI object and a file management service to the same scope, and later calls use
 * both. Attaching a drive or image takes default capability settings, sets Parent and Connection
 * or Address, and adds the serialized result to the VM. Mounting a VHD runs the WMI Mount call,
 * matches the mounted image to a host disk drive by SCSI port, target and LUN, brings that drive
 * online and resolves its logical disk through partition associations. Both lookups retry.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    using System;
    using System.Collections.Generic;
    using System.Management;

    using ROOT.CIMV2;
    using ROOT.VIRTUALIZATION;
    using ComputerSystem = ROOT.VIRTUALIZATION.ComputerSystem;

    public class WmiImageManagementService : WmiVirtualSystemManagementService
    {
        /// <summary>
        /// Pause between attempts in the disk drive and logical disk lookups; with five attempts, a
        /// lookup that never succeeds waits about 25 seconds in total.
        /// </summary>
        private static TimeSpan SLEEP_BETWEEN_RETRIES = TimeSpan.FromSeconds(5);
        private const int NUMBER_OF_RETRIES = 5;
        /// <summary>
        /// Used to check whether a VHD file exists before attaching it, and to delete image files
        /// when a VM's disks are removed.
        /// </summary>
        private readonly WmiFileManagementService _fileManagementService;
        private readonly ManagementObject _imageManagementService;

        /// <summary>
        /// Read from the base class's service setting data on each access.
        /// </summary>
        public string DefaultHardDiskDirectory
        {
            get { return VirtualSystemManagementServiceSettingData.DefaultVirtualHardDiskPath; }
        }

        public ManagementObject ImageManagementService
        {
            get { return _imageManagementService; }
        }


        public WmiImageManagementService(ManagementScope managementScope)
            : base(managementScope)
        {
            _imageManagementService = CreateImageManagementService();
            _fileManagementService = new WmiFileManagementService(managementScope);
        }

        /// <summary>
        /// Releases the image management object first, then the resources held by the base.
        /// </summary>
        public override void Dispose()
        {

            _imageManagementService.Dispose();
            base.Dispose();
        }

        private ManagementObject CreateImageManagementService()
        {
            return CreateWmiObjectByName(WmiClasses.ImageManagementService);
        }

        #region Virtual hard disk support
        /// <summary>
        /// Builds the Path and MaxInternalSize parameters that fixed and dynamic creation share;
        /// e.g. a 10 GiB disk gives MaxInternalSize 10737418240.
        /// </summary>
        public Dictionary<string, object> GetVirtualHardDiskArguments(ComputerSystem computerSystem, Disk disk)
        {
            var sizeInBytes = disk.SizeInBytes;
       
            return new Dictionary<string, object>
                                {
                                    { "Path", disk.Path },
                                    { "MaxInternalSize", sizeInBytes }
                                };
        }

        /// <summary>
        /// Thin provisioning selects a dynamic VHD that grows as data is written; otherwise a fixed
        /// VHD of the full size is created. The caller disposes the returned output object.
        /// </summary>
        public ManagementBaseObject CreateVirtualHardDisk(ComputerSystem computerSystem, Disk disk, bool isThinProvision)
        {
            if (isThinProvision)
            {
                return CreateDynamicVirtualHardDisk(computerSystem, disk);
            }
            return CreateFixedVirtualHardDisk(computerSystem, disk);
        }

        private ManagementBaseObject CreateFixedVirtualHardDisk(ComputerSystem computerSystem, Disk disk)
        {
            var arguments = GetVirtualHardDiskArguments(computerSystem, disk);
            return ExecuteWmiCallAndWaitForCompletion(ImageManagementService, "CreateFixedVirtualHardDisk", arguments);
        }

        private ManagementBaseObject CreateDynamicVirtualHardDisk(ComputerSystem computerSystem, Disk disk)
        {
            var arguments = GetVirtualHardDiskArguments(computerSystem, disk);
            return ExecuteWmiCallAndWaitForCompletion(ImageManagementService, "CreateDynamicVirtualHardDisk", arguments);
        }

        /// <summary>
        /// Takes only the first Connection entry as the VHD path; the Info output string is handed
        /// to WmiVirtualHardDiskInfo, whose properties read their fields from it.
        /// </summary>
        public WmiVirtualHardDiskInfo GetVirtualHardDiskInfo(ResourceAllocationSettingData diskDrive)
        {
            var arguments = new Dictionary<string, object>
                                {
                                    { "Path", diskDrive.Connection[0] }
                                };
            using (var result = ExecuteWmiCallAndWaitForCompletion(ImageManagementService, "GetVirtualHardDiskInfo", arguments))
            {
                return new WmiVirtualHardDiskInfo((string)result["Info"]);
            }
        }

        /// <summary>
        /// After the WMI Mount call, returns the Name of the host logical disk where the VHD
        /// appears; the call's output is disposed only after that lookup finishes.
        /// </summary>
        public string Mount(string vhdPath)
        {
            var arguments = new Dictionary<string, object>
                                {
                                    { "Path", vhdPath }
                                };
            using (ExecuteWmiCallAndWaitForCompletion(ImageManagementService, "Mount", arguments))
            {
                return GetPathOfMountedVhdFile(vhdPath);
            }
        }

        /// <summary>
        /// Requires the VHD to be mounted at the time of the call: with no match,
        /// CreateMountedStorageImage returns null.
        /// </summary>
        public void Unmount(string vhdPath)
        {
            // In 2008 R2 they Changed the Path to an InstanceId need to enumerate and find ourselves
            using (var im = CreateMountedStorageImage(vhdPath))
            {
                im.Unmount();
            }
   
        }

        /// <summary>
        /// Scans every mounted storage image and compares its Name with the path
        /// case-insensitively, so C:\VMs\a.vhd matches c:\vms\A.VHD. Each instance that does not
        /// match is disposed, so the caller owns only the one it gets back. Returns null if nothing
        /// matches; if several match, the last one is kept.
        /// </summary>
        private MountedStorageImage CreateMountedStorageImage(string vhdPath)
        {
            var storageImages = MountedStorageImage.GetInstances(ManagementScope, null);
            MountedStorageImage imageNeeded = null;
            foreach (MountedStorageImage storageImage in storageImages)
            {
                if (String.Compare(storageImage.Name, vhdPath, true) == 0)
                {
                    imageNeeded = storageImage;
                }
                else
                {
                    storageImage.Dispose();
                }
            }
            return imageNeeded;
        }

        /// <summary>
        /// Finds the host disk drive for a mounted image and re-queries up to five times, giving
        /// the host time to expose the disk. Returns null if nothing matches after the last pause.
        /// </summary>
        private DiskDrive CreateDiskDriveForMountedStorageImage(MountedStorageImage mountedStorageImage)
        {
            DiskDrive diskDrive = null;
            for (var i = 0; i < NUMBER_OF_RETRIES; i++)
            {
                var diskDriveCollection = DiskDrive.GetInstances(CommonManagementScope, null);
                foreach (DiskDrive dd in diskDriveCollection)
                {
                    // All three SCSI coordinates must agree; an image at port 2, target 0, LUN 1
                    // selects only the drive that reports 2/0/1.
                    if ((mountedStorageImage.PortNumber == dd.SCSIPort) &&
                        (mountedStorageImage.TargetId == dd.SCSITargetId) &&
                        (mountedStorageImage.Lun == dd.SCSILogicalUnit))
                    {
                        diskDrive = dd;
                    }
                    else
                    {
                        // Drives that do not match are disposed at once, so only the selected one
                        // outlives the loop.
                        dd.Dispose();
                    }
                }
                if (diskDrive != null)
                {
                    break;
                }
                System.Threading.Thread.Sleep(SLEEP_BETWEEN_RETRIES);
            }
            return diskDrive;
        }

        /// <summary>
        /// Follows WMI associations from the disk drive to its partitions, then from each partition
        /// to its logical disks, and returns the first logical disk found. It retries up to five
        /// times with pauses and throws ArgumentException if none appears.
        /// </summary>
        private LogicalDisk CreateLogicalDiskFromDiskDrive(DiskDrive diskDrive)
        {
            for (var i = 0; i < NUMBER_OF_RETRIES; i++)
            {
                // The doubled braces come out of string.Format as the literal braces WQL needs
                // around the object path; for DeviceID X the query reads ASSOCIATORS OF
                // {Win32_DiskDrive.DeviceID='X'}.
                const string query = @"ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{0}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
                const string associatorsOfDiskPartition = @"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{0}'}} WHERE AssocClass = Win32_LogicalDiskToPartition";

                foreach (ManagementObject managementObject in new ManagementObjectSearcher(
                                                                CommonManagementScope,
                                                                new ObjectQuery(string.Format(query, diskDrive.DeviceID))).Get())
                {
                    var diskPartition = new DiskPartition(managementObject);
                    var queryForLogicalDisks = string.Format(associatorsOfDiskPartition, diskPartition.DeviceID);
                    foreach (ManagementObject partition in new ManagementObjectSearcher(CommonManagementScope, new ObjectQuery(queryForLogicalDisks)).Get())
                    {
                        // Returns the first logical disk of the first partition that has one;
                        // later partitions and disks are never examined.
                        var logicalDisk = new LogicalDisk(partition);
                        partition.Dispose();
                        managementObject.Dispose();
                        return logicalDisk;
                    }
                }
                System.Threading.Thread.Sleep(SLEEP_BETWEEN_RETRIES);
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Lookups run in a fixed order: storage image, then matching drive, then the online step,
        /// then the logical disk. The disk is brought online before the logical disk lookup because
        /// an offline disk exposes no volume. The result is the logical disk Name, such as a drive
        /// letter.
        /// </summary>
        private string GetPathOfMountedVhdFile(string vhdPath)
        {
            using (var mountedStorageImage = CreateMountedStorageImage(vhdPath))
            {
                using (var diskDrive = CreateDiskDriveForMountedStorageImage(mountedStorageImage))
                {
                    OnlineDisk(diskDrive);
                    using (var logicalDisk = CreateLogicalDiskFromDiskDrive(diskDrive))
                    {
                        return logicalDisk.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the drive's Index, its host disk number, to a DiskPart helper that runs through a
        /// local process execution provider.
        /// </summary>
        private void OnlineDisk(DiskDrive diskDrive)
        {
            var hostingUtility = new DiskPart(new WellaNor.Common.Execution.LocalProcessExecutionServiceProvider());
            hostingUtility.OnlineDisk(diskDrive.Index);
        }

        #endregion


        #region Dvd Drive ISO image support

        /// <summary>
        /// The three enumerations differ only in resource type and subtype: DVD drive devices, VHD
        /// images and ISO images. The last two are both storage extents and are told apart by
        /// subtype.
        /// </summary>
        public ResourceAllocationSettingData[] EnumerateDvdDrivesAttachedToVirtualMachine(ComputerSystem computerSystem)
        {
            return CreateResourceAllocationSettingDataObjects(computerSystem, WmiResourceType.DvdDrive, "Microsoft Synthetic DVD Drive");
        }

        public ResourceAllocationSettingData[] EnumerateHardDiskImagesAttachedToVirtualMachine(ComputerSystem computerSystem)
        {
            return CreateResourceAllocationSettingDataObjects(computerSystem, WmiResourceType.StorageExtent, "Microsoft Virtual Hard Disk");
        }

        public ResourceAllocationSettingData[] EnumerateIsoDiskImagesAttachedToVirtualMachine(ComputerSystem computerSystem)
        {
            return CreateResourceAllocationSettingDataObjects(computerSystem, WmiResourceType.StorageExtent, "Microsoft Virtual CD/DVD Disk");
        }

        /// <summary>
        /// Mounts the ISO only into the first DVD drive enumerated, but disposes every drive. A VM
        /// with no DVD drive is left unchanged, and no error is raised.
        /// </summary>
        public void MountIsoImageIntoDvdDrive(ComputerSystem computerSystem, string isoImagePath)
        {
            var foundOne = false;
            foreach (var resourceAllocationSettingData in EnumerateDvdDrivesAttachedToVirtualMachine(computerSystem))
            {
                if (!foundOne)
                {
                    MountIsoImageIntoDvdDrive(computerSystem, resourceAllocationSettingData, isoImagePath);
                    foundOne = true;
                }
                resourceAllocationSettingData.Dispose();
            }
        }

        /// <summary>
        /// Builds an ISO disk resource from default capabilities, parents it to the given drive's
        /// WMI path and adds it to the VM. The drive must already belong to that machine.
        /// </summary>
        public void MountIsoImageIntoDvdDrive(ComputerSystem computerSystem, ResourceAllocationSettingData dvdDrive, string isoImagePath)
        {
            // The "connection" for the new drive should be an array with one element, which is the path of the ISO
            using (var managementObject = CreateDefaultSettingsDefineCapabilities("Microsoft Virtual CD/DVD Disk"))
            {
                managementObject.SetPropertyValue("Parent", dvdDrive.Path.Path);
                managementObject.SetPropertyValue("Connection", new[] { isoImagePath });
                // The empty using block only disposes the object returned by the add call.
                using (AddVirtualSystemResource(computerSystem, managementObject.GetText(TextFormat.WmiDtd20)))
                {
                }
            }
        }

        /// <summary>
        /// Expects an ISO image setting, such as one from
        /// EnumerateIsoDiskImagesAttachedToVirtualMachine, not the DVD drive that holds it.
        /// </summary>
        public void UnmountIsoImageFromDvdDrive(ComputerSystem computerSystem, ResourceAllocationSettingData isoDiskImage)
        {
            // Unmounting an ISO image does not depend on the power state of the VM.
            RemoveVirtualSystemResource(computerSystem, isoDiskImage);
        }

        #endregion

        #region Attaching disks to virtual machines

        /// <summary>
        /// Creates the drive, then the VHD file if it is missing, then attaches the VHD to that
        /// drive. The IDE location comes from offset: chain 0 for offsets 0 and 1, else chain 1,
        /// with slot offset % 2. So offset 2 gives controller 1, slot 0, and offset 5 also gives
        /// controller 1, slot 1, because the chain never exceeds 1.
        /// </summary>
        public void AttachDiskToVirtualMachine(ComputerSystem computerSystem, Disk disk, int offset, bool isThinProvisioned)
        {
            var ideControllerChain = (WmiIdeControllerChain)((offset / 2 == 0) ? 0 : 1);
            var ideControllerSlot = offset % 2;

            using (var ideController = CreateIdeController(computerSystem, ideControllerChain))
            {
                using (var diskDrive = CreateDiskDrive(computerSystem, ideController, ideControllerSlot))
                {
                    using (var managementObject = CreateDefaultSettingsDefineCapabilities("Microsoft Virtual Hard Disk"))
                    {
                        managementObject.SetPropertyValue("Parent", diskDrive.Path.Path);
                        managementObject.SetPropertyValue("Connection", new[] { disk.Path });

                        // An existing file at disk.Path is reused as it is; only a missing file is
                        // created, thin or fixed according to isThinProvisioned.
                        if (!_fileManagementService.FileExists(disk.Path))
                        {
                            using (CreateVirtualHardDisk(computerSystem, disk, isThinProvisioned))
                            {

                            }
                        }

                        // The image resource is added only after the file exists, so its
                        // Connection names a real VHD.
                        using (AddVirtualSystemResource(computerSystem, managementObject.GetText(TextFormat.WmiDtd20)))
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a synthetic disk drive under the given IDE controller, with the slot as its
        /// Address; the caller owns and disposes the new resource that comes back.
        /// </summary>
        private ManagementObject CreateDiskDrive(ComputerSystem computerSystem, ManagementObject ideController, int ideControllerSlot)
        {
            using (var managementObject = CreateDefaultSettingsDefineCapabilities(WmiResourceType.Disk, "Microsoft Synthetic Disk Drive"))
            {
                managementObject.SetPropertyValue("Parent", ideController.Path.Path);
                managementObject.SetPropertyValue("Address", ideControllerSlot);

                return AddVirtualSystemResource(computerSystem, managementObject.GetText(TextFormat.WmiDtd20));
            }

            
        }

        /// <summary>
        /// Places a DVD drive at the IDE location derived from offset, in the same way as for
        /// disks. It mounts cdrom.IsoImageName only when that is non-empty, so a null or empty name
        /// leaves the drive empty.
        /// </summary>
        public void AttachDvdDriveToVirtualMachine(ComputerSystem computerSystem, CdRom cdrom, int offset)
        {
            //Offset of 3 means ide 1, slot 1
            var ideControllerChain = (WmiIdeControllerChain)((offset / 2 == 0) ? 0 : 1);
            var ideControllerSlot = offset % 2;

            using (var ideController = CreateIdeController(computerSystem, ideControllerChain))
            {
                // The new drive's WMI object is wrapped so that the mount overload can read its
                // Path.
                using (var dvdDrive = new ResourceAllocationSettingData(CreateDvdDrive(computerSystem, ideController, ideControllerSlot)))
                {
                    if (!String.IsNullOrEmpty(cdrom.IsoImageName))
                    {
                        MountIsoImageIntoDvdDrive(computerSystem, dvdDrive, cdrom.IsoImageName);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the ISO disk resources whose InstanceID contains the VM's Name. It returns true
        /// only when there is exactly one, so no ISO, or more than one, gives false.
        /// </summary>
        public bool IsCDInsertedIntoDvdDrive(ComputerSystem computerSystem)
        {
            // Query format is documented here:
            // http://msdn2.microsoft.com/en-us/library/aa384836.aspx
            var query = String.Format("InstanceID LIKE '%Microsoft:{0}%' AND ResourceType='{1}' AND ResourceSubType='{2}'",
                                       computerSystem.Name,
                                       (int)WmiResourceType.StorageExtent,
                                       "Microsoft Virtual CD/DVD Disk");

            // The % wildcards match any InstanceID containing Microsoft: followed by the VM name;
            // ResourceType is sent as its integer value.
            using (var isos = CreateWmiObjects(WmiClasses.ResourceAllocationSettingData, query))

            {
                return (isos.Count == 1);
            }
        }

        /// <summary>
        /// Same as CreateDiskDrive, except that the default capabilities are looked up by subtype
        /// alone.
        /// </summary>
        private ManagementObject CreateDvdDrive(ComputerSystem computerSystem, ManagementObject ideController, int ideControllerSlot)
        {
            using (var managementObject = CreateDefaultSettingsDefineCapabilities("Microsoft Synthetic DVD Drive"))
            {
            

                managementObject.SetPropertyValue("Parent", ideController.Path.Path);
                managementObject.SetPropertyValue("Address", ideControllerSlot);

                return AddVirtualSystemResource(computerSystem, managementObject.GetText(TextFormat.WmiDtd20));
            }
           
        }


        /// <summary>
        /// Finds the VM's IDE controller for the chain in two passes over its resource settings.
        /// The first pass needs an exact ElementName such as "IDE Controller 1". The second pass
        /// strips a leading IDE word and parses what remains as the number. Throws
        /// ArgumentOutOfRangeException if neither pass finds a match.
        /// </summary>
        private ManagementObject CreateIdeController(ComputerSystem computerSystem, WmiIdeControllerChain ideControllerChain)
        {
            var ideName = String.Format("IDE Controller {0}", (int)ideControllerChain);
            // Matches IDE, optional spaces, one non-space word and optional trailing spaces;
            // removing it from "IDE Controller 1" leaves "1", and removing it from "IDE 0" leaves
            // an empty string, which is skipped.
            var ideSnipName = "IDE\\s*\\S+.*?\\s*";
            var filterid = new System.Text.RegularExpressions.Regex(ideSnipName, System.Text.RegularExpressions.RegexOptions.Singleline);

            using (var computerSystemSettingData = CreateVirtualSystemSettingData(computerSystem))
            {
                using (var resourceAllocationSettingDatas = CreateRelatedWmiObjects((ManagementObject)computerSystemSettingData.LateBoundObject, WmiClasses.ResourceAllocationSettingData))
                {
                    foreach (ManagementBaseObject device in resourceAllocationSettingDatas)
                    {
                        // ResourceType arrives as a number, and Enum.Parse accepts its decimal
                        // string form, mapping it to the member with that value.
                        WmiResourceType resourceType = ((WmiResourceType)Enum.Parse(typeof(WmiResourceType), device.GetPropertyValue("ResourceType").ToString()));

                        if (resourceType == WmiResourceType.IdeController && device.GetPropertyValue("ElementName").ToString() == ideName)
                        {
                            return (ManagementObject)device;
                        }

                    }

                    foreach (ManagementBaseObject device in resourceAllocationSettingDatas)
                    {
                        WmiResourceType resourceType = ((WmiResourceType)Enum.Parse(typeof(WmiResourceType), device.GetPropertyValue("ResourceType").ToString()));

                        if (resourceType == WmiResourceType.IdeController)
                        {
                            var elName = filterid.Replace(device.GetPropertyValue("ElementName").ToString(), "");

                            if (!String.IsNullOrEmpty(elName))
                            {
                                elName = elName.Trim();

                                // A remainder that is not an integer is ignored, and the search
                                // moves on to the next controller.
                                try
                                {
                                    var elnum = System.Convert.ToInt32(elName);

                                    if (elnum == (int)ideControllerChain)
                                    {
                                        return (ManagementObject)device;
                                    }
                                }
                                catch
                                {
                                }

                            }
                        }
                    }
                }
            }
            throw new ArgumentOutOfRangeException();
        }

        #endregion

        #region Deleting a virtual machine

        /// <summary>
        /// Deletes the file behind each VHD image attached to the VM, using the image's first
        /// Connection path, and disposes each image setting as it goes.
        /// </summary>
        public void DeleteAllHardDiskImagesAttachedToVirtualMachine(ComputerSystem computerSystem)
        {
            var hardDiskImages = EnumerateHardDiskImagesAttachedToVirtualMachine(computerSystem);

            foreach (var hardDiskImage in hardDiskImages)
            {

                using (hardDiskImage)
                {
                    var path = hardDiskImage.Connection[0];
                    _fileManagementService.DeleteFile(path);
                }
            }
        }

        #endregion
    }
}
