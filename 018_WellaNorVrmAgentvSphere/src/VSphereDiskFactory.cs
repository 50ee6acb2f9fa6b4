/*
 * Builds vSphere disks from numbered property-bag entries. The base factory fills the common
 * fields first, then CreateDisk adds the datastore cluster name and id, derives the cluster
 * placement from them and sets the virtual disk mode.
 */
using System;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Vrm.Agent.vSphere
{
    public class VSphereDiskFactory : DiskFactory<VSphereDisk>
    {
        private void SetVirtualDiskMode(VSphereDisk disk, int diskNumber)
        {
            // Parsing ignores case, so "Persistent" yields VirtualDiskMode.persistent, while a
            // string naming no member makes Enum.Parse throw ArgumentException.
            Action<string> setModeAction = (s) => { disk.VirtualDiskMode = (VirtualDiskMode) Enum.Parse(typeof (VirtualDiskMode), s, true); };

            ApplyPropertyValueToAction(PropertyBagKeys.FormEvteToDiskModeKey(diskNumber), setModeAction);
        }

        public override VSphereDisk CreateDisk(int diskNumber)
        {
            var d = base.CreateDisk(diskNumber);

            d.DatastoreClusterName = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskStorageClusterNameKey(diskNumber));
            d.DatastoreClusterId = PropertyBagHelper.GetPropertyValue(PropertyBagKeys.FormDiskStorageClusterExtrnalReferenceIdKey(diskNumber));

            // Placement is Automatic when the cluster name equals the storage pool name, otherwise
            // SpecificMember; a blank cluster name leaves placement untouched.
            if (!string.IsNullOrWhiteSpace(d.DatastoreClusterName))
            {
                if (d.DatastoreClusterName == d.StoragePoolName)
                {
                    d.ClusterPlacement = VSphereDisk.ClusterPlacementType.Automatic;
                }
                else
                {
                    d.ClusterPlacement = VSphereDisk.ClusterPlacementType.SpecificMember;
                }
            }

            SetVirtualDiskMode(d, diskNumber);

            return d;
        }

        public VSphereDiskFactory(PropertyBagHelper propertyBagHelper)
            : base(propertyBagHelper)
        {
        }
    }
}
