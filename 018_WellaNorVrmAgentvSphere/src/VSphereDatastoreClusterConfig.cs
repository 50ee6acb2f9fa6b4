using System.Collections.Generic;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// What a machine's placement asks of one datastore cluster: the disks to place on it, and
    /// whether storage DRS must leave the machine where it is put.
    /// </summary>
    internal class VSphereDatastoreClusterConfig
    {
        private readonly List<PodDiskLocator> diskLocators = new List<PodDiskLocator>();

        public List<PodDiskLocator> DiskLocators
        {
            get { return diskLocators; }
        }

        public bool FreezeVm { get; set; }
    }
}
