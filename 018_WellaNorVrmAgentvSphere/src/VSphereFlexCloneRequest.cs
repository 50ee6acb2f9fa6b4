/*
 * Creates a machine by first cloning the template with no disks and then attaching disks built on
 * NetApp storage. For each template disk, a copy of its descriptor is written under the new
 * machine's folder with the extent name rewritten, and its flat file is file-cloned. Any disks the
 * machine has beyond the template's count are added as new disks. The
 * CreateVirtualMachineConfigSpec override must run before ExecuteTask's disk work, because it
 * stores configTarget and the source and target datastore infos that the NFS path lookups read
 * later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereFlexCloneRequest : VSphereCreateRequest<VSphereFlexCloneRequestData>
    {
        private ConfigTarget configTarget;
        private List<VirtualDeviceConfigSpec> diskDevices;
        private VirtualMachineDatastoreInfo targetDatastoreInfo;
        private VirtualMachineDatastoreInfo sourceDatastoreInfo;

        public VSphereFlexCloneRequest(VSphereFlexCloneRequestData requestData,
            VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        /// <summary>
        /// When no machine reference is passed in, it is looked up by UUID. Properties are only set
        /// if a reference is found.
        /// </summary>
        protected override void PostTask(object taskResult)
        {
            ManagedObjectReference virtualMachineMoRef = null;

            // Task value will be null for system disk caching imports.
            if (taskResult != null)
            {
                virtualMachineMoRef = (ManagedObjectReference)taskResult;
            }
            else
            {
                virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            }

            if (virtualMachineMoRef != null)
            {
                SetMachineProperties(virtualMachineMoRef);
            }
        }

        /// <summary>
        /// Runs two vSphere tasks in order: the diskless clone, which is waited on here, and a
        /// reconfigure that adds the disks. Only the reconfigure task is returned for the caller to
        /// wait on. Disk folders are created before the reconfigure so the descriptors written
        /// earlier sit in place.
        /// </summary>
        protected override ManagedObjectReference ExecuteTask()
        {
            // Clone The Template with no disks.
            var virtualMachineMoRef = CreateVirtualMachine();

 

            // Add flexclone disks and newly created disks.
            var configSpec = AddNewDevices(virtualMachineMoRef);

            // Create folders that will contain the virtual disk (VMDK) files.
            CreateMachineDisksFolders();

            var taskManagedObjectRef = RetryRequestWrapper.Execute(() =>
                {
                    return VimService.ReconfigVM_Task(virtualMachineMoRef, configSpec);
                });

            return taskManagedObjectRef;
        }

        protected override void ExecuteImpl()
        {
            // The template's OS, adapter and hardware settings replace the machine's own before
            // the base flow builds its spec, so the clone matches the template's disk and network
            // layout.
            RequestData.Machine.OperatingSystemType = RequestData.Template.OperatingSystemType;
            RequestData.Machine.VirtualDiskAdapterType = RequestData.Template.VirtualDiskAdapterType;
            RequestData.Machine.NetworkAdapterType = RequestData.Template.NetworkAdapterType;
            RequestData.Machine.HardwareVersion = RequestData.Template.HardwareVersion;
            base.ExecuteImpl();
        }

        protected override VirtualMachineConfigSpec CreateVirtualMachineConfigSpec(ConfigTarget configTarget)
        {
            // Stored for GetNfsMountPointOfDatastore, which runs later during ExecuteTask.
            this.configTarget = configTarget;

            var configSpec = base.CreateVirtualMachineConfigSpec(configTarget);

            // Disk device changes are taken out of the spec so the clone is created without disks.
            // They are kept here in diskDevices.
            diskDevices = configSpec.deviceChange
                                    .Where(x => x.device is VirtualDisk).ToList();

            configSpec.deviceChange = configSpec.deviceChange
                                                .Where(x => !(x.device is VirtualDisk)).ToArray();

            // This is the source datastore of the template.
            sourceDatastoreInfo = configTarget.datastore
                .First(x => x.name == RequestData.Template.DefaultDataStoreName);

            // This is the target datastore for the machine.
            targetDatastoreInfo = configTarget.datastore.First(x => x.name == RequestData.Machine.DefaultDataStoreName);

            // The First calls above throw InvalidOperationException if no datastore has the
            // template's or machine's default datastore name.
            return configSpec;
        }

        private string GetDiskPath(VSphereDisk disk)
        {
            // Drops the datastore prefix. For example, "[ds1] tmpl/tmpl.vmdk" becomes
            // "tmpl/tmpl.vmdk". If there is no "]", IndexOf returns -1, so the whole path is kept,
            // trimmed.
            return disk.Path.Substring(disk.Path.IndexOf("]") + 1).Trim();
        }

        private string GetPhysicalPath(string physicalPath, VSphereDisk disk)
        {
            return string.Format("{0}/{1}", physicalPath, GetDiskPath(disk));
        }

        private string GetNfsMountPointOfDatastore(VirtualMachineDatastoreInfo datastoreInfo)
        {
            // Single throws unless exactly one datastore has this name. The NAS info's remote path
            // is the NFS export backing the datastore.
            var managedObjectRef = configTarget.datastore
                                               .Single(x => x.name == datastoreInfo.name).datastore.datastore;
            var nasDatastoreInfo = GetManagedObjectReferenceProperty<NasDatastoreInfo>(managedObjectRef, "info");

            return nasDatastoreInfo.nas.remotePath;
        }

        private string ResolveNfsMountPointToPhysicalPath(string nfsMountPointOfDatastore)
        {
            try
            {
                return RequestData.NetAppService.ResolveNfsMountPointToPhysicalPath(nfsMountPointOfDatastore);
            }
            catch (global::NetApp.Manage.NaApiFailedException e)
            {
                var message = string.Format(Resource.CannotLocateTemplateOnDatastoreTemplate,
                    RequestData.Template.Name, VSphereServer.Endpoint);
                Logs.WriteError(string.Format("[{0}] [{1}] {2}", RequestData.Machine.Name, "CloneVM", e.ToString()));
                Logs.WriteError(string.Format("[{0}] [{1}] {2}", RequestData.Machine.Name, "CloneVM", message));

                throw new System.ArgumentException(message);
            }
        }

        private void WriteVmdkFile(string sourcePath, string targetPath, string vmdkFileName)
        {
            var vmdkContents = RequestData.NetAppService.Read(sourcePath, 0, 8192);
            // Multiline makes $ match at each line end, so any line ending in a quoted name ending
            // in .vmdk gets that name replaced by the target flat file name. For example,
            // "tmpl-flat.vmdk" on such a line becomes "web01-001-flat.vmdk". The descriptor is
            // read with arguments 0 and 8192 and written back at 0.
            var vmdkContentsFixed = Regex.Replace(vmdkContents,
                                         "\"[^\"]+\\.vmdk\"$",
                                         string.Format("\"{0}\"", vmdkFileName),
                                         RegexOptions.Multiline);

            RequestData.NetAppService.Write(targetPath, vmdkContentsFixed, 0);
        }

        private string GetFlatVmdkFileNameFromVmdkFileName(string path)
        {
            // For example, "web01/web01-001.vmdk" becomes "web01/web01-001-flat.vmdk". Every
            // ".vmdk" occurrence in the string is replaced.
            return path.Replace(".vmdk", "-flat.vmdk");
        }

        private void FlexCloneFlatVmdkFile(string sourcePath, string targetPath)
        {
            RequestData.NetAppService.CloneFile(sourcePath, targetPath);
        }

        private string GetTargetPhysicalPath(string physicalPath, int offset)
        {
            return string.Format("{0}/{1}", physicalPath, GetTargetVmdkPath(offset));
        }

        private string GetTargetVmdkPath(int offset)
        {
            // Target disks are numbered from the offset with three digits inside a folder named
            // after the machine. For example, machine "web01" with offset 2 gives
            // "web01/web01-002.vmdk".
            return string.Format("{0}/{0}-{1:000}.vmdk", RequestData.Machine.Name, offset);
        }

        private string GetTargetVmdkFileName(int offset)
        {
            var path = GetTargetVmdkPath(offset);
            return path.Substring(path.LastIndexOf("/") + 1);
        }

        private void AddFlexCloneTemplateDisks(VirtualDeviceEditorDisk editor)
        {
            var sourceNfsMountPointOfDatastore = GetNfsMountPointOfDatastore(sourceDatastoreInfo);
            var sourcePhysicalPath = ResolveNfsMountPointToPhysicalPath(sourceNfsMountPointOfDatastore);
            var targetNfsMountPointOfDatastore = GetNfsMountPointOfDatastore(targetDatastoreInfo);
            var targetPhysicalPath = ResolveNfsMountPointToPhysicalPath(targetNfsMountPointOfDatastore);

            // Numbering starts at 1 and follows template disk order, so the first template disk
            // becomes "<name>-001.vmdk".
            int index = 1;

            foreach (var disk in RequestData.Template.Disks)
            {
                var sourcePath = GetPhysicalPath(sourcePhysicalPath, disk);
                var targetPath = GetTargetPhysicalPath(targetPhysicalPath, index);
                // The descriptor copy must point at the target flat file's bare name, because it
                // sits in the same folder as the flat file that the next line clones.
                WriteVmdkFile(sourcePath, targetPath, GetFlatVmdkFileNameFromVmdkFileName(GetTargetVmdkFileName(index)));
                FlexCloneFlatVmdkFile(GetFlatVmdkFileNameFromVmdkFileName(sourcePath), GetFlatVmdkFileNameFromVmdkFileName(targetPath));
                // The resulting datastore path has the form "[ds1] web01/web01-001.vmdk", built
                // from the machine's default datastore.
                var vmdkFile = VirtualMachineConfigSpecCreator.GetCanonicalDataStorePath(
                    VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(RequestData.Machine.DefaultDataStoreName),
                    GetTargetVmdkPath(index));
                editor.AddVmdkFile(vmdkFile);
                index++;
            }
        }

        private void AddNewDisks(VirtualDeviceEditorDisk editor)
        {
            // The machine's first disks are taken to correspond to the template's disks. Only the
            // surplus is created as new disks. For example, with 4 machine disks and 2 template
            // disks, Disks[2] and Disks[3] are added. If the machine has as many disks as the
            // template or fewer, nothing is added.
            int diskCountToAdd = RequestData.Machine.Disks.Count - RequestData.Template.Disks.Count;
            if (diskCountToAdd <= 0)
            {
                return;
            }

            for (int i = 0; i < diskCountToAdd; i++)
            {
                int diskIndex = RequestData.Template.Disks.Count + i;
                editor.AddDisk(RequestData.Machine.Disks[diskIndex]);
            }
        }

        private VirtualMachineConfigSpec AddNewDevices(ManagedObjectReference virtualMachineMoRef)
        {
            var hardware = GetManagedObjectReferenceProperty<VirtualHardware>(virtualMachineMoRef, "config.hardware");
            var editor = new VirtualDeviceEditorDisk(RequestData.Machine);
            // The editor starts from the clone's current hardware, so new disks are placed
            // alongside the devices already present on the cloned machine.
            editor.Initialize(hardware);

            AddFlexCloneTemplateDisks(editor);
            AddNewDisks(editor);

            return new VirtualMachineConfigSpec()
                {
                    deviceChange = editor.VirtualDeviceConfigSpecs.ToArray(),
                };
        }

        private ManagedObjectReference CreateVirtualMachine()
        {
            // Runs the base clone task with the spec the override above stripped of disks, waits
            // up to 60 minutes, and applies base post-processing. This happens before the disk
            // reconfigure. The cast assumes the task result is the new machine reference.
            object taskResult = WaitForTaskToComplete(base.ExecuteTask(), System.TimeSpan.FromMinutes(60));
            base.PostTask(taskResult);

            return (ManagedObjectReference)taskResult;
        }
    }
}
