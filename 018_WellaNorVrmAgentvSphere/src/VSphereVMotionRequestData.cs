/*
 * Carries the parameters of a VMotion request: target cluster ID, target datastore ID and name,
 * and whether the target is a storage DRS cluster. All of them are set once in the constructor.
 */
using WellaNor.Vrm.Agent.Common.Model;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class VSphereVMotionRequestData : ActionRequestData<VSphereVirtualMachine>
  {
    public VSphereVMotionRequestData(VSphereVirtualMachine machine, string targetClusterID, string targetDatastoreID, string targetDatastoreName, bool isSdrsCluster) : base(machine)
    {
      TargetDatastoreID = targetDatastoreID;
      TargetClusterID = targetClusterID;
      TargetDatastoreName = targetDatastoreName;
      IsSdrsCluster = isSdrsCluster;
    }

    public string TargetDatastoreName { get; private set; }
    public string TargetDatastoreID { get; private set; }
    public string TargetClusterID { get; private set; }
    /// <summary>
    /// VSphereVMotionRequest compares TargetDatastoreID with the machine's datastore cluster ID
    /// only when this flag is true.
    /// </summary>
    public bool IsSdrsCluster { get; private set; }
  }
}
