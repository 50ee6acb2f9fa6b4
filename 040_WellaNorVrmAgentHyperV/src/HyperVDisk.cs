
/*
 * Hyper-V disk type with no members of its own. The parameterless constructor lets requests fill
 * fields through object initializers.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVDisk : Disk
    {
        public HyperVDisk()
        {
        }

        public HyperVDisk(string name, string description, ulong sizeInBytes, DiskMode diskMode, BootableType bootableType)
            : base(name, description, sizeInBytes, diskMode, bootableType)
        {
            
        }
    }
}
