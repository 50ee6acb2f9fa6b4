/*
 * Holds a snapshot being created for a machine, with flags and an optional operation id that track
 * snapshot progress.
 */
namespace WellaNor.Web.SelfService.Models {
    using WellaNor.ManagementModel;

    public class NewSnapshotModel {
        public VMSnapshot Snapshot { get; set; }

        public VirtualMachine Machine
        {
            get
            {
                // Null when no snapshot is set.
                return (this.Snapshot == null) ? null : this.Snapshot.VirtualMachine;
            }
        }

        public bool IsSnapshotOperationInProgress { get; set; }

        public bool IsCreateOperationInProgress { get; set; }

        public int? CreateSnapshotOperationId { get; set; }
    }
}
