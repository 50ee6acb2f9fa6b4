/*
 * Carries a workflow id and a WorkItemResponse alongside an exception message. Custom
 * serialization keeps both fields: GetObjectData writes them under fixed names, and the protected
 * constructor reads them back under the same names.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace WellaNor.Common.WorkItems
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.Common.WorkItems")]
    public class WorkItemResponseException : Exception
    {
        private WorkItemResponse _workItemResponse;
        private Guid _workflowID;

        public Guid WorkflowID
        {
            get { return _workflowID; }
            set { _workflowID = value; }
        }

        public WorkItemResponse WorkItemResponse
        {
            get { return _workItemResponse; }
            set { _workItemResponse = value; }
        }

        public WorkItemResponseException(Guid workflowID, WorkItemResponse workItemResponse, string message)
            : base(message)
        {
            _workflowID = workflowID;
            _workItemResponse = workItemResponse;
        }

        protected WorkItemResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // These names must match those written in GetObjectData; a missing entry makes
            // GetValue throw SerializationException.
            _workItemResponse = (WorkItemResponse)info.GetValue("_workItemResponse", typeof(WorkItemResponse));
            _workflowID = (Guid)info.GetValue("_workflowID", typeof(Guid));
        }

        /// <summary>
        /// LinkDemand limits direct callers to code holding SerializationFormatter permission;
        /// base.GetObjectData adds Exception's own fields, such as the message.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_workItemResponse", _workItemResponse);
            info.AddValue("_workflowID", _workflowID);

            base.GetObjectData(info, context);
        }
    }
}
