/*
 * Adds the object references behind the machine's foreign keys, plus a visible and a hidden
 * property list. Each reference setter keeps the inherited ID and name fields in step with the
 * object it stores, and clearing a reference resets them to Guid.Empty and null. ReservationEx is
 * a write-only shortcut that sets Reservation, then Host, then Group. GetPropertyHierarchically
 * lets a template's answer take precedence over the machine's own Properties.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineEx : VirtualMachine, IHasProperties {

        /// <summary>
        /// Shared key strings exposed as static read-only fields. Any code that reads or writes
        /// properties with them must use them exactly as written.
        /// </summary>
        public static readonly string HiddenProperty_Reason = "__request_reason";
        public static readonly string HiddenProperty_ApprovalReason = "__request_approval_reason";
        public static readonly string HiddenProperty_Failure = "__last_workitem_error";
        public static readonly string HiddenProperty_VrmApprovalWorkflowResult = "__vrmApprovalWorkflowResult";
        public static readonly string HiddenProperty_ReservationPolicyID = "__reservationPolicyID";

        public static readonly string HiddenProperty_LegacyWorkflowUserProperty = "__Legacy.Workflow.User";

        public static readonly string HiddenProperty_LegacyWorkflowImpersonatingUserProperty = "__Legacy.Workflow.ImpersonatingUser";

        [DataMember]
        public VirtualMachineTemplate Template {
            get { return _template; }
            set {
                if (value != null) {
                    // An instance of a subclass is rebuilt through the
                    // VirtualMachineTemplate(value) constructor, so the field holds exactly the
                    // base type. Any template marks the machine managed; clearing the template
                    // marks it unmanaged.
                    _template = (value.GetType() != typeof(VirtualMachineTemplate)) ? new VirtualMachineTemplate(value) : value;
                    TemplateID = value.ID;
                    TemplateName = value.Name;
                    IsManaged = true;
                } else {
                    _template = null;
                    TemplateID = Guid.Empty;
                    TemplateName = null;
                    IsManaged = false;
                }
            }
        }
        private VirtualMachineTemplate _template;

        [DataMember]
        public HostBase Host {
            get { return _host; }
            set {
                if (value != null) {
                    // Wraps subclasses the same way the template setter does. Note that _host
                    // starts as an empty HostBase, whereas _template starts as null.
                    _host = (value.GetType() != typeof(HostBase)) ? new HostBase(value) : value;
                    HostID = value.ID;
                    HostName = value.HostName;
                } else {
                    _host = null;
                    HostID = Guid.Empty;
                    HostName = null;
                }
            }
        }
        private HostBase _host = new HostBase();

        [DataMember]
        public ResourcePool ResourcePool {
            get { return _resourcePool; }
            set {
                _resourcePool = value;
                // Only the ID is mirrored; no name field is kept for the pool.
                ResourcePoolID = (value != null) ? value.ID : Guid.Empty;
            }
        }
        private ResourcePool _resourcePool;

        [DataMember]
        public HostReservation Reservation {
            get { return _reservation; }
            set {
                if (value != null) {
                    _reservation = (value.GetType() != typeof(HostReservation)) ? new HostReservation(value) : value;
                    HostReservationID = value.ID;
                    ReservationName = value.HostReservationName;
                    // The reservation overrides the machine's GroupID and HostID. The Group object
                    // already held is given the new ID so it does not keep the old one.
                    GroupID = value.GroupID;
                    HostID = value.HostID;
                    if (Group != null) {
                        Group.ID = GroupID;                                 // make sure stale in-memory value updated
                    }
                } else {
                    // Clearing the reservation leaves GroupID and HostID as they were.
                    _reservation = null;
                    HostReservationID = Guid.Empty;
                    ReservationName = null;
                }
            }
        }

        public HostReservationEx ReservationEx {
            set {
                if (value != null) {
                    // Reservation must be set first, because the Host and Group setters then
                    // replace the IDs it copied with those of the objects themselves. The
                    // inherited Group setter ignores a group whose ID is Guid.Empty, which leaves
                    // the previous group in place.
                    this.Reservation = value;
                    this.Host = value.Host;
                    this.Group = value.Group;
                } else {
                    this.Reservation = null;
                    this.Host = null;
                    this.Group = null;
                }
            }
        }
        private HostReservation _reservation;

        [DataMember]
        public PropertyList Properties {
            get { return properties; }
            set {
                properties = value;
            }
        }
        private PropertyList properties = new PropertyList();

        public void AddProperty(NameValue property) {
            properties[property] = property;
        }

        [DataMember]
        public PropertyList HiddenProperties {
            get { return hiddenproperties; }
            set {
                hiddenproperties = value;
            }
        }
        private PropertyList hiddenproperties = new PropertyList();

        [DataMember]
        public bool IsMasterMachine {
            // && binds tighter than ||, so this is true for MachineType 3, or for MachineType 4
            // when the machine is not a component.
            get { return MachineType == 3 || MachineType == 4 && !IsComponent; }
            set { _isMasterMachine = value; }
        }
        private Boolean _isMasterMachine;

        public String GetPropertyHierarchically(VirtualMachineTemplateEx template, String propertyName) {
            if (template == null) {
                // With no template, the machine's own Properties answer directly.
                return Properties[propertyName];
            }

            // The as cast passes null when Group is not a Group instance. A null or empty result
            // from the template falls back to the machine's Properties.
            var value = template.GetPropertyHierarchically(propertyName, Group as Group);
            if (string.IsNullOrEmpty(value)) {
                value = Properties[propertyName];
            }

            return value;
        }
    }

}
