/*
 * Links one virtual machine ID to a child workflow ID. Both are plain serialized Guids that
 * default to Guid.Empty, and nothing here checks that either refers to an existing record.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class WorkflowMapping
    {
        private Guid virtualMachineID;


        [DataMember]
        public Guid VirtualMachineID
        {
            get { return this.virtualMachineID; }
            set { this.virtualMachineID = value; }
        }

        private Guid childWorkflowID;

        [DataMember]
        public Guid ChildWorkflowID
        {
            get { return this.childWorkflowID; }
            set { this.childWorkflowID = value; }
        }

    }
}
