/*
 * The shared request record: type, requesting user, dates, the virtual machine, template, group
 * and host involved, approvers, workflow states, last audit action and free-form properties. The
 * collections and states are created by field initializers. A data contract serializer runs
 * neither constructors nor initializers, so on a received Request they exist only if the message
 * carried them. LeaseExtension only presets the type, and LeaseUpdate is a separate small message
 * about a request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WellaNor.Common;
using WellaNor.Common.Enums;


namespace WellaNor.VMPS.Model
{
    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class Request : VrmEntityWithDescription, IHasProperties
    {
        // This is required to be backward compatible
        public Guid RequestID
        {
            // Maps straight onto ID; it is not a data member, so it adds nothing to the serialized
            // form.
            get
            {
                return this.ID;
            }
            set
            {
                this.ID = value;
            }
        }

        [DataMember]
        public RequestType Type { get; set; }
        [DataMember]
        public string User { get; set; }
        
        [DataMember]
        public DateTime? RequestDate { get; set; }
        
        [DataMember]
        public DateTime? CompletionDate { get; set; }
        [DataMember]
        public Guid VirtualMachineID { get; set; }
        [DataMember]
        public Guid VirtualMachineTemplateID { get; set; }
        [DataMember]
        public Guid GroupID { get; set; }
        [DataMember]
        public string GroupName { get; set; }
        [DataMember]
        public Guid HostID { get; set; }
        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// The setter replaces the whole list, and Approver works on whatever list is here.
        /// </summary>
        [DataMember]
        public List<RequestApprover> Approvers
        {
            get
            {
                return _approvers;
            }
            set
            {
                _approvers = value;
            }
        }

        [DataMember]
        public decimal? Cost { get; set; }

        /// <summary>
        /// Name of the user that approved the request
        /// </summary>
        public string Approver
        {
            // Returns the first approver's User, or null when there are no approvers.
            get
            {
                if (_approvers.Count > 0)
                {
                    return (_approvers[0].User);
                }
                else
                {
                    return (null);
                }
            }
            set
            {
                // Replaces the first entry, or adds one if the list is empty. For example, [A,B]
                // set to C becomes [C,B]. Not serialized on its own; it travels through Approvers.
                RequestApprover reqApprover = new RequestApprover(value, 0);
                if (_approvers.Count > 0)
                {
                    _approvers[0] = reqApprover;
                }
                else
                {
                    _approvers.Add(reqApprover);
                }
            }
        }

        [DataMember]
        /// <summary>
        /// Human readable reason for the request
        /// </summary>
        public string Reason { get; set; }
        [DataMember]
        /// <summary>
        /// Intended to be stored as an internal formatted list for searching,
        /// though creating this format would be specific to any remote store
        /// </summary>
        public string ReasonFilter { get; set; }

        [DataMember]
        /// <summary>
        /// Reasons that compose the reason field
        /// </summary>
        public ulong ReasonFlags { get; set; }

        /// <summary>
        /// Reads and writes the inherited Name, so setting either changes both. GenericRequest
        /// takes its Name from this.
        /// </summary>
        [DataMember]
        /// <summary>
        /// Cached virtual machine name from the request manager.
        /// It seems messy to store this in the core Request class
        /// </summary>
        public string VirtualMachineName { get { return Name; } set { Name = value; } }
        /// <summary>
        /// This and VirtualMachineFlags have no DataMember, so they are lost when the request is
        /// serialized.
        /// </summary>
        public DateTime? VirtualMachineExpiryDate { get; set; }
        public long VirtualMachineFlags { get; set; }

        /// <summary>
        /// Starts as a new WorkflowState on construction, so it is not null unless assigned null.
        /// </summary>
        [DataMember]
        public WorkflowState VirtualMachineState
        {
            get
            {
                return _virtualMachineState;
            }
            set
            {
                _virtualMachineState = value;
            }
        }

        [DataMember]
        public WorkflowState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        [DataMember]
        public Guid WorkflowID { get; set; }
        [DataMember]
        public string WorkflowName { get; set; }

        [DataMember]
        public RequestAuditType LastActionType { get; set; }
        [DataMember]
        public string LastActionState { get; set; }
        [DataMember]
        public string LastActionUser { get; set; }
        [DataMember]
        public DateTime? LastActionDate { get; set; }

        [DataMember]
        public PropertyList Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
            }
        }

        /// <summary>
        /// Stores through PropertyList's indexer, using the NameValue as both key and value.
        /// Whether an existing entry is replaced depends on that indexer.
        /// </summary>
        public void AddProperty(NameValue property)
        {
            _properties[property] = property;
        }

        /// <summary>
        /// These initial values exist only for objects built with a constructor, not for
        /// deserialized ones.
        /// </summary>
        List<RequestApprover> _approvers = new List<RequestApprover>();
        WorkflowState _virtualMachineState = new WorkflowState();
        WorkflowState _state = new WorkflowState();
        PropertyList _properties = new PropertyList();

    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class LeaseExtension : Request
    {
        /// <summary>
        /// Only runs on construction. A deserialized LeaseExtension takes Type from the message,
        /// because Type is a data member.
        /// </summary>
        public LeaseExtension()
        {
            Type = RequestType.ExtendLease;
        }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class LeaseUpdate
    {
        /// <summary>
        /// A plain message, not an entity, naming the request it refers to.
        /// </summary>
        [DataMember]
        public Guid RequestID { get; set; }
        [DataMember]
        public DateTime? RequestDate { get; set; }
        [DataMember]
        public string Information { get; set; }
    }

}
