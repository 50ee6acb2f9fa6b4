/*
 * Builds the view data for managing a machine's snapshots. It reads the snapshot list from the
 * wrapped machine's virtual machine. When Machine is assigned, it works out an expiry cut-off from
 * the machine's "Snapshot.Policy.AgeLimit" property. Callers pick a snapshot by setting
 * SelectedSnapshotId and test age with IsSnapshotExpired, so Machine must be set before either one
 * gives a useful answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.SelfService.Models
{
    public class ManageSnapshotsModel
    {
        private BaseMachine machine;
        /// <summary>
        /// Null when no machine or virtual machine is attached, so callers must check it before
        /// enumerating.
        /// </summary>
        public IEnumerable<VMSnapshot> Snapshots
        {
            get 
            {
                if (Machine == null || Machine.VirtualMachine == null)
                {
                    return null;
                }
                return Machine.VirtualMachine.VMSnapshots;
            }
        }
        public IEnumerable<VMSnapshot> RootSnapshots
        {
            get 
            { 
                // Root snapshots are the ones with no parent; the result is copied into a list on
                // each read.
                return Snapshots.Where(s => s.Parent == null).ToList(); 
            }
        }
        public VMSnapshot CurrentSnapshot
        {
            get
            {
                // Only a snapshot whose flag equals true counts as current; null if none does.
                return Snapshots.FirstOrDefault(s => s.IsCurrentSnapshot == true);
            }
        }
        public BaseMachine Machine
        {
            get
            {
                return machine;
            }
            set
            {
                // The cut-off is recomputed only when a different machine reference is assigned,
                // and it is measured from DateTime.Now at that moment.
                if (machine != value)
                {
                    machine = value;
                    DateTime snapshotAgeLimit = DateTime.MinValue;
                    if (machine != null && Machine != null && Machine.VirtualMachine != null && Machine.VirtualMachine.VirtualMachineProperties != null) // machine being reloaded clears properties
                    {
                        var prop = Machine.VirtualMachine.VirtualMachineProperties.Where(vmtp => vmtp.PropertyName == "Snapshot.Policy.AgeLimit").FirstOrDefault();
                        if (prop != null)
                        {
                            int days;
                            bool convert = int.TryParse(prop.PropertyValue, out days);
                            if (convert)
                            {
                                // For example, an AgeLimit of "30" sets the cut-off to 30 days
                                // before assignment time. A missing or non-numeric value leaves
                                // DateTime.MinValue, so no snapshot counts as expired.
                                snapshotAgeLimit = DateTime.Now.AddDays(-1 * days);
                            }
                        }
                    }
                    SnapshotAgeLimit = snapshotAgeLimit;
                }
            }
        }
        public DateTime SnapshotAgeLimit { get; set; }
        public int SelectedSnapshotId { get; set; }
        public VMSnapshot SelectedSnapshot
        {
            get
            {
                if (Snapshots == null)
                {
                    return null;
                }
                else
                {
                    // Gives null when no snapshot has the selected Id, including the default Id of
                    // 0 if no snapshot uses it.
                    return Snapshots.FirstOrDefault(s => s.Id == SelectedSnapshotId);
                }
            }
        }
        public bool IsSnapshotOperationInProgress { get; set; }

        public bool IsSnapshotExpired(VMSnapshot snapshot)
        {
            // Strictly earlier than the cut-off. A snapshot created exactly at the limit is not
            // expired.
            return snapshot.CreatedDatetime < SnapshotAgeLimit;
        }
    }
}
