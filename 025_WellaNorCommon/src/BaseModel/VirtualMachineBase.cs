/*
 * Serializable data contract describing a virtual machine by identifier, name, notes, owner and
 * group. Every property is a plain get and set over a private field, so the object works with both
 * the data contract serializer and binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.BaseModel
{
    [DataContract(Namespace = "http://WellaNor.Common.BaseModel")]
    [Serializable]
    public class VirtualMachineBase
    {
        [DataMember]
        public Guid VirtualMachineID
        {
            get { return _virtualMachineID; }
            set { _virtualMachineID = value; }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        [DataMember]
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        [DataMember]
        public GroupBase Group
        {
            get { return _group; }
            set { _group = value; }
        }

        private Guid _virtualMachineID;
        private string _name;
        private string _notes;
        private string _owner;
        /// <summary>
        /// Starts as a fresh GroupBase, so Group is non-null unless a caller sets it to null, which
        /// Log.InfoLogs relies on when reading Group.GroupID.
        /// </summary>
        private GroupBase _group = new GroupBase();
    }
}
