using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Represents a physical interface on a virtual machine
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class VirtualMachineNic : VrmEntity
    {
        /// <summary>
        /// Backing field, so that assigning Network can keep NetworkID in step.
        /// </summary>
        private HostNic network;

        public VirtualMachineNic() {}

        /// <summary>
        /// Order goes through its property and Network goes through its setter, so NetworkID is
        /// filled from the network passed in.
        /// </summary>
        public VirtualMachineNic(int order, HostNic network)
        {
            Order = order;
            Network = network;
        }

        /// <summary>
        /// 0 based index of desired order
        /// </summary>
        [DataMember]
        public int Order { get; set; }

        /// <summary>
        /// Identifier of the associated HostNic; set whenever <see cref="Network"/> is assigned a non-null value.
        /// </summary>
        [DataMember]
        public Guid NetworkID { get; set; }


        [DataMember]
        public Guid VirtualMachineID { get; set; }

        /// <summary>
        /// The HostNic this interface is attached to. Assigning a non-null value also updates <see cref="NetworkID"/>.
        /// </summary>
        [DataMember]
        public HostNic Network
        {
            get
            {
                return this.network;
            }
            // Assigning null clears the network but leaves NetworkID at its previous value, so the
            // two can disagree.
            set
            {
                this.network = value;
                if (null != this.network)
                {
                    // Copies the ID at assignment time only; a later change to the network's ID is
                    // not reflected here.
                    this.NetworkID = this.network.ID;
                }
            }
        }

        [DataMember]
        public string MacAddress { get; set; }
    }
}
