/*
 * Registers .vmx files found on a datastore as virtual machines in the inventory. ExecuteTask
 * first resolves the target compute resource, VM folder and resource pool, then starts a datastore
 * glob for *.vmx files and returns that task. PostTask casts its task result to
 * HostDatastoreBrowserSearchResults[] and registers each folder whose first file is a key in
 * NameToVmxFileNameMap. The mapped value is used as the new machine's name, and VRM custom
 * properties are set on each registered machine.
 */
using System;
using System.Linq;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRegisterMachinesIntoInventoryRequest :
    VSphereSelectEsxHostRequest<VSphereRegisterMachinesIntoInventoryRequestData>
    {
        private const string VMX_GLOB_PATTERN = "*.vmx";

        /// <summary>
        /// These references are set by Intialize and read by RegisterVmxFile, so Intialize must run
        /// first, as ExecuteTask ensures.
        /// </summary>
        private ManagedObjectReference computeResourceMoRef;
        private ManagedObjectReference folderMoRef;
        private ManagedObjectReference resourcePoolMoRef;

        public VSphereRegisterMachinesIntoInventoryRequest(VSphereRegisterMachinesIntoInventoryRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer) { }

        private void Intialize()
        {
            computeResourceMoRef = FindMoRefByInventoryPath(RequestData.Machine.ManagementEndpoint.Identity);
            // A standalone host is replaced by its parent, so the datacenter and resource pool are
            // resolved from a compute resource in both cases.
            if (computeResourceMoRef.type == "HostSystem")
            {
                computeResourceMoRef = GetManagedObjectReferenceProperty<ManagedObjectReference>(computeResourceMoRef, "parent");
            }
            var datacenterMoRef = WalkParentsUntilType(computeResourceMoRef,
                    "Datacenter", null);
            var vmFolderMoRef = GetManagedObjectReferenceProperty<ManagedObjectReference>(datacenterMoRef,
                "vmFolder");
            // Registered machines go into the requested folder under the datacenter's VM folder;
            // the folder is created if it does not exist.
            folderMoRef = GetOrCreateFolder(vmFolderMoRef, RequestData.Machine.VirtualCenterFolder);
            resourcePoolMoRef = GetResourcePoolMoRef(computeResourceMoRef);
        }

        private void RegisterVmxFile(HostDatastoreBrowserSearchResults hostDatastoreBrowserSearchResults)
        {
            // The parts are joined with no separator, e.g. folderPath "[ds1] web01/" plus
            // "web01.vmx" gives "[ds1] web01/web01.vmx".
            var vmxFilePath = string.Format("{0}{1}", hostDatastoreBrowserSearchResults.folderPath, hostDatastoreBrowserSearchResults.file[0].path);

            // A host is chosen separately for each file being registered.
            var hostMoRef = GetBestHostForVirtualMachineTask(computeResourceMoRef, true);
            var responseTaskMoRef =
                RetryRequestWrapper.Execute(
                    () =>
                        VimService.RegisterVM_Task(folderMoRef, vmxFilePath, RequestData.NameToVmxFileNameMap[hostDatastoreBrowserSearchResults.file[0].path], false,
                            resourcePoolMoRef, hostMoRef));
            // Waits up to 15 minutes; the task's result is the reference of the newly registered
            // machine.
            var newMachineMoRef = (ManagedObjectReference)WaitForTaskToComplete(responseTaskMoRef, TimeSpan.FromMinutes(15));
            SetVrmCustomProperties(newMachineMoRef);
        }

        protected override void PostTask(object taskResult)
        {
            var hostDatastoreBrowserSearchResultses = (HostDatastoreBrowserSearchResults[])taskResult;
            // Skips results with a null or empty file list and those whose first file is not in
            // the map; only the first file of each folder is considered.
            hostDatastoreBrowserSearchResultses
                .Where(result => result.file != null && result.file.Length > 0 && RequestData.NameToVmxFileNameMap.ContainsKey(result.file[0].path))
                .ToList()
                .ForEach(x => RegisterVmxFile(x));
        }

        protected override ManagedObjectReference ExecuteTask()
        {
            Intialize();
            return GlobFilesOnDataStore(VMX_GLOB_PATTERN);
        }
    }
}
