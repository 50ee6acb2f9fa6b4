/*
 * Turns flat per-disk custom properties into GenericStorageVolume lists for new machine requests
 * and existing machines, and builds an Amazon machine's volume list from stored block storage
 * volumes. The two property-based extractors walk disk indexes from 0 upward. For each disk they
 * pull its prefixed properties out of the shared collection and read the known keys, then strip
 * the prefix so the rest become the volume's custom properties. Extraction mutates its input:
 * matched properties are removed from the source collection and renamed. The Amazon path instead
 * queries a repository through a session from the injected factory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Web;
using WellaNor.AmazonWSModel;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    public class StorageVolumeService : IStorageVolumeService
    {
        public StorageVolumeService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        /// <summary>
        /// Source of business sessions; only the Amazon extraction uses it.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        #region IStorageVolumeService Implementation

        /// <summary>
        /// Sets Volumes to an empty list for physical machines, or when multi-storage is off or
        /// there are no properties, and otherwise to one volume per consecutive disk index. For any
        /// other machine type it leaves Volumes untouched.
        /// </summary>
        public void ExtractVolumesForNewRequest(MachineRequest machineRequest)
        {
            if (machineRequest.MachineType == WellaNor.Common.Enums.MachineType.Physical)
            {
                machineRequest.Volumes = new List<GenericStorageVolume>();
                return;
            }

            if (machineRequest.MachineType != WellaNor.Common.Enums.MachineType.Virtual &&
                machineRequest.MachineType != (WellaNor.Common.Enums.MachineType)VirtualMachineType.DesktopVirtual) return;

            var disks = new List<GenericStorageVolume>();
            var properties = machineRequest.MachineRequestProperties;
            var templateInterfaceType = machineRequest.VirtualMachineTemplate.InterfaceTypeId;

            if (!machineRequest.IsMultiStorageSupported || properties == null)
            {
                machineRequest.Volumes = disks;
                return;
            }

            //default system drive
            var diskId = 0;

            while (true)
            {
                // Runtime properties (IsRuntime true) are excluded, so they stay in the request's
                // property collection and never become volume data.
                var diskProperties =
                    GetStorageProperties(properties, diskId)
                        .Where(p => p.IsRuntime != true)
                        .ToList();

                // Remove properties that we've extracted from the request
                diskProperties.ForEach(p => properties.Remove(p));

                var diskSize = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskSizeKey(diskId)).ToInt() ?? 0;
                var diskIsClone = string.Equals(FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskIsCloneKey(diskId)), "true", StringComparison.OrdinalIgnoreCase);

                // A zero size on disk 0 means the request has no explicit system disk size, so it
                // comes from the template and clone status is inferred. vSphere counts as a clone
                // when __clonefrom is present; Scvmm counts when __clonefrom or __vhd is present.
                if (diskSize == 0)
                {
                    if (diskId > 0)
                    {
                        break;
                    }

                    diskSize = (int)machineRequest.VirtualMachineTemplate.DiskSize0GB.GetValueOrDefault();

                    // These lookups search the remaining request properties, not the disk's own,
                    // because the disk's properties were already removed from the collection.
                    var cloneFrom = FindPropertyValue(properties, "__clonefrom");
                    var vhdLocation = FindPropertyValue(properties, "__vhd");

                    diskIsClone = templateInterfaceType == "vSphere" && cloneFrom != null ||
                                  templateInterfaceType == "Scvmm" && (cloneFrom != null || vhdLocation != null);
                }

                var diskLetter = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskLetterKey(diskId));
                var diskLabel = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskLabelKey(diskId));
                var storagePolicy = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskStorageReservationPolicyKey(diskId));

                // Each new volume gets a fresh GUID id and uses its requested size as the minimum,
                // and none of them can be deleted.
                var volume = new GenericStorageVolume
                {
                    Id = Guid.NewGuid().ToString(),
                    Name = diskId.ToString(CultureInfo.CurrentCulture),
                    Size = diskSize,
                    MinSize = diskSize,
                    Device = diskLetter,
                    Label = diskLabel,
                    StoragePolicy = storagePolicy,
                    IsClone = diskIsClone,
                    IsNotDeleteable = true
                };
                // This must run after every FindPropertyValue call above, because
                // GetStorageCustomProperties renames the properties by stripping the disk prefix
                // and the full keys would no longer match.
                GetStorageCustomProperties(diskProperties, diskId).ForEach(p => volume.CustomProperties.Add(p));
                disks.Add(volume);

                diskId++;
            }

            machineRequest.Volumes = disks;
        }

        /// <summary>
        /// Works like the request variant but over a machine's editable properties, and leaves
        /// Volumes unset when there are none. Scanning stops at the first index whose size property
        /// does not parse as an int: TryParse then yields 0, so the inner check always breaks.
        /// </summary>
        public void ExtractVolumesForMachine(BaseMachine machine)
        {
            var disks = new List<GenericStorageVolume>();
            var properties = machine.EditableCustomProperties;

            if (properties == null) return;

            // Assume system drive is first
            var diskId = 0;

            while (true)
            {
                var diskProperties = GetStorageProperties(properties, diskId);

                // Remove properties that we've extracted from the machine
                diskProperties.ForEach(p => properties.Remove(p));

                var diskSize = 0;
                var diskSizeProperty = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskSizeKey(diskId));
                var diskExternalId = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskExternalIDKey(diskId));
                var diskExists = int.TryParse(diskSizeProperty, out diskSize);

                if (!diskExists)
                {
                    if (diskSize == 0 || string.IsNullOrEmpty(diskExternalId))
                        break;
                }

                var diskDevice = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskLetterKey(diskId));
                var diskLabel = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskLabelKey(diskId));
                var diskDeviceId = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskDeviceIDKey(diskId));
                // vApp disks all take the machine's storage path and are neither deletable nor
                // resizable. For other machine types only disk 0 is undeletable.
                var diskStoragePath = machine.MachineType == Resources.Enums.MachineType_vApp
                    ? machine.StoragePath
                    : FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskStorageKey(diskId));
                var diskStoragePolicy = FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskStorageReservationPolicyKey(diskId));
                var diskIsClone = string.Equals(FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskIsCloneKey(diskId)), "true", StringComparison.OrdinalIgnoreCase);
                var diskIsNotDeleteable = machine.MachineType == Resources.Enums.MachineType_vApp || diskId == 0;
                // isDiskFixed is true when the property is not "true". Size is therefore read-only
                // exactly when that property equals "true" (case-insensitive) or the machine is a
                // vApp.
                var isDiskFixed = !string.Equals(FindPropertyValue(diskProperties, ReconfigurePropertyBag.FormDiskIsFixedKey(diskId)), "true", StringComparison.OrdinalIgnoreCase);
                var diskIsSizeReadOnly = machine.MachineType == Resources.Enums.MachineType_vApp || !isDiskFixed;

                // Existing disks keep their external id as Id, and their current size doubles as
                // MinSize.
                var volume = new GenericStorageVolume
                {
                    Id = diskExternalId,
                    Name = diskId.ToString(CultureInfo.CurrentCulture),
                    Description = null,
                    Device = diskDevice,
                    IsDirty = false,
                    IsNew = false,
                    IsSizeReadOnly = diskIsSizeReadOnly,
                    Label = diskLabel,
                    Location = null,
                    MinSize = diskSize,
                    Owner = null,
                    Size = diskSize,
                    StoragePath = diskStoragePath,
                    StoragePolicy = diskStoragePolicy,
                    ToBeDeleted = false,
                    VolumeId = diskDeviceId,
                    IsNotDeleteable = diskIsNotDeleteable,
                    IsClone = diskIsClone
                };

                GetStorageCustomProperties(diskProperties, diskId).ForEach(p => volume.CustomProperties.Add(p));
                disks.Add(volume);

                diskId++;
            }
            machine.Volumes = disks;
        }

        /// <summary>
        /// Builds volumes only when both the machine and its instance are non-null; otherwise
        /// Volumes is left as it was.
        /// </summary>
        public void ExtractVolumesForAmazonMachine(AmazonCloudMachine amazonMachine)
        {
            var disks = new List<GenericStorageVolume>();

            if (amazonMachine != null && amazonMachine.AmazonInstance != null)
            {
                var amazonInstance = amazonMachine.AmazonInstance;
                var session = SessionFactory.CreateSession();
                // Candidates are the volumes attached to this instance, plus "available" volumes
                // owned by the current web user, whose name is read from HttpContext.Current.
                var query = session.GetRepository<ElasticBlockStorageVolume>().GetAll()
                    .Filter(v =>
                            (v.Status == "available" &&
                             v.DcacOwner == HttpContext.Current.User.Identity.Name) ||
                            (v.Instance.Id == amazonInstance.Id))
                    .ToList();

                foreach (var volume in query)
                {
                    // Volumes that are already attached start marked ToBeAttached. Every Amazon
                    // volume gets a read-only size.
                    var isCurrentlyAttached = volume.Instance != null && volume.Instance.Id == amazonInstance.Id;
                    // An attached volume's zone comes from its instance's subnet; otherwise the
                    // volume's own zone is used.
                    var availabilityZone = volume.Instance != null && volume.Instance.Subnet != null
                            ? volume.Instance.Subnet.AvailabilityZone
                            : volume.AvailabilityZone;
                    var diskSize = Convert.ToDecimal(volume.Size, CultureInfo.CurrentCulture);

                    var gsVolume = new GenericStorageVolume()
                    {
                        Id = volume.Id.ToString(CultureInfo.CurrentCulture),
                        Description = volume.Description,
                        Device = volume.DeviceName,
                        IsCurrentlyAttached = isCurrentlyAttached,
                        IsDirty = false,
                        IsNew = false,
                        IsSizeReadOnly = true,
                        Label = string.Empty,
                        Location = availabilityZone.Name,
                        MinSize = diskSize,
                        Name = volume.Name,
                        Owner = volume.DcacOwner,
                        Size = diskSize,
                        ToBeAttached = isCurrentlyAttached,
                        ToBeDeleted = false,
                        VolumeId = volume.AmazonEbsVolumeId
                    };

                    disks.Add(gsVolume);
                }

                amazonMachine.Volumes = disks;
            }

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns every property belonging to disk id, using a case-insensitive prefix match
        /// against the disk's device key with an empty suffix.
        /// </summary>
        private static List<EditableCustomProperty> GetStorageProperties(IEnumerable<EditableCustomProperty> properties, int id)
        {
            var prefix = ReconfigurePropertyBag.FormDiskDeviceKey(string.Empty, id);
            return properties.Where(p => p.PropertyName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Mutates the passed properties: each PropertyName loses the disk prefix, then names
        /// listed in CommonConstants.ReservedStorageVolumeProperties are dropped. ToList forces the
        /// renaming to happen immediately.
        /// </summary>
        private static List<EditableCustomProperty> GetStorageCustomProperties(IEnumerable<EditableCustomProperty> storageProperties, int id)
        {
            var prefix = ReconfigurePropertyBag.FormDiskDeviceKey(string.Empty, id);

            return storageProperties
                .Select(
                    p =>
                    {
                        p.PropertyName = p.PropertyName.Substring(prefix.Length);
                        return p;
                    })
                .Where(p => !CommonConstants.ReservedStorageVolumeProperties.Contains(p.PropertyName))
                .ToList();
        }

        /// <summary>
        /// Returns the value of the first property whose name matches case-insensitively, or null
        /// when none matches.
        /// </summary>
        private static string FindPropertyValue(IEnumerable<EditableCustomProperty> properties, string propertyName)
        {
            var result = properties.FirstOrDefault(p => string.Equals(propertyName, p.PropertyName, StringComparison.OrdinalIgnoreCase));

            return result == null ? null : result.PropertyValue;
        }

        #endregion
    }
}
