/*
 * Carries the machine to act on plus the name of the archive datastore; the name is set once at
 * construction and exposed read-only.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereMoveRequestData : ActionRequestData<VSphereVirtualMachine>
    {
        private readonly string archiveDatastoreName;

        public VSphereMoveRequestData(VSphereVirtualMachine machine, string archiveDatastoreName) : base(machine)
        {
            this.archiveDatastoreName = archiveDatastoreName;
        }

        public string ArchiveDatastoreName
        {
            get { return archiveDatastoreName; }
        }
    }
}
