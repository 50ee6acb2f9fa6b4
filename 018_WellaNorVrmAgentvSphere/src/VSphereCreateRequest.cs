/*
 * Creates a vSphere virtual machine and checks files on its datastores. ExecuteTask gathers the
 * target folder, the compute resource's resource pool, a config target and a config spec, then
 * starts CreateVM_Task on the selected host. PostTask takes the new machine's reference, either
 * directly or from a storage recommendation result, and passes it to SetMachineProperties. The
 * host is looked up once through GetHostMoRef and cached, so the config queries and the create
 * call use the same host.
 */
using System;
using System.IO;
using System.Linq;
using WellaNor.Repository.Tracking;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal partial class VSphereCreateRequest<TRequestData> : VSphereSelectEsxHostRequest<TRequestData>, IDataStoreFileExists
        where TRequestData : VSphereCreateRequestData
    {
        protected ManagedObjectReference computeResourceMoRef;
        /// <summary>
        /// Cache filled by GetHostMoRef; it stays null when host selection returns null (a DRS
        /// cluster with no force host), so that lookup is repeated on each call.
        /// </summary>
        protected ManagedObjectReference hostMoRef;

        #region ctor

        public VSphereCreateRequest(TRequestData requestData, VSphereHypervisorData hypervisorData,  Evteto.VSphereInterface.VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
            taskType = "CreateVM";
        }

        #endregion ctor

        protected ManagedObjectReference HostMoRef
        {
            get
            {
                return hostMoRef;
            }
        }

        bool IDataStoreFileExists.FileExists(string dataStoreName, string fileName)
        {
            var configTarget = GetConfigTarget();
            // SingleOrDefault throws if two datastores share one canonical name; no match makes
            // the method return false instead of searching.
            var dataStoreInfo = configTarget.datastore.SingleOrDefault(x => VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(x.name) == dataStoreName);
            if (dataStoreInfo == null)
            {
                return false;
            }
            var dataStoreMoRef = dataStoreInfo.datastore.datastore;
            var dataStoreBrowserMoRef = GetManagedObjectReferenceProperty<ManagedObjectReference>(dataStoreMoRef, "browser");

            var searchSpec = new HostDatastoreBrowserSearchSpec
            {
                matchPattern = new[] { Path.GetFileName(fileName) },
                searchCaseInsensitive = true,
                searchCaseInsensitiveSpecified = true
            };
            // Only the directory part is searched, with backslashes turned into slashes, e.g.
            // "vm1\\disk.vmdk" searches folder "vm1" for "disk.vmdk".
            var dataStorePath = VirtualMachineConfigSpecCreator.GetCanonicalDataStorePath(dataStoreName, Path.GetDirectoryName(fileName).Replace("\\", "/"));
            var task = ExecuteTask((vimService) => vimService.SearchDatastore_Task(dataStoreBrowserMoRef, dataStorePath, searchSpec));
            // Blocks for up to 15 minutes waiting for the search task.
            var taskResult = WaitForTaskToComplete(task, TimeSpan.FromMinutes(15));
            var searchResults = (HostDatastoreBrowserSearchResults)taskResult;
            // A result with no file list is treated as a missing path and raises an error naming
            // the full canonical path, rather than returning false.
            if (searchResults.file == null)
            {
                var canonicalDataStorePath = VirtualMachineConfigSpecCreator.GetCanonicalDataStorePath(dataStoreName, fileName);
                var message = string.Format(Resource.DataStoreFileDoesNotExistTemplate, canonicalDataStorePath);
                throw new ArgumentException(message);
            }
            // Upper-casing both sides keeps the final name check case-insensitive, matching the
            // case-insensitive search spec.
            var foundFile = searchResults.file.FirstOrDefault(x => x.path.ToUpper() == Path.GetFileName(fileName).ToUpper());
            return foundFile != null;
        }

        /// <summary>
        /// Asks host selection only while the cache is empty; the compute resource is passed in so
        /// a cluster can be ranked or left to DRS.
        /// </summary>
        private ManagedObjectReference GetHostMoRef()
        {
            if (hostMoRef == null)
            {
                hostMoRef = GetBestHostForVirtualMachineTask(GetComputeResourceMoRef());
            }
            return hostMoRef;
        }

        private ManagedObjectReference GetEnvironmentBrowser()
        {
            return GetManagedObjectReferenceProperty<ManagedObjectReference>(GetComputeResourceMoRef(), "environmentBrowser");
        }

        protected ConfigTarget GetConfigTarget()
        {
            return RetryRequestWrapper.Execute(() => VimService.QueryConfigTarget(GetEnvironmentBrowser(), GetHostMoRef()));
        }

        private VirtualDevice[] GetDefaultDevices()
        {
            // Passing null as the key asks for the config options without naming a specific one;
            // only the default device list is kept.
            var virtualMachineConfigOption = RetryRequestWrapper.Execute(() => VimService.QueryConfigOption(GetEnvironmentBrowser(), null, GetHostMoRef()));
            return virtualMachineConfigOption.defaultDevice;
        }

        /// <summary>
        /// The folder, resource pool, config target and spec are all resolved before the create
        /// task starts, so a missing pool or datastore fails here before any VM is created.
        /// </summary>
        protected override ManagedObjectReference ExecuteTask()
        {
            var folderMoRef = GetFolderMoRef();
            var resourcePoolMoRef = GetResourcePoolMoRef(GetComputeResourceMoRef());
            var configTarget = GetConfigTarget();
            var virtualMachineConfigSpec = CreateVirtualMachineConfigSpec(configTarget);
            
            return ExecuteTask((vimService) => vimService.CreateVM_Task(folderMoRef, virtualMachineConfigSpec, resourcePoolMoRef, GetHostMoRef()));
        }

        protected override void PostTask(object taskResult)
        {
            ManagedObjectReference moRef = null;
            // The result is either a storage recommendation result carrying the VM or the VM
            // reference itself; a null reference skips setting machine properties.
            if (taskResult is ApplyStorageRecommendationResult)
            {
                moRef = ((ApplyStorageRecommendationResult)taskResult).vm;
            }
            else
            {
                moRef = (ManagedObjectReference)taskResult;
            }

            if(moRef != null)
            {
                SetMachineProperties(moRef);
            }
        }
    }
}
