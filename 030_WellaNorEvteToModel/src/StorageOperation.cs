/*
 * Validates and commits storage changes for one virtual machine against a reconfigure request, by
 * building a list of StorageRequest entries and sending it to the reservation allocator in
 * AllocateRequest form. The machine and the request are each loaded lazily from their own contexts
 * and then cached for the object's lifetime. One of the two Build methods must fill the storage
 * list before Validate runs; Validate then sends a trial allocation (IsCommit false) and writes
 * back storage names and external disk IDs for the request's pending Add rows. Commit renumbers
 * the disk properties, rebuilds the list from them and sends the final allocation (IsCommit true).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Common.Requests;
using WellaNor.EvteToModel.Common;

namespace WellaNor.EvteToModel
{
    /// <summary>
    /// This class exposes validate and commit methods for storage operations  corresponding to the following 
    /// 1. Storage(s) added to a machine that is not deployed
    /// 2. Reconfigure of the storage(s)
    /// </summary>
    public class StorageOperation : ReconfigureDevice
    {
        #region Fields

        /// <summary>
        /// Anchored regex prefix for disk property names; the unescaped dot matches any character,
        /// so it also matches names with another separator there.
        /// </summary>
        private const String DiskPropertyPrefix = "^VirtualMachine.Disk";
        private int reconfigureRequestId;
        private Guid virtualMachineId;
        /// <summary>
        /// Null until BuildStorageListFromProperties or BuildStorageListFromResourceRequest runs;
        /// Validate throws StorageOperationException while it is still null.
        /// </summary>
        private List<StorageRequest> storageRequests;
        private ReconfigureRequest reconfigureRequest;
        private VirtualMachine virtualMachine;

        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the identifiers; nothing is queried until VirtualMachine or
        /// ReconfigureRequest is first read.
        /// </summary>
        public StorageOperation(Guid machineId, int reconfigureRequestId, EvteToModelEntities datacontext) : base(datacontext)
        {
            this.virtualMachineId = machineId;
            this.reconfigureRequestId = reconfigureRequestId;
        }
        #endregion
        #region Properties

        internal override VirtualMachine VirtualMachine
        {
            get
            {
                // Queried once and cached, eagerly expanding properties, host reservation with its
                // provisioning group, and disk hardware; if no machine matches, the field stays
                // null and every later read queries again.
                if (this.virtualMachine == null)
                {
                    this.virtualMachine =
                        Ctx.VirtualMachines.Expand(vm => vm.VirtualMachineProperties).
                            Expand(vm => vm.HostReservation).
                            Expand(vm => vm.VMDiskHardware).
                            Expand(vm => vm.VMDiskHardware.FirstOrDefault().HostToStorage).Expand(
                                vm => vm.HostReservation.ProvisioningGroup).FirstOrDefault(
                                vm => vm.VirtualMachineID == this.virtualMachineId);

                }
                return this.virtualMachine;
            }
        }

        internal override ReconfigureRequest ReconfigureRequest
        {
            get
            {
                // Cached on first read from EvteToCtx with only the storage rows expanded, so
                // later changes in the store are not seen by this instance.
                if (this.reconfigureRequest == null)
                {
                    this.reconfigureRequest =
                        EvteToCtx.ReconfigureRequests.Expand(r => r.ReconfigureRequestStorages).FirstOrDefault(
                            r => r.Id == reconfigureRequestId);
                }
                return this.reconfigureRequest;
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Gets the disk index.
        /// </summary>
        /// <param name="machineProperties">The machine properties.</param>
        /// <param name="externalId">The external id.</param>
        /// <returns></returns>
        public static int GetDiskIndex(IEnumerable<VirtualMachineProperty> machineProperties, string externalId)
        {
            // Looks the disk up by its ExternalID property under the disk prefix; callers add one
            // to the result to get the one-based StorageRequest.Index.
            return GetIndex(machineProperties, DiskPropertyPrefix, "ExternalID", externalId);
        }
        #endregion
        #region Validate
        public override bool Validate()
        {
            bool isSuccessful = false;
            {
                if (this.storageRequests == null)
                {
                    throw new StorageOperationException(EvteToModelStrings.NullStorageListException);
                }

                // DiskSize is the total capacity of every listed disk, summed as long and then
                // narrowed to int.
                long sizeDifference = (long)this.storageRequests.Sum(r => r.UsedCapacityInGB);
                var allocationRequest = new AllocateRequest()
                                            {
                                                CpuCount = ReconfigureRequest.RequestedCPU,
                                                MemorySize = ReconfigureRequest.RequestedMemoryMB,
                                                DiskSize = (int)sizeDifference,
                                                VirtualMachineID = virtualMachineId,
                                                GroupID = VirtualMachine.HostReservation.ProvisioningGroup.GroupID,
                                                StorageRequests = storageRequests,
                                                IsCommit = false,
                                            };

                AllocateRequest response = null;
                try
                {
                    // Trial allocation; an InvalidOperationException is rethrown as
                    // StorageOperationException carrying only its message.
                    response = Ctx.AllocateReservationRequest(allocationRequest);
                }
                catch (InvalidOperationException ex)
                {
                    isSuccessful = false;
                    throw new StorageOperationException(ex.Message);
                }

                // Pending Add rows keep their collection order, which pairs them positionally with
                // the new allocations below.
                List<ReconfigureRequestStorage> pendingStorageRequest = ReconfigureRequest.ReconfigureRequestStorages.Where(r => r.Operation == (int)ReconfigureDeviceOperation.Add).ToList();
                var addAllocations = new List<StorageRequest>();
                if (response != null)
                {
                    // Allocations whose ExternalDiskID is not among the submitted requests are
                    // taken as the newly added disks, sorted by Index so the first pending Add
                    // gets the lowest-indexed new disk.
                    response.StorageRequests.OrderBy(sr => sr.Index).ToList().ForEach(action =>
                        {

                            if (!storageRequests.Exists(p => p.ExternalDiskID == action.ExternalDiskID))
                            {
                                addAllocations.Add(action);
                            }                            
                        });
                }
                //now update the storage name    
                for (int i = 0; i < pendingStorageRequest.Count; i++)
                {
                    // Each pending Add needs a matching new allocation; with, say, three Add rows
                    // but two new allocations, the third row triggers the ApplicationException.
                    if (i < addAllocations.Count)
                    {
                        pendingStorageRequest[i].StorageName = addAllocations[i] != null
                                                                   ? addAllocations[i].PathName
                                                                   : VirtualMachine.StoragePath;
                        pendingStorageRequest[i].ExternalDiskId = addAllocations[i] != null ? addAllocations[i].ExternalDiskID : null;
                        EvteToCtx.UpdateObject(pendingStorageRequest[i]);
                    }
                    else
                    {
                        throw new System.ApplicationException("Exception in assigning storage path and device id while validating request.");
                    }
                }    
            }
            // Persists the updated storage rows; failures along the way surface as exceptions, so
            // the method only ever returns true.
            EvteToCtx.SaveChanges();
            isSuccessful = true;
            return isSuccessful;
        }
        #endregion
        #region Commit

        public override void Commit(bool success)
        {

            // Renumbering must come first because BuildStorageListFromProperties uses the disk
            // number in each property name as a list position.
            CollapseDiskIndexes();
            BuildStorageListFromProperties();
            long sizeDifference = (long)this.storageRequests.Sum(r => r.UsedCapacityInGB);
            var allocationRequest = new AllocateRequest()
                                        {
                                            CpuCount = success ? ReconfigureRequest.RequestedCPU : ReconfigureRequest.InitialCPU,
                                            MemorySize = success ? ReconfigureRequest.RequestedMemoryMB : ReconfigureRequest.InitialMemoryMB,
                                            VirtualMachineID = this.virtualMachineId,
                                            DiskSize = (int)sizeDifference,
                                            GroupID = VirtualMachine.HostReservation.ProvisioningGroup.GroupID,
                                            StorageRequests = storageRequests,
                                            IsCommit = true
                                        };
            try
            {
                Ctx.AllocateReservationRequest(allocationRequest);
            }
            catch (ApplicationException)
            {              
                throw;                
            }
        }
        #endregion
        #region Validate
        public void BuildStorageListFromProperties()
        {
            storageRequests = new List<StorageRequest>();
            // Builds the pattern VirtualMachine\.Disk\d{1,2}, which is unanchored and matches the
            // disk number anywhere in the name.
            var diskRegex = new Regex(string.Format(CultureInfo.InvariantCulture, @"{0}\.{1}\d{{1,2}}", "VirtualMachine", "Disk"));
            List<VirtualMachineProperty> diskSpecifications = PropertyHelpers.FilterPropertiesByName(VirtualMachine, this.Ctx, diskRegex);

            foreach (VirtualMachineProperty disk in diskSpecifications)
            {
                int diskKey = GetDeviceKeyFromPropertyName(disk.PropertyName);
                
                // Adds at most one entry per property, so the disk keys must arrive in order from
                // zero without gaps; e.g. Disk0.Size=20 then Disk1.Size=40 give entries with Index
                // 1 and 2 and capacities 20 and 40.
                if (storageRequests.Count - 1 < diskKey)
                {
                    storageRequests.Add(new StorageRequest()
                                            {
                                                Index = diskKey + 1,
                                                IsDiskStorageRequest = true,
                                            });
                }
                string[] vmPropertyTokens = disk.PropertyName.Split(new char[] { '.' });
                // The text after the last dot picks the field, e.g. VirtualMachine.Disk0.Storage
                // sets PathName; unrecognised suffixes are ignored.
                switch (vmPropertyTokens[vmPropertyTokens.Length - 1])
                {
                    case "Size":
                        // Throws FormatException if the Size value is not an invariant-culture
                        // integer.
                        storageRequests[diskKey].UsedCapacityInGB = int.Parse(disk.PropertyValue, CultureInfo.InvariantCulture);
                        break;
                    case "Storage":
                        storageRequests[diskKey].PathName = disk.PropertyValue;
                        break;
                    case "StorageReservationPolicy":
                        storageRequests[diskKey].Policy = disk.PropertyValue;
                        break;
                    case "StorageReservationPolicyMode":
                        storageRequests[diskKey].Mode = disk.PropertyValue;
                        break;
                    case "ExternalID":
                        storageRequests[diskKey].ExternalDiskID = disk.PropertyValue;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the storage list from resource request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void BuildStorageListFromResourceRequest(ResourceRequest request)
        {
            storageRequests = new List<StorageRequest>();
            Dictionary<string, int> specItemIndexMap = new Dictionary<string, int>();
            foreach (StorageVolume volume in request.StorageVolumes)
            {
                if (volume.ExternalId != null)
                {
                    // Maps each existing volume to its one-based disk index; a repeated ExternalId
                    // throws ArgumentException from Dictionary.Add.
                    specItemIndexMap.Add(volume.ExternalId, StorageOperation.GetDiskIndex(this.VirtualMachine.VirtualMachineProperties, volume.ExternalId) + 1);
                }
            }
            Dictionary<string, int> reconciledIndices = GetReconciledIndices(specItemIndexMap);
            // New volumes are numbered after the highest reconciled index, or from 1 when nothing
            // was reconciled.
            int diskIndex = reconciledIndices.Count > 0 ? reconciledIndices.Values.Max() : 0;
            int volumeIndex = 0;

            foreach (StorageVolume volume in request.StorageVolumes)
            {
                // E.g. reconciled {a:1, b:2} and volumes [a, new, b, new] give indexes 1, 3, 2, 4.
                if (volume.ExternalId == null) // New volume
                {
                    volumeIndex = diskIndex + 1;
                    diskIndex++;
                }
                else
                {
                    // When reconciliation returned entries, every existing ExternalId must be
                    // among them or the lookup throws KeyNotFoundException.
                    volumeIndex = reconciledIndices.Count > 0 ? reconciledIndices[volume.ExternalId] : specItemIndexMap[volume.ExternalId];
                }
                this.storageRequests.Add(new StorageRequest()
                                             {
                                                 ExternalDiskID = volume.ExternalId,
                                                 Index = volumeIndex,
                                                 IsDiskStorageRequest = true,
                                                 Mode = volume.StoragePolicyMode,
                                                 PathName = volume.StoragePath,
                                                 Policy = volume.StoragePolicy,
                                                 UsedCapacityInGB = volume.CapacityInGB
                                             });
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Collapses the missing disk indexes when one of the disk indexes are deleted.
        /// </summary>
        private void CollapseDiskIndexes()
        {

            string propertyPrefix = DiskPropertyPrefix;
            int index = 0;
            int prevIndex = 0;
            // Disk properties are sorted by name so all properties of one disk are adjacent and
            // numbers are reassigned in sorted order.
            List<VirtualMachineProperty> filteredVmpList = VirtualMachine.VirtualMachineProperties.Where(vmp => Regex.IsMatch(vmp.PropertyName, propertyPrefix, RegexOptions.IgnoreCase | RegexOptions.Singleline)).OrderBy(vmp => vmp.PropertyName).ToList();
            foreach (var virtualMachineProperty in filteredVmpList)
            {
                Match indexMatch = Regex.Match(virtualMachineProperty.PropertyName, "\\d{1,2}"); 
                if (indexMatch.Success)
                {
                    int currentIndex = int.Parse(indexMatch.Value, CultureInfo.InvariantCulture);
                    // A new nonzero number advances the compact index; e.g. Disk0, Disk2, Disk3
                    // become Disk0, Disk1, Disk2.
                    if (prevIndex != currentIndex && currentIndex > 0)
                    {
                        prevIndex = int.Parse(indexMatch.Value, CultureInfo.InvariantCulture);
                        index++;
                    }
                    // Every run of one or two digits in the name is replaced, not only the disk
                    // number.
                    virtualMachineProperty.PropertyName = Regex.Replace(virtualMachineProperty.PropertyName,
                                                                        "\\d{1,2}",
                                                                        index.ToString(CultureInfo.InvariantCulture));
                    // Marks the renamed property as updated on Ctx; no SaveChanges is issued here.
                    Ctx.UpdateObject(virtualMachineProperty);
                }
            }
        }

        private int GetNextDiskIndex()
        {
            // Delegates to GetNextIndex with the disk prefix and the Size suffix.
            return GetNextIndex(DiskPropertyPrefix, "Size");
        }
        #endregion
        #region Internal Types

        /// <summary>
        /// This type represents all exceptions that this class throws.
        /// </summary>
        public class StorageOperationException : Exception
        {
            /// <summary>
            /// Initializes a new instance of the StorageOperationException class.
            /// </summary>
            /// <param name="message">The exception message.</param>
            public StorageOperationException(string message)
                : base(message)
            {
            }
        }
        #endregion
    }
}
