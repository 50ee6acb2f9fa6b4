using System;
using System.Linq;
using WellaNor.Common.WorkItems;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    public class VSphereDisk : Disk
    {
        private const int IdeControllerStartingId = 200;
        private const int ScsiControllerStartingId = 1000;

        /// <summary>
        /// Builds a label of the form "TYPE (controller:unit)". A controller key of 1001 with unit
        /// 3 gives "SCSI (1:3)", and a key of 201 with unit 0 gives "IDE (1:0)".
        /// </summary>
        internal static string GetDiskDeviceID(VirtualDisk disk, string machineName)
        {
            int controllerId = -1;
            int unitNumber = disk.unitNumber;
            string controllerType = "Unknown";

            // Every key below the SCSI base counts as IDE. A key under 200 would therefore give a
            // negative IDE controller number.
            if (disk.controllerKey < ScsiControllerStartingId)
            {
                controllerType = "IDE";
                controllerId = disk.controllerKey - IdeControllerStartingId;
            }
            else
            {
                controllerType = "SCSI";
                controllerId = disk.controllerKey - ScsiControllerStartingId;
            }

            // Now that we have our controller type, id, and unit, we can create the final string
            return string.Format("{0} ({1}:{2})", controllerType, controllerId, unitNumber);
        }

        internal VirtualDiskMode VirtualDiskMode
        {
            get { return _virtualDiskMode; }
            set
            {
                _virtualDiskMode = value;
            }
        }

        /// <summary>
        /// Disks are persistent unless the request bag names another mode.
        /// </summary>
        private VirtualDiskMode _virtualDiskMode = VirtualDiskMode.persistent;

        public enum ClusterPlacementType : int
        {
            None = 0,
            Automatic = 1,
            SpecificMember = 2
        }

        public VSphereDisk()
            : base()
        {
        }

        public VSphereDisk(string name, string description, ulong size, DiskMode mode, BootableType bootable)
            : base(name, description, size, mode, bootable)
        {
        }

        private ClusterPlacementType _clusterMembership;

        public static string GetDataStoreFromFullyQualifiedPath(string filename)
        {
            // Null comes back only when the path has neither "[" at the start nor "]" anywhere.
            if (!filename.StartsWith("[") && !filename.Contains("]"))
            {
                return null;
            }

            // The second argument to Substring is a length, not an end index. For "[ds1]
            // vm/vm.vmdk" it takes 4 characters from index 1, giving "ds1". That only holds when
            // "[" is at index 0.
            return filename.Substring(filename.IndexOf("[") + 1, filename.IndexOf("]") - 1);
        }


        public string DatastoreClusterId { get; set; }
        public string DatastoreClusterName { get; set; }

        public ClusterPlacementType ClusterPlacement
        {
            get { return _clusterMembership; }
            set { _clusterMembership = value; }
        }


        /// <summary>
        /// This is the locator used on a vSphere 6.0 create and reconfigure spec
        /// when moving/migrating a disk to a different datastore. This is not a true 
        /// place field. This needs to happen along with the place. 
        /// </summary>
        public PodDiskLocator SdrsDiskLocator { get; set; }
    }
}
