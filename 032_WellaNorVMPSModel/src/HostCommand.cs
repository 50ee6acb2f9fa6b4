/*
 * Serializable command record that links a command ID, a workflow type name and a virtual machine
 * ID. Each value is set on its own: unset Guids stay Guid.Empty, WorkflowType stays null, and
 * nothing here checks the string against any known workflow type.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class HostCommand
    {
        private Guid hostCommandID;

        [DataMember]
        public Guid HostCommandID
        {
            get { return this.hostCommandID; }
            set { this.hostCommandID = value; }
        }

        private string workflowType;

        [DataMember]
        public string WorkflowType
        {
            get { return this.workflowType; }
            set { this.workflowType = value; }
        }

        private Guid virtualMachineID;

        [DataMember]
        public Guid VirtualMachineID
        {
            get { return this.virtualMachineID; }
            set { this.virtualMachineID = value; }
        }

    }
}
