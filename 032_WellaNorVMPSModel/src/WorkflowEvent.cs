/*
 * Named workflow event with a flag for user-raised events. It implements IEquatable, so
 * EqualityComparer<WorkflowEvent>.Default uses its Equals.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class WorkflowEvent: IEquatable<WorkflowEvent>
    {
        private string name;

        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private bool userEvent;
        [DataMember]
        public bool UserEvent 
        {
            get { return this.userEvent; }
            set { this.userEvent = value; }
        }

        /// <summary>
        /// Hashes the name only. Equal events share a name, so equal objects still hash alike. A
        /// null name throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return this.name.GetHashCode();
        }

        public bool Equals(WorkflowEvent other)
        {
            // Compares the name, then the flag. A null other or a null Name throws
            // NullReferenceException.
            return Name.Equals(other.Name) && UserEvent == other.UserEvent;
        }
    }
}
