/*
 * Holds the machine and template for a vSphere clone, plus an optional clone type, snapshot id and
 * snapshot name. The two-argument constructor leaves those three at null, 0 and null, and the
 * five-argument one chains to it before setting them.
 */
using WellaNor.Vrm.Agent.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereCloneRequestData : HypervisorCloneRequestData<VSphereVirtualMachine>
    {
        public string CloneType { get; private set; }
        public int SnapshotId { get; private set; }
        public string SnapshotName { get; private set; }

        public VSphereCloneRequestData(VSphereVirtualMachine machine, VSphereVirtualMachine template)
            : base(machine, template)
        {
        }

        /// <summary>
        /// The constructor chains through this(machine, template), so the base class receives the
        /// machine and template first and the clone-specific values are set afterwards.
        /// </summary>
        public VSphereCloneRequestData(VSphereVirtualMachine machine, VSphereVirtualMachine template, string cloneType,
                                       int cloneSnapshotId, string cloneSnapshotName)
            : this(machine, template)
        {
            this.CloneType = cloneType;
            this.SnapshotId = cloneSnapshotId;
            this.SnapshotName = cloneSnapshotName;
        }
    }
}
