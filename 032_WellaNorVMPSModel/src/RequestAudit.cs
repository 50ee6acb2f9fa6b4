using System;
using System.Runtime.Serialization;
using WellaNor.Common.Enums;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class RequestApprover
    {
        public RequestApprover()
        {

        }

        public RequestApprover(string user, int priority)
        {
            this.User = user;
            this.Priority = priority;
        }

        /// <summary>
        /// User Name
        /// </summary>
        [DataMember]
        public string User
        {
            get; set;
        }

        /// <summary>
        /// Flags
        /// </summary>
        [DataMember]
        public long Flags
        {
            get; set;
        }

        /// <summary>
        /// Approval Type 
        /// </summary>
        [DataMember]
        public RequestAuditType ApprovalState
        {
            get;
            set;
        }


        [DataMember]
        public int Priority
        {
            get; set;
        }


        /// <summary>
        /// Returns true if the other object is a RequestApprover with the same user name.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True if both approvers have the same user name.</returns>
        public override bool Equals(object obj)
        {
            var approver = obj as RequestApprover;
            // Both a null argument and one of another type return false.
            if (obj == null || approver == null)
                return false;

            // Equality looks only at User, so an approver with a different priority or state still
            // counts as equal; any hash set keeps one approver per user.
            return string.Equals(User, approver.User);
        }

        /// <summary>
        /// Gets the user name has code
        /// </summary>
        /// <returns>Hash code of the user name, or 0 when it is null.</returns>
        public override int GetHashCode()
        {
            // Consistent with Equals, since it too is based only on User.
            return User != null ? User.GetHashCode() : 0;
        }
    }


    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class RequestAudit : VrmEntityWithDescription
    {
        [DataMember]
        public string User
        {
            get;
            set;
        }

        [DataMember]
        public DateTime? EventDate
        {
            get;
            set;
        }

        [DataMember]
        public Guid RequestID
        {
            get;
            set;
        }

        [DataMember]
        public RequestAuditType AuditType
        {
            get;
            set;
        }

        [DataMember]
        public WorkflowState State
        {
            get { return _state; }
            set { _state = value; }
        }
        /// <summary>
        /// Initialised so that State is not null on a new instance.
        /// </summary>
        private WorkflowState _state = new WorkflowState();
    }
}
