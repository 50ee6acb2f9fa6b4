using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using WellaNor.Common;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;
using EvteTo.vSphere;
using WellaNor.Vrm.Agent.Common;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Clone and create request for vSphere. 
    /// </summary>
    internal class VSphereCloneRequest : VSphereSelectEsxHostRequest<VSphereCloneRequestData>
    {
        #region Fields

        private ManagedObjectReference computeResourceMoRef;
        private ManagedObjectReference hostMoRef;
        private ManagedObjectReference templateMoRef;
        private ManagedObjectReference folderMoRef;
        private VirtualMachineDatastoreInfo datastoreInfo;
        private bool bAutomaticSdrsPlacementRequested = false;
        private ConfigTarget configTarget;
        private readonly int maxNumberOfNetworkInterfaceCards = 16;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VSphereCloneRequest"/> class.
        /// </summary>
        /// <param name="requestData">The request data.</param>
        /// <param name="hypervisorData">The hypervisor data.</param>
        /// <param name="vsphereServer">The EvteTo vSphere server proxy for performing native operations.</param>
        public VSphereCloneRequest(VSphereCloneRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
            taskType = "CloneVM";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the template mo ref.
        /// </summary>
        public ManagedObjectReference TemplateMoRef
        {
            get { return templateMoRef; }
        }

        /// <summary>
        /// Gets the folder mo ref.
        /// </summary>
        public ManagedObjectReference FolderMoRef
        {
            get { return folderMoRef; }
        }

        /// <summary>
        /// Returns the configlied configDataStore for the request
        /// </summary>
        /// <value>The data store info.</value>
        public VirtualMachineDatastoreInfo DatastoreInfo
        {
            get { return datastoreInfo; }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Create the virtual machine configuration spec extra configuration properties
        /// </summary>
        protected OptionValue[] CreateHiddenCustomVirtualMachineProperties()
        {
            var attributeCreator = new VirtualMachineGuestAttributeCreator(RequestData.Machine);
            var optionValueList = attributeCreator.CreateVirtualMachineGuestAttributes();

            //Set a hidden property to indicate that the machine is created by EvteTo.
            optionValueList.Add(new OptionValue { key = VrmCustomProperties.IsVrmManaged, value = bool.TrueString });

            return optionValueList.ToArray();
        }

        /// <summary>
        /// Creates the virtual machine console preferences.
        /// </summary>
        /// <returns></returns>
        protected VirtualMachineConsolePreferences CreateVirtualMachineConsolePreferences()
        {
            return new VirtualMachineConsolePreferences
            {
                enterFullScreenOnPowerOn = true, 
                enterFullScreenOnPowerOnSpecified = true,
            };
        }

        /// <summary>
        /// Creates the tools config info.
        /// </summary>
        /// <returns></returns>
        protected ToolsConfigInfo CreateToolsConfigInfo()
        {
            return new ToolsConfigInfo
            {
                afterPowerOn = true, 
                afterPowerOnSpecified = true
            };
        }

        /// <summary>
        /// Creates the resource allocation info.
        /// </summary>
        /// <returns></returns>
        protected ResourceAllocationInfo CreateResourceAllocationInfo()
        {
            // only set a reservation if it is a non-zero value
            int reservationValue = RequestData.Machine.MemoryReservationBytes == 0 ? 0 : (int)(RequestData.Machine.MemoryReservationBytes / 1048576);

            return new ResourceAllocationInfo
            {
                reservation = reservationValue,
                reservationSpecified = true
            };
        }

        private ManagedObjectReference GetEnvironmentBrowser()
        {
            return GetManagedObjectReferenceProperty<ManagedObjectReference>(computeResourceMoRef, "environmentBrowser");
        }

        /// <summary>
        /// Get the virtual machine config target.
        /// </summary>
        /// <returns></returns>
        private ConfigTarget GetConfigTarget()
        {
            // The config target is queried once per request and cached; network editing and
            // datastore lookup both use it.
            if (configTarget == null)
            {
                configTarget = RetryRequestWrapper.Execute(() => VimService.QueryConfigTarget(GetEnvironmentBrowser(), hostMoRef));
            }
            return configTarget;
        }

        /// <summary>
        /// Gets the relocate disks specs.
        /// </summary>
        /// <param name="hardware">The hardware.</param>
        /// <returns></returns>
        protected VirtualMachineRelocateSpecDiskLocator[] GetRelocateDisksSpecs(
            VirtualHardware hardware)
        {
            // filter devices with keys of type VirtualDisk
            var virtualDiskList = hardware.device.OfType<VirtualDisk>().ToList();
            if (virtualDiskList.Count <= 0)
            {
                // Returning null leaves relocate disk placement unset, so the clone uses the
                // defaults for every disk.
                return null;
            }

            // Disks are paired by position: request disk i goes with the i-th VirtualDisk of the
            // template. Extra request disks are added by AddNewDisks; extra template disks keep
            // their own placement.
            int numberOfDisksToConfigure = Math.Min(RequestData.Machine.Disks.Count, virtualDiskList.Count);
            var virtualMachineRelocateSpecDiskLocatorList = new List<VirtualMachineRelocateSpecDiskLocator>();
            VirtualDeviceBackingInfo virtualDiskBackingInfo = null;
            // Linked clones keep the parent's disk backing, so thin or eager-zeroed backing is
            // only requested for full clones. Thin wins if both flags are set.
            if (!IsLinkedCloneRequest())
            {
                if (RequestData.Machine.IsThinProvision != null && RequestData.Machine.IsThinProvision.Value)
                {
                    var virtualDiskFlatVersion2BackingInfo = new VirtualDiskFlatVer2BackingInfo();
                    {
                        virtualDiskFlatVersion2BackingInfo.thinProvisioned = true;
                        virtualDiskFlatVersion2BackingInfo.thinProvisionedSpecified = true;
                        virtualDiskFlatVersion2BackingInfo.fileName = string.Empty;
                        // AOP requires an empty string since the disk mode is always overridden by the current property value.
                        virtualDiskFlatVersion2BackingInfo.diskMode = string.Empty;
                    }
                    virtualDiskBackingInfo = virtualDiskFlatVersion2BackingInfo;
                }
                else if (RequestData.Machine.IsEagerZero != null && RequestData.Machine.IsEagerZero.Value)
                {
                    var virtualDiskFlatVersion2BackingInfo = new VirtualDiskFlatVer2BackingInfo();
                    {
                        virtualDiskFlatVersion2BackingInfo.eagerlyScrub = true;
                        virtualDiskFlatVersion2BackingInfo.eagerlyScrubSpecified = true;
                        virtualDiskFlatVersion2BackingInfo.fileName = string.Empty;
                        // AOP requires an empty string since the disk mode is always overridden by the current property value.
                        virtualDiskFlatVersion2BackingInfo.diskMode = string.Empty;
                    }
                    virtualDiskBackingInfo = virtualDiskFlatVersion2BackingInfo;
                }
            }
            for (int diskIndex = 0; diskIndex < numberOfDisksToConfigure; diskIndex++)
            {
                // Disks set to Automatic are placed by Storage DRS, so they get a pod locator
                // instead of a datastore locator, and the flag set below later keeps the relocate
                // spec free of a datastore.
                if (RequestData.Machine.Disks[diskIndex].ClusterPlacement == VSphereDisk.ClusterPlacementType.Automatic)
                {
                   RequestData.Machine.Disks[diskIndex].SdrsDiskLocator = new PodDiskLocator
                                                                          	{
                                                                          		diskId = virtualDiskList[diskIndex].key,
                                                                          		diskBackingInfo = virtualDiskBackingInfo
                                                                          	};

                    if (IsLinkedCloneRequest())
                    {
                        RequestData.Machine.Disks[diskIndex].SdrsDiskLocator.diskMoveType = "createNewChildDiskBacking";
                    }
                    // This must be set before CreateVirtualMachineRelocateSpec reads it, which is
                    // why GetRelocateDisksSpecs runs first there.
                    bAutomaticSdrsPlacementRequested = true;
                }
                else
                {
                    var virtualMachineRelocateSpecDiskLocator = new VirtualMachineRelocateSpecDiskLocator
                                                                {
                                                                    datastore =
                                                                        GetDataStoreMoRef(computeResourceMoRef,
                                                                                          diskIndex),
                                                                    diskId = virtualDiskList[diskIndex].key
                                                                };

                    // A disk pinned to a member datastore still goes in the relocate list with
                    // that datastore, but it also carries a pod locator for the Storage DRS path.
                    if(RequestData.Machine.Disks[diskIndex].ClusterPlacement == VSphereDisk.ClusterPlacementType.SpecificMember)
                    {
                        RequestData.Machine.Disks[diskIndex].SdrsDiskLocator = new PodDiskLocator
                                                                               	{
                                                                               		diskId =virtualDiskList[diskIndex].key
                                                                               		
                                                                               	};

                        if (IsLinkedCloneRequest())
                        {
                            RequestData.Machine.Disks[diskIndex].SdrsDiskLocator.diskMoveType = "createNewChildDiskBacking";
                        }
                    }
                    else if (IsLinkedCloneRequest())
                    {
                        virtualMachineRelocateSpecDiskLocator.diskMoveType = "createNewChildDiskBacking";
                    }
                    virtualMachineRelocateSpecDiskLocator.diskBackingInfo = virtualDiskBackingInfo;


                    virtualMachineRelocateSpecDiskLocatorList.Add(virtualMachineRelocateSpecDiskLocator);
                }
            }

            return virtualMachineRelocateSpecDiskLocatorList.ToArray();
        }

        /// <summary>
        /// Adds the new disks.
        /// </summary>
        /// <param name="hardware">The hardware.</param>
        /// <returns></returns>
        protected List<VirtualDeviceConfigSpec> AddNewDisks(VirtualHardware hardware)
        {
            // Does the machine have more disks than the template?
            int numberOfDisksToAdd = RequestData.Machine.Disks.Count - RequestData.Template.Disks.Count;
            if (numberOfDisksToAdd <= 0)
            {
                return new List<VirtualDeviceConfigSpec>();
            }

            // Set Disk Editor Specification
            var diskSpecification = new VirtualDeviceEditorDisk(RequestData.Machine);
            diskSpecification.Initialize(hardware);
            int diskAddToOffset = GetDiskAddToOffset();

            if(diskAddToOffset == -1)
            {
                Logs.WriteDebugFormatted("Error fetching existing disk names for machine [{0}]. Will let vCenter generate the disknames.", RequestData.Machine.Name);
            }

            // Add the additional disks to the machine
            for (int i = 0; i < numberOfDisksToAdd; i++)
            {
                // Get the current disk to add
                int index = RequestData.Template.Disks.Count + i;               

                // -1 means existing names could not be read, so the name is cleared and vCenter
                // names the disk.
                if(diskAddToOffset == -1)
                {
                    RequestData.Machine.Disks[index].Name = "";

                }
                else if (diskAddToOffset > 1) // disk 0 is always assumed to be set and thus not counted here.
                {
                    // Suffixes continue past the highest existing number; for example, if the
                    // highest is _4 the offset is 5, and the first added disk is Name_5, then
                    // Name_6.
                    int newDiskSuffix = i + diskAddToOffset;
                    string newDiskName = RequestData.Machine.Name + "_" + newDiskSuffix;

                    // Setting this to force this disk to be highest disk so auto-expand can work .. 
                    RequestData.Machine.Disks[index].Name = newDiskName;
                }
                // Add a virtual device configuration spec
                diskSpecification.AddDisk(RequestData.Machine.Disks[index]);
            }

            // Return created configuration spec
            return diskSpecification.VirtualDeviceConfigSpecs;
        }

        /// <summary>
        /// Returns one more than the highest N in Name_N.vmdk on the datastore, 1 when none are
        /// found, or -1 after three failed attempts.
        /// </summary>
        private int GetDiskAddToOffset()
        {
            int highestNumberFound = 0;
            int diskNameFetchRetryCount = 3; // Retties to occur when something goes wrong.

            while (diskNameFetchRetryCount > 0)
            {
                --diskNameFetchRetryCount;

                try
                {
                    string diskParameterList = string.Format(@"{0}_*.vmdk", RequestData.Machine.Name);
                    var propertyCollector = GlobFilesOnDataStore(diskParameterList);
                    WaitForTaskToComplete(propertyCollector, TimeSpan.FromMinutes(2));

                    // Get task info that did the work...
                    var taskInfo = GetManagedObjectReferenceProperty<TaskInfo>(propertyCollector, "info");

                    // Anything there?
                    if (taskInfo != null && taskInfo.result != null)
                    {
                        // And Dissect ...
                        var searchResults = ((HostDatastoreBrowserSearchResults[])taskInfo.result)[0];
                        if(searchResults != null && searchResults.file != null)
                        {
                            // Find the files with the prefix of the current machine name ...
                            var diskFilesOnDataStore = searchResults.file;
                            foreach (var diskFileOnDataStore in diskFilesOnDataStore)
                            {
                                try
                                {
                                    // Machine_xxx.vmdk is the pattern we are looking for ..
                                    string directFindRegEx = RequestData.Machine.Name + "_" + @"\d*\.vmdk";
                                    // The machine name is used as a regex pattern unescaped, so
                                    // regex characters in the name change what matches.
                                    string discoveredDiskName = Regex.Match(diskFileOnDataStore.path, directFindRegEx).Value;

                                    // Get rid of all fluff .. 
                                    discoveredDiskName = discoveredDiskName.Replace(RequestData.Machine.Name, "");
                                    discoveredDiskName = discoveredDiskName.Replace("_", "");
                                    discoveredDiskName = discoveredDiskName.Replace(".vmdk", "");
                                    if (discoveredDiskName.Length > 0)
                                    {
                                        int discoveredDiskNumber = 0;
                                        // A suffix that does not parse leaves the number at 0 and
                                        // so never raises the maximum.
                                        int.TryParse(discoveredDiskName, out discoveredDiskNumber);
                                        if (discoveredDiskNumber > highestNumberFound)
                                        {
                                            highestNumberFound = discoveredDiskNumber;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                            return highestNumberFound + 1;
                        }

                        // A result without files counts as "none found", with no retry.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Logs.WriteDebugFormatted("Error fetching existing disk names for machine [{0}] from datastore. Error: [{1}]", RequestData.Machine.Name, ex.Message);

                    // Retries only after exceptions; the last failure gives -1 so callers fall
                    // back to vCenter naming.
                    if (diskNameFetchRetryCount <= 0)
                    {
                        return -1;
                    }
                }
            }

            return highestNumberFound + 1; // Number to Add disk from
        }
        /// <summary>
        /// Adds the new network interface cards.
        /// </summary>
        /// <param name="hardware">The original virtual machine hardware.</param>
        /// <returns></returns>
        protected List<VirtualDeviceConfigSpec> AddNewNetworkInterfaceCards(VirtualHardware hardware)
        {
            var nicList = new List<VirtualDeviceConfigSpec>();
            var networkSpecification = new VirtualDeviceEditorNetwork(RequestData.Machine, GetConfigTarget());
            networkSpecification.Initialize(hardware);
            nicList.AddRange(networkSpecification.GetDeviceConfigSpecs());
            return nicList;
        }

        /// <summary>
        /// Creates the device change.
        /// </summary>
        /// <param name="hardware">The hardware.</param>
        /// <returns></returns>
        protected virtual VirtualDeviceConfigSpec[] CreateDeviceChange(VirtualHardware hardware)
        {
            var deviceChanges = new List<VirtualDeviceConfigSpec>();
            deviceChanges.AddRange(AddNewDisks(hardware));
            deviceChanges.AddRange(AddNewNetworkInterfaceCards(hardware));
            return deviceChanges.ToArray();
        }

        /// <summary>
        /// Create virtual machine configuration spec
        /// Disk, CPU and Nic configuration are done in  
        /// constructors.
        /// </summary>
        protected VirtualMachineConfigSpec CreateVirtualMachineConfigSpec()
        {
            var virtualMachineConfigSpec = new VirtualMachineConfigSpec();
            virtualMachineConfigSpec.annotation = RequestData.Machine.Description;
            virtualMachineConfigSpec.consolePreferences = CreateVirtualMachineConsolePreferences();
            virtualMachineConfigSpec.extraConfig = CreateHiddenCustomVirtualMachineProperties();
            virtualMachineConfigSpec.memoryAllocation = CreateResourceAllocationInfo();
            virtualMachineConfigSpec.tools = CreateToolsConfigInfo();
            VirtualHardware hardware;
            try
            {
                hardware = GetManagedObjectReferenceProperty<VirtualHardware>(templateMoRef, "config.hardware");
            }
            catch (Exception)
            {
                string templateName = RequestData.Template.Name;
                string errorMessage = String.Format(Resource.TemplateNotAccessible, templateName);
                throw new Exception(errorMessage);
            }
            virtualMachineConfigSpec.deviceChange = CreateDeviceChange(hardware);
            // Integer division by 1048576 converts bytes to MB; for example 4294967296 bytes gives
            // 4096. A result of 0 leaves memory unspecified, so the source's value is kept.
            virtualMachineConfigSpec.memoryMB = (long)RequestData.Machine.MemoryInBytes / 1048576;
            virtualMachineConfigSpec.memoryMBSpecified = (virtualMachineConfigSpec.memoryMB > 0);
            virtualMachineConfigSpec.numCPUs = (int)RequestData.Machine.NumberOfProcessors;
            // A zero count is not sent, so the source's CPU and core settings stay.
            virtualMachineConfigSpec.numCPUsSpecified = (virtualMachineConfigSpec.numCPUs > 0);
            virtualMachineConfigSpec.numCoresPerSocket = (int)RequestData.Machine.NumberOfCores;
            virtualMachineConfigSpec.numCoresPerSocketSpecified = (virtualMachineConfigSpec.numCoresPerSocket > 0);
            return virtualMachineConfigSpec;
        }

        private bool IsLinkedCloneRequest()
        {
            // A linked clone needs both the "Linked" clone type and a positive snapshot id, or -1
            // for the current snapshot; any other combination is a full clone.
            return RequestData.CloneType == "Linked" && (RequestData.SnapshotId > 0 || RequestData.SnapshotId == -1); 
        }

        /// <summary>
        /// Create virtual machine relocate spec
        /// </summary>
        private VirtualMachineRelocateSpec CreateVirtualMachineRelocateSpec()
        {
            var virtualMachineRelocateSpec = new VirtualMachineRelocateSpec();
            var hardware = GetManagedObjectReferenceProperty<VirtualHardware>(templateMoRef, "config.hardware");
            // Disk specs must be built first because they set bAutomaticSdrsPlacementRequested,
            // which is checked just below.
            virtualMachineRelocateSpec.disk = GetRelocateDisksSpecs(hardware);

            // Storage DRS does not support specifying a specific host, datastore, transformation or resource pool
            if (!bAutomaticSdrsPlacementRequested)
            {
                virtualMachineRelocateSpec.datastore = GetVirtualMachineConfigDataStoreMoRef(computeResourceMoRef);
            }

            virtualMachineRelocateSpec.host = hostMoRef;
            virtualMachineRelocateSpec.pool = GetResourcePoolMoRef(computeResourceMoRef);
            if (RequestData.Machine.IsThinProvision != null)
            {
                // Only set when the request states a preference; null leaves the source's
                // provisioning as it is.
                virtualMachineRelocateSpec.transform = RequestData.Machine.IsThinProvision.Value ? VirtualMachineRelocateTransformation.sparse : VirtualMachineRelocateTransformation.flat;
                virtualMachineRelocateSpec.transformSpecified = true;
            }
            return virtualMachineRelocateSpec;
        }

        /// <summary>
        /// Given an assigned disk index, returns a ManagedObjectReference for a datastore on a given Compute Resource
        /// </summary>
        /// <param name="computeResourceMoRef">The MOR for the Compute Resource containing the datastore that we will return</param>
        /// <param name="diskIndex">The index of the disk we are anticipating to assign to this datastore</param>
        /// <returns>a datastore ManagedObjectReference for the given disk index on the given Compute Resource</returns>
        protected ManagedObjectReference GetDataStoreMoRef(ManagedObjectReference computeResourceMoRef, int diskIndex)
        {
            // Check range
            if (diskIndex >= RequestData.Machine.Disks.Count || diskIndex < 0)
            {
                throw new ArgumentException(string.Format(Resource.InvalidDiskIndex, diskIndex, RequestData.Machine.VirtualDiskAdapterType));
            }

            // Get DataStore name from disk at index...
            string matchDataStoreName = RequestData.Machine.Disks[diskIndex].StoragePoolName;

            // Find DataStore with wanted name
            return FindDataStoreMoRef(matchDataStoreName, computeResourceMoRef);
        }

        /// <summary>
        /// Given a Compute Resource, returns a ManagedObjectReference for the datastore containing the virtual machine vmtx file, or datastore 0 in the given Compute Resource
        /// </summary>
        /// <param name="computeResourceMoRef">The MOR for the Compute Resource containing the datastore that we will return</param>
        /// <returns>a datastore ManagedObjectReference for the datastore containting the vmtx file of this virtual machine, or datastore 0 in the given Compute Resource</returns>
        protected ManagedObjectReference GetVirtualMachineConfigDataStoreMoRef(ManagedObjectReference computeResourceMoRef)
        {
            // The configuration file goes to the named storage path when given, otherwise to the
            // datastore of the first disk, so that fallback throws if the machine has no disks.
            if (!string.IsNullOrEmpty(RequestData.Machine.VMStoragePath))
            {
                // Get DataStore name for the vmx file ...
                string matchDataStoreName = RequestData.Machine.VMStoragePath;

                // Find DataStore with wanted name
                return FindDataStoreMoRef(matchDataStoreName, computeResourceMoRef);
            }
            // We don't have a VMStoragePath, we need to default to the first datastore on the cluster ...
            return GetDataStoreMoRef(computeResourceMoRef, 0);
        }

        /// <summary>
        /// Given a datastore name, returns a ManagedObjectReference with the properties collected from vSphere
        /// </summary>
        /// <param name="matchDataStoreName">The name of the datastore we wish to locate</param>
        /// <param name="computeResourceMoRef">The MOR for the Compute Resource containing the datastore that we will return</param>
        /// <returns>a datastore ManagedObjectReference for the given datastore name on the given Compute resource</returns>
        protected ManagedObjectReference FindDataStoreMoRef(string matchDataStoreName, ManagedObjectReference computeResourceMoRef)
        {
            var datastoreMoRefs = GetManagedObjectReferenceProperty<ManagedObjectReference[]>(computeResourceMoRef, "datastore");
            foreach (var datastoreMoRef in datastoreMoRefs)
            {
                var dataStoreName = GetManagedObjectReferenceProperty<string>(datastoreMoRef, "summary.name");
                // Datastore names are compared exactly, with case mattering, and every datastore
                // costs one property call.
                if (dataStoreName == matchDataStoreName)
                {
                    return datastoreMoRef;
                }
            }
            string errorMessage = String.Format(Resource.InvalidaDataStoreTemplate, matchDataStoreName);
            // An unknown name stops the request rather than falling back to another datastore.
            throw new ArgumentException(errorMessage);
        }

        /// <summary>
        /// Creates the virtual machine clone spec.
        /// </summary>
        /// <returns></returns>
        protected VirtualMachineCloneSpec CreateVirtualMachineCloneSpec()
        {
            var virtualMachineCloneSpec = new VirtualMachineCloneSpec
                {
                    config = CreateVirtualMachineConfigSpec(),
                    location = CreateVirtualMachineRelocateSpec(),
                    powerOn = false, 
                    template = false
                };

            if(IsLinkedCloneRequest())
            {
                ManagedObjectReference snapshotMoRef = null;
                // An id of -1 selects the current snapshot of the source machine.
                if (RequestData.SnapshotId == -1)
                {
                    snapshotMoRef = GetCurrentSnapshot();
                }
                else
                {
                    var snapshots = GetSnapshots();
                    VirtualMachineSnapshotTree foundSnapshot = null;
                    snapshots.TryGetValue(RequestData.SnapshotId, out foundSnapshot);
                    if (foundSnapshot != null)
                    {
                        // The id match is accepted only when no name was asked for or the names
                        // agree; a wrong name falls through to the name search below.
                        if (String.IsNullOrEmpty(RequestData.SnapshotName) || foundSnapshot.name.Equals(RequestData.SnapshotName))
                        {
                            snapshotMoRef = foundSnapshot.snapshot;
                        }
                    }

                    // Name search is the fallback when the id did not match; it must find exactly
                    // one snapshot with that name.
                    if (snapshotMoRef == null && !String.IsNullOrEmpty(RequestData.SnapshotName))
                    {
                        foreach (KeyValuePair<int, VirtualMachineSnapshotTree> snapshotInList in snapshots)
                        {
                            if (snapshotInList.Value.name.Equals(RequestData.SnapshotName))
                            {
                                // A second snapshot with the same name makes the choice ambiguous,
                                // so the match is dropped and the request fails below rather than
                                // picking one.
                                if (snapshotMoRef != null) // 2 or more snapsots with the same name?
                                {
                                    snapshotMoRef = null;
                                    break;
                                }

                                snapshotMoRef = snapshotInList.Value.snapshot;
                            }
                        }
                    }
                }

                if (snapshotMoRef != null)
                {
                    Logs.WriteDebugFormatted("Selected snapshot moid is [{0}]", snapshotMoRef.Value);
                    // Linked clones share the snapshot's disks, so each new disk is a child
                    // backing on top of the parent.
                    virtualMachineCloneSpec.location.diskMoveType = "createNewChildDiskBacking";
                    virtualMachineCloneSpec.snapshot = snapshotMoRef;
                }
                else
                {
                    // A linked clone cannot proceed without a snapshot to base the child disks on.
                    throw new Exception(Resource.LinkedCloneSnapshotDoesntExist);
                }
            }
            return virtualMachineCloneSpec;
        }

        /// <summary>
        /// Posts the task.
        /// </summary>
        /// <param name="taskResult">The task result.</param>
        protected override void PostTask(object taskResult)
        {
            ManagedObjectReference virtualMachineMoRef = null;
            // A Storage DRS placement yields a result wrapping the VM; a plain clone yields the VM
            // reference directly.
            if (taskResult is ApplyStorageRecommendationResult) //Storage DRS apply recommendation
            {
                virtualMachineMoRef = ((ApplyStorageRecommendationResult)taskResult).vm;
            }
            else //Standalone Clone VM
            {
                virtualMachineMoRef = (ManagedObjectReference)taskResult;
            }
            // Machine properties are only set when a VM reference came back.
            if (virtualMachineMoRef != null)
            {
                SetMachineProperties(virtualMachineMoRef); 
            }
        }

        /// <summary>
        /// Get the customization specification in CustomizeSpecManager by customization specification name
        /// </summary> 
        /// <returns>the customization specification item</returns>
        protected CustomizationSpecItem GetCustomizationSpecItem(string customizationSpecInfoName)
        {
            var customizationSpecInfoArray = GetManagedObjectReferenceProperty<CustomizationSpecInfo[]>(ServiceContent.customizationSpecManager, "info");

            var customizationSpecInfo = customizationSpecInfoArray.FirstOrDefault(x => x.name == customizationSpecInfoName);
            // The name is checked against the listed specs first so a missing spec gives a clear
            // error before the fetch.
            if (customizationSpecInfo == null)
            {
                string errorMessage = String.Format(Resource.CannotFindCustomizationSpecTemplate, customizationSpecInfoName);
                throw new ArgumentException(errorMessage);
            }
            return RetryRequestWrapper.Execute(() => VimService.GetCustomizationSpec(ServiceContent.customizationSpecManager, customizationSpecInfoName));
        }
        /// <summary>
        /// Test if any IP address already exists. If yes, throw an exception
        /// </summary>
        protected void PingStaticIPv4Addresses()
        {
            // Only NIC slots 0 to 15 are checked; addresses under higher keys are not pinged.
            for (int i = 0; i < maxNumberOfNetworkInterfaceCards; i++)
            {
                var nicKey = PropertyBagKeys.FormNetworkInterfaceCardAddressKey(i);
                if (RequestData.Machine.CustomProperties.ContainsKey(nicKey))
                {
                    PingStaticIPv4Address(RequestData.Machine.CustomProperties[nicKey]);
                }
            }
        }

        /// <summary>
        /// Ping static IPv4 address
        /// </summary>
        private void PingStaticIPv4Address(string ipString)
        {
            var ipPing = new Ping();
            PingReply ipPingReply = ipPing.Send(ipString);
            // Any reply means the address is already in use; a timeout or failure is taken as
            // free.
            if (ipPingReply.Status == IPStatus.Success)
            {
                throw new ArgumentException(string.Format(Resource.PingAddressInUse, ipString, RequestData.Machine.Name));
            }
        }

        /// <summary>
        /// Gets the static DNS server for NIC.
        /// </summary>
        /// <param name="nic">The nic.</param>
        /// <returns></returns>
        private string[] GetStaticDnsServerForNic(GuestNic nic)
        {
            var nicDns = new List<string>();
            if (nic.PrimaryDns != null)
            {
                nicDns.Add(nic.PrimaryDns);
            }
            if (nic.SecondaryDns != null)
            {
                nicDns.Add(nic.SecondaryDns);
            }
            return nicDns.ToArray();
        }

        /// <summary>
        /// Gets the static gateway for NIC.
        /// </summary>
        /// <param name="nic">The nic.</param>
        /// <returns></returns>
        private string[] GetStaticGatewayForNic(GuestNic nic)
        {
            var nicDns = new List<string>();
            if (nic.Gateway != null)
            {
                nicDns.Add(nic.Gateway);
            }
            return nicDns.ToArray();
        }

        /// <summary>
        /// Creates the DHCP customziation.
        /// </summary>
        /// <param name="nic"></param>
        /// <returns></returns>
        private CustomizationAdapterMapping CreateDhcpCustomziation(GuestNic nic)
        {
            return new CustomizationAdapterMapping
            {
                adapter = new CustomizationIPSettings
                {
                    ip = new CustomizationDhcpIpGenerator()
                }
            };
        }

        /// <summary>
        /// Creates the static customization.
        /// </summary>
        /// <param name="nic">The nic.</param>
        /// <param name="globalDnsServers">The global DNS servers.</param>
        /// <param name="globalDnsSuffices">The global DNS suffices.</param>
        /// <returns></returns>
        private CustomizationAdapterMapping CreateStaticCustomization(GuestNic nic, Dictionary<string, bool> globalDnsServers, Dictionary<string, bool> globalDnsSuffices)
        {
            var nicSettings = new CustomizationAdapterMapping
            {
                adapter = new CustomizationIPSettings()
            };

            //Collect DNS servers for NIC
            var nicDnss = GetStaticDnsServerForNic(nic);

            //Collect all unique DNS servers across all NIC
            foreach (var dns in nicDnss)
            {
                // The dictionary is used as a set, so a server listed on several NICs appears once
                // in the global list, kept in first-seen order in practice.
                globalDnsServers[dns] = true;
            }

            //Collect all unique DNS suffixes across all NIC
            if (nic.DnsSearchSuffixes != null)
            {
                foreach (var suffix in nic.DnsSearchSuffixes)
                {
                    globalDnsSuffices[suffix] = true;
                }
            }

            //Set NIC level customization settings
            var staticIpSetting = new CustomizationFixedIp
            {
                ipAddress = nic.IpAddress
            };                
            nicSettings.macAddress = nic.MacAddress;
            nicSettings.adapter.dnsDomain = nic.DnsSuffix;
            nicSettings.adapter.dnsServerList = nicDnss;
            nicSettings.adapter.gateway = GetStaticGatewayForNic(nic);
            nicSettings.adapter.ip = staticIpSetting;
            nicSettings.adapter.primaryWINS = nic.PrimaryWins;
            nicSettings.adapter.secondaryWINS = nic.SecondaryWins;
            nicSettings.adapter.subnetMask = nic.SubnetMask;

            return nicSettings;
        }

        /// <summary>
        /// Builds the customization specification.
        /// </summary>
        /// <param name="templateSpecification">The template specification.</param>
        /// <returns></returns>
        protected void BuildCustomizationSpecification(CustomizationSpecItem templateSpecification)
        {
            if (RequestData.Machine.GuestNics == null || RequestData.Machine.GuestNics.Count == 0)
            {
                // Nothing to customize
                return;
            }

            /*
             * vSphere CustomizationGlobalIPSettings.DnsServerList specifies one list of unique DNS servers to be applied per VM
             * VRM interface specifies NIC level DNS server list, this implementation will aggregate unique DNS servers across all NIC
             * 
             * vSphere CustomizationGlobalIPSettings.DnsSuffixList specifies one list of unique DNS suffixes to be applied per VM
             * cafe specification specifies NIC level DNS suffix list, this implementation will aggregate unique DnsSuffixes across all NIC
             */

            var globalDnsServers = new Dictionary<string, bool>();
            var globalDnsSuffices = new Dictionary<string, bool>();
            var customizationNicSettings = new List<CustomizationAdapterMapping>();

            foreach (var nic in RequestData.Machine.GuestNics)
            {
                // A NIC with no IP address gets DHCP; only static NICs contribute DNS servers and
                // suffixes.
                var customize = nic.IpAddress == null ? CreateDhcpCustomziation(nic) : CreateStaticCustomization(nic, globalDnsServers, globalDnsSuffices);

                // Add to customization
                customizationNicSettings.Add(customize);
            }

            // Mappings follow the order of GuestNics, which the guest matches to adapters by
            // position when no MAC is given.
            templateSpecification.spec.nicSettingMap = customizationNicSettings.ToArray();

            // The DNS server list is applied globally only for guests whose OS type does not start
            // with "Win"; Windows keeps it per NIC in the adapter settings.
            if(!RequestData.Machine.OperatingSystemType.ToString().StartsWith("Win", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only Set DnsServerList on >> Non Windows << machines
                templateSpecification.spec.globalIPSettings.dnsServerList = globalDnsServers.Keys.ToArray();
            }

            templateSpecification.spec.globalIPSettings.dnsSuffixList = globalDnsSuffices.Keys.ToArray();

        }

        /// <summary>
        /// Given an inventory path, returns the Managed Object Reference.
        /// </summary>
        /// <returns></returns>
        private ManagedObjectReference GetTemplateMoRef()
        {
            ManagedObjectReference moRef = FindMoRefByInventoryPath(RequestData.Template.Identity);
            if (moRef == null)
            {
                return FindVirtualMachineMoRefByUuid(RequestData.Template);
            }
            return moRef;
        }

        /// <summary>
        /// Initializes the required field by reource requestData
        /// </summary>
        protected void Initialize()
        {
            // Find the source template or machine
            templateMoRef = GetTemplateMoRef();

            // Find the destination compute resource
            var parentMoRef = FindMoRefByInventoryPath(RequestData.Machine.ParentIdentity);
            if (parentMoRef == null)
            {
                // Parent is required (cluster or resource pool)
                string errorMessage = string.Format(Resource.CannotFindComputeResource, RequestData.Machine.ParentIdentity);
                // The parent cluster or resource pool must exist; without it there is no compute
                // resource to place the clone on.
                throw new NullReferenceException(errorMessage);
            }

            // Find the Compute Resource MoRef from the parent Resource Pool or Cluster
            computeResourceMoRef = GetComputeResourceMoRef(parentMoRef);

            // Get the host (this will throw a not enough resource exception if needed)
            hostMoRef = GetBestHostForVirtualMachineTask(computeResourceMoRef, true);

            // Get the folder
            folderMoRef = GetFolderMoRef();

            // Got the datastore
            if (String.IsNullOrWhiteSpace(RequestData.Machine.DatastoreClusterExternalReferenceId))
            {
                // The default datastore is only looked up when no datastore cluster is given; it
                // is null if the name is not in the config target.
                datastoreInfo = GetConfigTarget().datastore.FirstOrDefault(x => x.datastore.name == RequestData.Machine.DefaultDataStoreName);
            }

            //Pass down the network adapter type (this is a 4.0 property that propaged in CLOUD-16761)
            //If the network adapter type is set, do not overwrite it
            if (!RequestData.Machine.NetworkAdapterTypeUserSet)
            {
                // A user-set adapter type is kept; otherwise the template's type is inherited.
                RequestData.Machine.NetworkAdapterType = RequestData.Template.NetworkAdapterType;
            }

            // The template's disk adapter type overrides the machine's unless the template reports
            // none.
            if(RequestData.Template.VirtualDiskAdapterType != VirtualDiskAdapterType.none)
            {
                RequestData.Machine.VirtualDiskAdapterType = RequestData.Template.VirtualDiskAdapterType;
            }
        }

        /// <summary>
        /// Create a dictionary of all snapshot in the input snapshot tree
        /// </summary>
        /// <param name="snapshots">The Dictionary of all snapshot in the input snapshot tree</param>
        /// <param name="treeArrayToSearch">The snapshot tree to search for snapshot</param>
        private void CollectSnapshotInTreeArray(Dictionary<int, VirtualMachineSnapshotTree> snapshots, VirtualMachineSnapshotTree[] treeArrayToSearch)
        {
            foreach (var snapshotTreeItem in treeArrayToSearch)
            {
                CollectSnapshotInTree(snapshots, snapshotTreeItem);
            }
        }

        /// <summary>
        /// Create a dictionary of all snapshots in the input snapshot tree
        /// </summary>
        /// <param name="snapshots">The Dictionary of all snapshot in the input snapshot tree</param>
        /// <param name="treeToSearch">The snapshot tree to search for snapshot</param>
        private void CollectSnapshotInTree(Dictionary<int, VirtualMachineSnapshotTree> snapshots, VirtualMachineSnapshotTree treeToSearch)
        {
            // Dictionary.Add throws on a duplicate id, so snapshot ids are expected to be unique
            // across the whole tree.
            snapshots.Add(treeToSearch.id, treeToSearch); 
            if (treeToSearch.childSnapshotList != null)
            {
                CollectSnapshotInTreeArray(snapshots, treeToSearch.childSnapshotList);
            }
        }

        /// <summary>
        /// Retrieve a dictionary of all snapshot in the tree for this required request
        /// </summary>
        /// <returns>The Dictionary of all snapshot in the tree for this required request</returns>
        private Dictionary<int, VirtualMachineSnapshotTree> GetSnapshots()
        {
            Dictionary<int, VirtualMachineSnapshotTree> snapshots = new Dictionary<int, VirtualMachineSnapshotTree>(); 

            // Only a virtual machine carries snapshots; a template or other object yields an empty
            // dictionary.
            if (templateMoRef.type.Equals("virtualmachine",StringComparison.InvariantCultureIgnoreCase))
            {
                var properties = GetManagedObjectReferencePropertyCollection(templateMoRef, new string[] { "snapshot" });
                var firstItem = properties.GetFirstItem();
                if ((firstItem != null) && firstItem.ContainsKey("snapshot"))
                {
                    var snapshotInfo = (VirtualMachineSnapshotInfo)firstItem["snapshot"];
                    CollectSnapshotInTreeArray(snapshots, snapshotInfo.rootSnapshotList);
                }
            }

            return snapshots;
        }

        /// <summary>
        /// Retrieve the snapshot ManagedObjectReference for the referenced virtual machine
        /// </summary>
        /// <returns>The current snapshot ManagedObjectReference for the referenced virtual machine</returns>
        private ManagedObjectReference GetCurrentSnapshot()
        {
            if (templateMoRef.type.Equals("virtualmachine", StringComparison.InvariantCultureIgnoreCase))
            {
                var properties = GetManagedObjectReferencePropertyCollection(templateMoRef, new string[] { "snapshot" });
                var firstItem = properties.GetFirstItem();
                if ((firstItem != null) && firstItem.ContainsKey("snapshot"))
                {
                    var snapshotInfo = (VirtualMachineSnapshotInfo)firstItem["snapshot"];
                    return snapshotInfo.currentSnapshot;
                }
            }

            return null;
        }
        /// <summary>
        /// Executes the task.
        /// </summary>
        protected override ManagedObjectReference ExecuteTask()
        {
            // Initialize sets the references and the cached config target that building the spec
            // depends on, so it must run first.
            Initialize();
            var vmCloneSpec = CreateVirtualMachineCloneSpec();
            return ExecuteTask(service =>
            {
                ManagedObjectReference taskMoRef = null;

                //Check for cluster, use Storage DRS clone if it is a cluster
                if (VSphereSdrsHelper.IsClusterStorageRequested(RequestData.Machine))
                {
                    VSphereSdrsHelper sdrsHelper = new VSphereSdrsHelper(RequestData.Machine, VSphereServer);
                    Logs.WriteDebugFormatted("Resource Lease Duration for clone request is [{0},{1}]", RequestData.Machine.Name, RequestData.Machine.ResourceLeaseDurationSec);
                    // The lease is only sent when positive, so 0 or less leaves it to the server.
                    var bResourceLeaseDurationInUse = (RequestData.Machine.ResourceLeaseDurationSec > 0);
                    var placementSpec = new StoragePlacementSpec
                        {
                            type = "clone",
                            cloneSpec = vmCloneSpec,
                            folder = folderMoRef,
                            resourcePool = vmCloneSpec.location.pool,
                            host = hostMoRef,
                            resourceLeaseDurationSec = RequestData.Machine.ResourceLeaseDurationSec,
                            resourceLeaseDurationSecSpecified = bResourceLeaseDurationInUse,
                            vm = TemplateMoRef,
                            cloneName = RequestData.Machine.Name,
                            podSelectionSpec = sdrsHelper.GetPodSelctionSpec()
                        };
                    object placementResult = null;
                    try
                    {
                        placementResult = VSphereSdrsHelper.ExecuteWithRetry(() => sdrsHelper.MakePlacement(placementSpec));
                        if (placementResult != null)
                        {
                             // A string result carries a placement error message rather than a
                             // task reference.
                             if (placementResult.GetType() == typeof(string))
                             {
                                 throw new StorageDrsException(String.Format("Failed to clone VM {0} : {1}", RequestData.Machine.Name, placementResult.ToString()));
                             }
                            taskMoRef = (ManagedObjectReference) placementResult;
                        }
                    }
                    catch (ApplicationException)
                    {
                        throw new StorageDrsException(String.Format("Failed to clone VM {0} : {1}", RequestData.Machine.Name, sdrsHelper.Error));
                    }
                }
                else
                {
                    // Disk folders are created before the plain clone so added disk files have a
                    // location.
                    CreateMachineDisksFolders(); //Creates any additional disk files

                    taskMoRef = service.CloneVM_Task(
                        templateMoRef,
                        folderMoRef, //Parent folder for this VM
                        RequestData.Machine.Name, //Name of virtual machine
                        vmCloneSpec
                        );
                }

                return taskMoRef;
            });

        } // ExecuteTask
        #endregion
    }
}
