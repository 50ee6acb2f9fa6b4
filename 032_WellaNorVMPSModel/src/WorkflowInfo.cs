/*
 * Workflow entity. WorkflowID aliases the inherited ID without its own [DataMember], while
 * AssemblyFQN and BuildTagType are serialized strings.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class WorkflowInfo: VrmEntityWithDescription
    {
        public Guid WorkflowID
        {
            get { return this.ID; }
            set { this.ID = value; }
        }

        [DataMember]
        public string AssemblyFQN { get; set; }

        [DataMember]
        public string BuildTagType { get; set; }
    }
}
