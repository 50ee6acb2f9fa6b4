/*
 * Host-name prefix entity. MachinePrefix reads and writes the inherited Name, and HostNamePrefixID
 * reads and writes the inherited ID; only the prefix and the two number settings are serialized
 * under their own names.
 */
using System;

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class HostNamePrefix : VrmEntityBase
    {
        /// <summary>
        /// A declared limit only; no setter in this class checks MachinePrefix against it.
        /// </summary>
        public const int MaxLength = 63;

        public Guid HostNamePrefixID
        {
            get { return this.ID; }
            set { this.ID = value; }
        }

        [DataMember]
        public string MachinePrefix
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        [DataMember]
        public Int32 NextMachineNo { get; set; }

        [DataMember]
        public Int32 MachineNumberLength { get; set; }
    }
}
