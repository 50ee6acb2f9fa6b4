/*
 * Creates a virtual machine the way HyperVCreateRequest does, but takes its disks from a template
 * machine. The base ExecuteImpl calls the AttachDisksToVirtualMachine override here, which walks
 * the template's disks. For each template disk it builds a new disk record named after the new
 * machine, adds it to the machine, copies the template's VHD file to the new path and attaches the
 * copy. All other creation steps come unchanged from the base class.
 */
using System.IO;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVCloneRequest : HyperVCreateRequest
    {
        public HyperVCloneRequest(HyperVCloneRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        private void CopyVhdFile(string fromVhdPath, string toVhdPath)
        {
            // An existing file at the target path is kept as it is, so running again does not
            // overwrite an earlier copy.
            if (File.Exists(toVhdPath))
            {
                return;
            }
            File.Copy(fromVhdPath, toVhdPath);
        }

        private void SysprepVhdFile(string vhdPath)
        {
            IHardDiskImageFileService hardDiskImageFileService = new VhdHardDiskImageServiceProvider(new HypervisorQueryRequestData(RequestData.Machine.ManagementEndpoint), GenericData);
            string mountPath = hardDiskImageFileService.Mount(vhdPath);

            string sysprepPath = mountPath + "\\" + @"Sysprep\Sysprep.inf";
            using (ICustomizeMachineService customizeMachineService = new SysprepCustomizeMachineServiceProvider(sysprepPath))
            {
                customizeMachineService.MachineName(RequestData.Machine.Name);
            }
            hardDiskImageFileService.Unmount(vhdPath);
        }

        private HyperVDisk CreateDiskFromTemplate(Disk templateDisk, int offset)
        {
            // Example: machine "web01" at offset 1 gets the name "web01.disk1" and, through
            // GetDiskPath, the file "web01.disk1.vhd" in the template disk's pool directory. The
            // template's pool name must be present in the storage pool cache.
            string name = string.Format(@"{0}.disk{1}", RequestData.Machine.Name, offset);
            return new HyperVDisk()
                        {
                            Name = name,
                            ParentIdentity = RequestData.StoragePoolIdentityCache[templateDisk.StoragePoolName],
                            Path = GetDiskPath(RequestData.Machine, templateDisk.StoragePoolName, offset),
                            StoragePoolName = templateDisk.StoragePoolName
                        };
        }

        protected override void AttachDiskToVirtualMachine(WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem, Disk templateDisk, int offset, bool isThinProvisioned)
        {
            HyperVCloneRequestData requestData = (HyperVCloneRequestData)RequestData;
            HyperVDisk hyperVDisk = CreateDiskFromTemplate(templateDisk, offset);
            // The record is added before the copy and the attach, so it stays in the machine's
            // list even if either step then throws.
            RequestData.Machine.Disks.Add(hyperVDisk);
            CopyVhdFile(templateDisk.Path, hyperVDisk.Path);
            // The base attach receives the new record, whose Path points at the copied file rather
            // than at the template's file.
            base.AttachDiskToVirtualMachine(computerSystem, hyperVDisk, offset, isThinProvisioned);
        }

        protected override void AttachDisksToVirtualMachine(HyperVVirtualMachine machine, WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem)
        {
            int offset = 0;
            // Offsets follow template disk order from 0, so template disk n becomes
            // "<name>.disk<n>.vhd". The foreach cast expects every template disk to be a
            // HyperVDisk.
            foreach (HyperVDisk disk in ((HyperVCloneRequestData)RequestData).Template.Disks)
            {
                bool isThinProvisioned = machine.IsThinProvision != null && machine.IsThinProvision.Value;
                AttachDiskToVirtualMachine(computerSystem, disk, offset, isThinProvisioned);
                offset++;
            }
        }
    }
}
