/*
 * Adds display names alongside the machine table's foreign keys. The Host, Group and Reservation
 * setters fill HostName, GroupName and ReservationName as they store each object.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineRelName : VirtualMachineUsage {

        [DataMember()]
        public string HostName { get; set; }

        [DataMember()]
        public string GroupName { get; set; }

        [DataMember()]
        public string ReservationName { get; set; }

        [DataMember()]
        public string NetworkName { get; set; }

        [DataMember()]
        public string VMDiscStoragePath { get; set; }
    }
}
