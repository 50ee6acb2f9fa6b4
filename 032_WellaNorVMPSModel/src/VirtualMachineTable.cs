/*
 * Mirrors the VirtualMachine database table as a data-contract entity: foreign-key GUIDs, names,
 * state, ownership, lifecycle timestamps and flags. VirtualMachineID and Notes are aliases for the
 * inherited ID and Description and have no DataMember, so they add nothing to the serialized form.
 * Three computed, unserialized properties classify the machine from its workflow state name and
 * its current task.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {
    /// <summary>
    /// The VirtualMachineTable complex type is a direct representation of
    /// the VirtualMachine database table metadata.
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineTable : VrmEntity {

        public VirtualMachineTable() {
            // New instances start with OwnerExists true. When a DataContractSerializer builds the
            // object, neither this constructor nor the _state initializer runs, so both values
            // come from the data.
            OwnerExists = true;
        }

        public Guid VirtualMachineID { get { return ID; } set { ID = value; } }

        public string Notes { get { return Description; } set { Description = value; } }

        [DataMember()]
        public string DnsName { get; set; }

        [DataMember()]
        public Guid TemplateID { get; set; }

        [DataMember()]
        public string TemplateName { get; set; }

        /// <summary>
        /// Whether the virtual machine comes from a managed template or was created from a file level clone image
        /// </summary>
        [DataMember()]
        public bool IsManaged { get; set; }

        [DataMember()]
        public Guid HostID { get; set; }

        /// <summary>
        /// VirtualMachineEx.Reservation also overwrites this with the reservation's group.
        /// </summary>
        [DataMember()]
        public Guid GroupID { get; set; }

        [DataMember()]
        public Guid ResourcePoolID { get; set; }

        [DataMember()]
        public Guid HostReservationID { get; set; }

        /// <summary>
        /// VirtualMachineConfig.StorageReservation sets this together with StoragePath and resets
        /// both when cleared.
        /// </summary>
        [DataMember()]
        public Guid HostStorageReservationID { get; set; }

        [DataMember()]
        public string StoragePath { get; set; }

        /// <summary>
        /// Starts as an empty WorkflowState, but the setter accepts null, which is why the state
        /// checks below test for it.
        /// </summary>
        private WorkflowState _state = new WorkflowState();
        [DataMember()]
        public WorkflowState State {
            get { return _state; }
            set {
                _state = value;
            }
        }

        [DataMember()]
        public string CurrentTask { get; set; }

        [DataMember()]
        public String Owner { get; set; }

        [DataMember()]
        public String Approver { get; set; }

        /// <summary>
        /// An xml string that holds personality information about the guest operating system.
        /// </summary>
        [DataMember()]
        public string PlatformDetails { get; set; }

        [DataMember()]
        public string GuestOS { get; set; }
        /// <summary>
        /// This is a high level runtime generated group headed based on the platform details
        /// </summary>
        [DataMember()]
        public string GuestOSFamily { get; set; }

        [DataMember()]
        public DateTime? Expires { get; set; }

        [DataMember()]
        public Int32 ExpireDays { get; set; }

        [DataMember()]
        public DateTime? CreationTime { get; set; }

        [DataMember()]
        public DateTime? DeletionTime { get; set; }

        [DataMember()]
        public String InitiatorType { get; set; }

        [DataMember()]
        public String LastLoggedOnUser { get; set; }

        [DataMember()]
        public DateTime? LastLoggedOnDate { get; set; }

        [DataMember()]
        public DateTime? LastPowerOnDate { get; set; }

        [DataMember()]
        public DateTime? LastPowerOffDate { get; set; }

        [DataMember()]
        public bool OwnerExists { get; set; }

        [DataMember()]
        public byte BlueprintType { get; set; }

        [DataMember()]
        public bool IsDeleted { get; set; }

        [DataMember()]
        public bool IsMissing { get; set; }

        [DataMember()]
        public bool IsRogue { get; set; }

        [DataMember()]
        public bool IsRunning { get; set; }

        [DataMember()]
        public String FileLevelCloneImageName {
            get; set;
        }

        [DataMember()]
        public bool IsTemplate { get; set; }

        [DataMember()]
        public bool ConnectToVdi { get; set; }

        [DataMember()]
        public Guid PhysicalMachineID { get; set; }

        /// <summary>
        /// VirtualMachineEx.IsMasterMachine reads this together with IsComponent.
        /// </summary>
        [DataMember()]
        public byte MachineType { get; set; }

        [DataMember()]
        public bool IsComponent { get; set; }

        [DataMember()]
        public Guid ParentMachineID { get; set; }

        public bool IsInActiveState {
            get {
                if (State != null) {
                    // Names are compared ordinally and case-sensitively, and a null name matches
                    // no case and gives false. Active and Expired count here alongside On and Off.
                    switch (State.Name) {
                        case "On":
                        case "Off":
                        case "Active":
                        case "Expired":
                            return true;
                    }
                }
                return false;
            }
        }

        public bool IsInLeasedState {
            get {
                if (State != null) {
                    // Ten names count as leased, including transitional ones such as TurningOn and
                    // Rebooting. Unlike the active check, this list does not include Active.
                    switch (State.Name) {
                        case "On":
                        case "Off":
                        case "TurningOn":
                        case "TurningOff":
                        case "Suspending":
                        case "ShuttingDown":
                        case "Rebooting":
                        case "Resetting":
                        case "InstallTools":
                        case "Expired":
                            return true;
                    }
                }
                return false;
            }
        }

        public bool IsInUncollectedState {
            get {
                // Any CurrentTask containing non-whitespace text counts; null, empty or
                // spaces-only text gives false.
                if (!String.IsNullOrWhiteSpace(CurrentTask)) {
                    return true;
                }

                return false;
            }
        }

    }

}
