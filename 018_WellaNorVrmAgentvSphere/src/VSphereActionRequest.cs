/*
 * Fills in vSphere virtual machine details after an action and finds or creates the inventory
 * folders a machine is placed in. Folder lookups walk a path one name at a time from a starting
 * folder, and a lookup that fails by ArgumentException makes GetOrCreateFolder switch to creating
 * the hierarchy. Property writes go through SetMachineProperties: custom fields are written first,
 * then one property fetch feeds the network card, disk and identity fields of RequestData.Machine.
 * Remote calls go through RetryRequestWrapper.Execute, and SOAP faults are either treated as
 * success from the fault detail or rethrown with a "vCenter Error: " prefix.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Web.Services.Protocols;

using WellaNor.Common;
using WellaNor.Common.Utils;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;

using EvteTo.vSphere;

using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal abstract partial class VSphereActionRequest<TRequestData>
        : VSphereRequest<TRequestData>
        where TRequestData : ActionRequestData<VSphereVirtualMachine>
    {
        #region Constructors (1)

        protected VSphereActionRequest(TRequestData requestData,
                                                VSphereHypervisorData hypervisorData,
                                                Evteto.VSphereInterface.VSphereServer vsphereServer) :
            base(requestData, hypervisorData, vsphereServer)
        {
        }

        #endregion Constructors

        #region Methods (13)

        /// <summary>
        /// Matches hardware disks to Machine.Disks by position. Only VirtualDisk devices advance
        /// diskIndex, so the third VirtualDisk in the device list updates Disks[2] whatever other
        /// devices come between them. A disk entry that does not exist yet is appended and sized.
        /// An existing entry keeps its StoragePoolName and sizes but gets its identity, storage,
        /// device id and name overwritten.
        /// </summary>
        protected void SetVirtualMachineDisksInfo(VirtualHardware virtualHardware, VSphereVirtualMachine vsphereVirtualMachine)
        {
            var diskIndex = 0;

            foreach (var virtualDevice in virtualHardware.device)
            {
                if (virtualDevice is VirtualDisk)
                {
                    var diskDevice = virtualDevice as VirtualDisk;
                    var flatBacking = diskDevice.backing as VirtualDiskFlatVer2BackingInfo;

                    // The index can only exceed the count by one here, because one disk is added
                    // for each VirtualDisk seen, so Add always creates the entry at diskIndex.
                    if (diskIndex >= vsphereVirtualMachine.Disks.Count)
                    {
                        vsphereVirtualMachine.Disks.Add(new VSphereDisk());

                        if (flatBacking != null)
                        {
                            vsphereVirtualMachine.Disks[diskIndex].StoragePoolName = VSphereDisk.GetDataStoreFromFullyQualifiedPath(flatBacking.fileName);
                        }
                        // Capacity is converted from kilobytes; for example capacityInKB 2048
                        // gives 2,097,152 bytes.
                        vsphereVirtualMachine.Disks[diskIndex].SizeInBytes = (ulong)(diskDevice.capacityInKB * 1024);
                        // New disks are recorded as fully used, with the used size equal to
                        // capacity.
                        vsphereVirtualMachine.Disks[diskIndex].UsedSizeInBytes = vsphereVirtualMachine.Disks[diskIndex].SizeInBytes;
                    }

                    // Non-flat backings leave Identity, StorageName and IsFixed untouched; only
                    // DeviceId and Name are always set.
                    if (flatBacking != null)
                    {
                        vsphereVirtualMachine.Disks[diskIndex].Identity = flatBacking.uuid;
                        vsphereVirtualMachine.Disks[diskIndex].StorageName = VSphereDisk.GetDataStoreFromFullyQualifiedPath(flatBacking.fileName);
                        // IsFixed is true only when the flat backing has a parent disk.
                        vsphereVirtualMachine.Disks[diskIndex].IsFixed = (flatBacking.parent != null);
                    }

                    vsphereVirtualMachine.Disks[diskIndex].DeviceId = VSphereDisk.GetDiskDeviceID(diskDevice, vsphereVirtualMachine.Name);
                    vsphereVirtualMachine.Disks[diskIndex].Name = diskDevice.deviceInfo.label;
                    diskIndex++;
                }
            }
        }

        /// <summary>
        /// Splits on both '/' and '\' and drops empty segments, so "/Prod//Web\App" walks Prod,
        /// Web, App. An empty path returns moRef itself.
        /// </summary>
        protected ManagedObjectReference WalkToFolderMoRef(ManagedObjectReference moRef, string path)
        {
            string[] pathComponents = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return WalkToFolderMoRef(moRef, pathComponents);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We will check for exceptions in calling function")]
        private ManagedObjectReference GetFolderMoRefByName(ManagedObjectReference moRef, string folderName)
        {
            // Looks at direct children only; the search is not recursive.
            var childEntities = this.GetManagedObjectReferenceProperty<ManagedObjectReference[]>(moRef, "childEntity");
            foreach (var childEntity in childEntities)
            {
                // Ignore child objects the aren't folders
                if (childEntity.type != "Folder")
                    continue;

                var childEntityName = this.GetManagedObjectReferenceProperty<string>(childEntity, "name");
                if (childEntityName == folderName)
                    return childEntity;
            }
            // Callers use this ArgumentException as the "folder not found" signal, so its type
            // must stay ArgumentException for GetOrCreateFolder and CreateFolderHierarchy to work.
            throw new ArgumentException();
        }

        /// <summary>
        /// Each step starts from the folder found by the previous one. The first missing segment
        /// throws ArgumentException and leaves nothing partially walked.
        /// </summary>
        protected ManagedObjectReference WalkToFolderMoRef(ManagedObjectReference moRef, string[] pathComponents)
        {
            foreach (var child in pathComponents)
            {
                moRef = GetFolderMoRefByName(moRef, child);
            }

            return moRef;
        }

        /// <summary>
        /// A missing segment anywhere in the path restarts from the original moRef in
        /// CreateFolderHierarchy, which reuses the segments that already exist and creates only the
        /// rest.
        /// </summary>
        protected ManagedObjectReference GetOrCreateFolder(ManagedObjectReference moRef, string path)
        {
            try
            {
                return WalkToFolderMoRef(moRef, path);
            }
            catch (ArgumentException)
            {
                return CreateFolderHierarchy(moRef, path);
            }
        }

        private ManagedObjectReference CreateFolderHierarchy(ManagedObjectReference moRef, string path)
        {
            string[] pathComponents = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return CreateFolderHierarchy(moRef, pathComponents);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Converting type of exception by wrapping it.")]
        private ManagedObjectReference CreateFolderHierarchy(ManagedObjectReference moRef, string[] pathComponents)
        {
            // moRef is advanced segment by segment, so each folder is looked up or created inside
            // the one before it.
            foreach (var pathComponent in pathComponents)
            {
                // if the folder already exists, don't try to create it
                try
                {
                    moRef = GetFolderMoRefByName(moRef, pathComponent);
                }
                catch (ArgumentException)
                {
                    // Go into catch so we can create it
                    try
                    {
                        // The lambda reads moRef when it runs, and it runs here before moRef is
                        // reassigned, so the new folder is created under the current parent.
                        moRef = RetryRequestWrapper.Execute(() => VimService.CreateFolder(moRef, pathComponent));
                    }
                    catch (SoapException ex)
                    {
                        // Race condition: Folder(s) may have been created by parallel operation from another transaction.
                        // Get Node(s) from error and try to get folder moRef.
                        // Otherwise, rethrow the exception
                        if (ex.Detail != null && ex.Detail.HasChildNodes)
                        {
                            // Only the first fault node is examined. Any other fault shape falls
                            // through to the rethrow.
                            var faultNode = ex.Detail.FirstChild;
                            if (faultNode.Name == "DuplicateNameFault" && faultNode.HasChildNodes)
                            {
                                // The last child of a DuplicateNameFault is read as the existing
                                // object's reference: its type attribute must be "Folder" and its
                                // text node gives the reference value.
                                var folderNameNode = faultNode.LastChild;
                                if (folderNameNode.Attributes["type"] != null
                                    && folderNameNode.Attributes["type"].Value == "Folder"
                                    && folderNameNode.FirstChild != null)
                                {
                                    var folderMORef = new ManagedObjectReference()
                                                          {
                                                                  type = folderNameNode.Attributes["type"].Value,
                                                                  Value = folderNameNode.FirstChild.Value
                                                          };
                                    moRef = folderMORef;
                                    // Moves on to the next path segment as if the folder had been
                                    // created.
                                    continue;
                                }
                            }
                        }
                        // The new exception carries the original's message, code and inner
                        // exception, not the original exception itself.
                        throw new SoapException("vCenter Error: " + ex.Message, ex.Code, ex.InnerException);
                    }
                }
            }

            return moRef;
        }

        /// <summary>
        /// Sets a custom field on a virtual machine given its moRef
        /// </summary>
        /// <param name="virtualMachineMoRef"></param> Virtual machine's MOREF
        /// <param name="name"></param> Custom property name (key)
        /// <param name="value"></param> Custom property value
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Logging a valid exception")]
        protected void SetVirtualMachineCustomField(ManagedObjectReference virtualMachineMoRef, string name, string value)
        {
            string template;

            try
            {
                // The field is defined for VirtualMachine objects; any failure here is swallowed
                // so an existing field with the same name is reused.
                RetryRequestWrapper.Execute(() => VimService.AddCustomFieldDef(
                    ServiceContent.customFieldsManager,
                    name,
                    "VirtualMachine",
                    null,
                    null));
            }
            catch (Exception)
            {
                //dumping the exception as the property may already exists. In this case we are trying to use an existing one
            }

            // Set the group custom field on the VM
            try
            {
                // A null value is written as an empty string.
                RetryRequestWrapper.Execute(() => VimService.setCustomValue(virtualMachineMoRef, name, value ?? String.Empty));
            }
            catch (Exception ex)
            {
                // Failing to set the value is only logged, so one bad property does not stop the
                // others or the calling request.
                template = Resource.CannotSetCustomPropertyOnVirtualMachineTemplate;
                Logs.WriteError(
                    string.Format(template, name, RequestData.Machine.Name, ex.Message));
            }
        }

        /// <summary>
        /// Custom fields are written before the VM properties are read. The hardware value feeds
        /// both SetVirtualNetworkInterfaceCards and SetVirtualMachineDisksInfo, so one round trip
        /// serves all of them.
        /// </summary>
        protected void SetMachineProperties(ManagedObjectReference virtualMachineMoRef)
        {
            SetVrmCustomProperties(virtualMachineMoRef);

            // get network, hardware and identity info
            var data = GetManagedObjectReferencePropertyCollection(virtualMachineMoRef, "config.uuid", "config.instanceUuid", "config.hardware", "network").GetFirstItem();
            var moRefOfCurrentNetwork = GetNetworksMoRefs(data);

            SetVirtualNetworkInterfaceCards(RequestData.Machine, (VirtualHardware)data["config.hardware"], moRefOfCurrentNetwork);
            SetVirtualMachineDisksInfo((VirtualHardware)data["config.hardware"], RequestData.Machine);

            // new Guid throws FormatException if config.uuid is not a GUID string.
            RequestData.Machine.BiosGuid = new Guid((string)data["config.uuid"]);
            RequestData.Machine.Identity = (string)data["config.instanceUuid"];
            // The managed object reference value becomes the machine's external reference id.
            RequestData.Machine.ExternalReferenceId = virtualMachineMoRef.Value;
        }

        protected void SetVrmCustomProperties(ManagedObjectReference virtualMachineMoRef)
        {
            SetVirtualMachineCustomField(virtualMachineMoRef, VrmCustomProperties.Owner, RequestData.Machine.Owner);
            // bool.ToString yields "True", which is the value stored for this field.
            SetVirtualMachineCustomField(virtualMachineMoRef, VrmCustomProperties.IsVrmManaged, true.ToString());

            // Custom properties are written after Owner and IsVrmManaged, one AddCustomFieldDef
            // and setCustomValue attempt each.
            foreach (var customProperty in RequestData.Machine.CustomProperties)
            {
                SetVirtualMachineCustomField(virtualMachineMoRef, customProperty.Key, customProperty.Value);
            }
        }

        protected ManagedObjectReference GetComputeResourceMoRef(ManagedObjectReference virtualMachineParentMoRef)
        {
            // A cluster parent is itself the compute resource; any other parent type resolves to
            // its own parent property.
            if (virtualMachineParentMoRef.type == "ClusterComputeResource")
                return virtualMachineParentMoRef;

            return GetManagedObjectReferenceProperty<ManagedObjectReference>(virtualMachineParentMoRef, "parent");
        }

        protected ManagedObjectReference GetFolderMoRef()
        {
            // ParentIdentity is treated as an inventory path to the compute resource.
            var computeResourceMoRef = FindMoRefByInventoryPath(RequestData.Machine.ParentIdentity);
            if (computeResourceMoRef == null)
            {
                var errorMessage = string.Format(Resource.CannotFindComputeResource, RequestData.Machine.ParentIdentity);
                throw new NullReferenceException(errorMessage);
            }

            // The VM folder root is that of the datacenter above the compute resource, so
            // VirtualCenterFolder is resolved relative to it.
            var datacenterMoRef = WalkParentsUntilType(computeResourceMoRef, "Datacenter");
            var folderMoRef = GetManagedObjectReferenceProperty<ManagedObjectReference>(datacenterMoRef, "vmFolder");
            return GetOrCreateFolder(folderMoRef, RequestData.Machine.VirtualCenterFolder);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Implementation is with catching and rethrowing the exceptions")]
        private void CreateDirectory(string path, ManagedObjectReference dataCenterMoRef)
        {
            try
            {
                // Parent directories are not created, so the parent path must already exist.
                RetryRequestWrapper.Execute(() =>
                    VimService.MakeDirectory(
                        ServiceContent.fileManager, 
                        path, 
                        dataCenterMoRef,
                        false, //If createParentDirectories is set to true, then missing parent directories are created.
                        false)); //If this parameter is set to true and the directory exists, this method returns success.
            }
            catch (SoapException e)
            {
                // if the disk folder already exists, we don't care about this error
                if (e.Detail != null && e.Detail.HasChildNodes)
                {
                    var faultNode = e.Detail.FirstChild;
                    // Any fault name starting with FileAlreadyExists counts as success and is
                    // logged at debug level.
                    if (faultNode.Name.StartsWith("FileAlreadyExists"))
                    {
                        Logs.WriteDebugFormatted("VSphereActionRequest: The folder [{0}] already exists", path);
                        return;
                    }
                }

                Logs.WriteException(string.Format(CultureInfo.InvariantCulture, "VSphereActionRequest: Failed to create disk folder {0}", path), e);
                // The new exception carries the original's message, code and inner exception; the
                // original is logged first.
                throw new SoapException("vCenter Error: " + e.Message, e.Code, e.InnerException);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Implementation is based on catching and rethrowing the exceptions")]
        private void DeleteDirectory(string path, ManagedObjectReference dataCenterMoRef)
        {
            try
            {
                // The returned task reference is not waited on, so only faults raised by this call
                // are caught.
                RetryRequestWrapper.Execute(() => VimService.DeleteDatastoreFile_Task(
                    ServiceContent.fileManager,
                    path,
                    dataCenterMoRef));
            }
            catch (SoapException e)
            {
                // Failures are logged and not rethrown, so the caller continues even when the
                // folder may remain.
                Logs.WriteException(string.Format(CultureInfo.InvariantCulture, "VSphereActionRequest: Failed to delete folder {0}. It should be removed manually if it still exists.", path), e);       
            }
        }

        /// <summary>
        /// Gets the names of the vSAN data stores in a data center
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "Implementation is based on catching and rethrowing the exceptions")]
        private Collection<string> GetVirtualSanDataStores(ManagedObjectReference datacenterReference)
        {
            Logs.WriteTraceFormatted("VSpereActionRequest: GetVsanDataStores");

            var allVirtualSanDataStoreNames = new Collection<string>();

            try
            {
                var path = new TraversalPath();
                // Follows the datacenter's datastore property to Datastore objects and fetches
                // only their summary name and type.
                var allDatastores = path.Traverse(datacenterReference, VSphereServer.PropertyFetcher, 
                    "datastore",
                        "Datastore", new[] { "summary.name", "summary.type" });

                // A datastore qualifies when its summary.type equals "vsan" in any letter case.
                var virtualSanDataStoreObjs = allDatastores.Where(
                    d => d.propSet.Any(
                        prop => prop.name == "summary.type"
                                && prop.val != null
                                && string.Equals(
                                    prop.val.ToString(),
                                    "vsan",
                                    StringComparison.OrdinalIgnoreCase))).ToList();

                foreach (var virtualSanDataStore in virtualSanDataStoreObjs)
                {
                    // A datastore without a summary.name gives a null name, which is added at most
                    // once like any other name.
                    var dataStoreName = virtualSanDataStore.propSet
                        .Where(s => s.name == "summary.name" && s.val != null)
                        .Select(s => s.val.ToString())
                        .FirstOrDefault();

                    // Duplicate names are skipped, so each name appears once in the order first
                    // found.
                    if (!allVirtualSanDataStoreNames.Contains(dataStoreName))
                    {
                        allVirtualSanDataStoreNames.Add(dataStoreName);
                    }
                }

                Logs.WriteDebugFormatted(
                    "VSphereActionRequest: Finished getting vSAN datastores. Found: [{0}]",
                    Strings.CreateCommaSeparatedList(allVirtualSanDataStoreNames.ToArray()));
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, so the method returns the names
                // collected before the failure, possibly none.
                Logs.WriteException(
                    "VSphereActionRequest: Failed to get vSAN dataStores before adding disk folder to dataStore.",
                    ex);
            }

            return allVirtualSanDataStoreNames;
        }

        #endregion Methods
    }
}
