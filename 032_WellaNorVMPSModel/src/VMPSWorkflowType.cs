/*
 * Serializable descriptor of a workflow type. It holds the file the type comes from, its
 * namespace, short name, full name and full class name, three tag strings and a model Guid. Each
 * value is stored as given. FullName and FullClassName are not built from NameSpace and Name, so
 * callers must keep them consistent.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class VMPSWorkflowType
    {
        /// <summary>
        /// Several backing fields differ from their property names (_namespace, the _vmps tags,
        /// ModeliD). Data contract member names come from the properties, so renaming a field
        /// leaves the wire format unchanged, while renaming a property changes it.
        /// </summary>
        private string filename;
        private string _namespace;
        private string name;
        private string fullName;
        private string _vmpsBuildTypeTag;
        private string _vmpsMachineTypeTag;
        private string _vmpsPlatformTypeTag;
        private string fullClassName;
        private Guid ModeliD;

        [DataMember]
        public string Filename
        {
            get { return this.filename; }
            set { this.filename = value; }
        }

        [DataMember]
        public string NameSpace
        {
            get { return this._namespace; }
            set { this._namespace = value; }
        }

        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [DataMember]
        public string FullName
        {
            get { return this.fullName; }
            set { this.fullName = value; }
        }

        [DataMember]
        public string BuildTypeTag
        {
            get { return this._vmpsBuildTypeTag; }
            set { this._vmpsBuildTypeTag = value; }
        }

        [DataMember]
        public string MachineTypeTag
        {
            get { return this._vmpsMachineTypeTag; }
            set { this._vmpsMachineTypeTag = value; }
        }

        [DataMember]
        public string PlatformTypeTag
        {
            get { return this._vmpsPlatformTypeTag; }
            set { this._vmpsPlatformTypeTag = value; }
        }

        [DataMember]
        public string FullClassName
        {
            get { return this.fullClassName; }
            set { this.fullClassName = value; }
        }

        /// <summary>
        /// Stays Guid.Empty unless it is set.
        /// </summary>
        [DataMember]
        public Guid ModelID
        {
            get { return this.ModeliD; }
            set { this.ModeliD = value; }
        }
    }

}
