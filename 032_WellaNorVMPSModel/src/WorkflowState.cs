/*
 * Workflow state keyed by its name: Name reads and writes the inherited string ID, and Events
 * lists the events tied to the state.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using WellaNor.Common.BaseModel;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class WorkflowState: BaseEntity<string>
    {
        public WorkflowState()
        {
            // DataContractSerializer skips constructors, so a payload without Events leaves it
            // null.
            Events = new List<WorkflowEvent>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Events exists before Name is set.
        /// </summary>
        public WorkflowState(string name)
            : this()
        {
            this.Name = name;
        }

        public string Name
        {
            get { return ID; }
            set{ ID = value;}
        }

        [DataMember]
        public List<WorkflowEvent> Events { get; set; }
    }
}
