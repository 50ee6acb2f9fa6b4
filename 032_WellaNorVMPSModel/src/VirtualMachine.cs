using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    /// <summary>
    /// A Virtaul Machine (VM) is a complex data type that contains the attributes 
    /// of a VM.  This entity map directly to the database representation of the 
    /// VirtualMachine Table.  The majority of members of this class are serialized
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachine : VirtualMachineRelName {

        [DataMember()]
        public GroupBase Group {
            get { return _group; }
            set {
                if (value != null) {
                    // A group whose ID is Guid.Empty is ignored, and the current group, ID and
                    // name stay as they are.
                    if (!value.ID.Equals(Guid.Empty)) {
                        // A subclass instance is copied into a plain GroupBase.
                        _group = (value.GetType() != typeof(GroupBase)) ? new GroupBase(value) : value;
                        GroupID = value.ID;
                        GroupName = value.Name;                        
                    }
                } else {
                    _group = null;
                    GroupID = Guid.Empty;
                    GroupName = null;
                }
            }
        }
        /// <summary>
        /// Starts as an empty group rather than null.
        /// </summary>
        private GroupBase _group = new GroupBase();
    }
}
