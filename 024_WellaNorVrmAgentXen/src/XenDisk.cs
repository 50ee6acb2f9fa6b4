/*
 * A Xen disk that adds nothing to the shared Disk type. The empty constructor lets properties be
 * set afterwards.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenDisk : Disk
    {
        public XenDisk()
        { }

        public XenDisk(string name, string description, ulong sizeInBytes,
            DiskMode diskMode, BootableType bootableType)
            : base(name, description, sizeInBytes, diskMode, bootableType)
        {
        }
    }
}
