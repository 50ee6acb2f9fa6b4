using System.Collections.Generic;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// A datastore cluster (storage pod): its member datastores are its children, and storage DRS
    /// settings apply to the cluster and per machine.
    /// </summary>
    public class DatastoreCluster : StoragePool
    {
        public DatastoreCluster(string name, string description)
            : base(name, description)
        {
            StoragePoolType = StoragePoolType.StorageCluster;
            VmDrsInfo = new Dictionary<string, StorageDrsVmConfigInfo>();
        }

        /// <summary>The automation level machines get unless set for themselves.</summary>
        public string DefaultVmBehavior { get; set; }

        /// <summary>Storage DRS settings of single machines, by the machine's reference value.</summary>
        public Dictionary<string, StorageDrsVmConfigInfo> VmDrsInfo { get; set; }
    }
}
