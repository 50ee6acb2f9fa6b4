/*
 * Flat serializable record about one virtual machine and the host reservation it sits in. It
 * carries the VM's name and state name, the reservation's usage totals and sizes, its quota, name,
 * memory and enabled flag. Every property is a [DataMember] backed by a private field with no
 * logic, so the serializer writes each one under its property name. Any value can be set on its
 * own, and nothing checks that usage fits within the reservation sizes.
 */
using System;

using System.Runtime.Serialization;
using WellaNor.Common.Enums;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PowerOnInfo
    {
        private Guid virtualMachineID;

        [DataMember]
        public Guid VirtualMachineID
        {
            get { return this.virtualMachineID; }
            set { this.virtualMachineID = value; }
        }

        private Guid hostReservationID;

        [DataMember]
        public Guid HostReservationID
        {
            get { return this.hostReservationID; }
            set { this.hostReservationID = value; }
        }

        private string virtualMachineName;

        [DataMember]
        public string VirtualMachineName
        {
            get { return this.virtualMachineName; }
            set { this.virtualMachineName = value; }
        }

        private string virtualMachineStateName;

        [DataMember]
        public string VirtualMachineStateName
        {
            get { return this.virtualMachineStateName; }
            set { this.virtualMachineStateName = value; }
        }

        /// <summary>
        /// ResTotalDiskUsage is long while ResTotalMemoryUsage and ResTotalVMCount are int, so a
        /// memory total above int.MaxValue cannot be held here.
        /// </summary>
        private long resTotalDiskUsage;

        [DataMember]
        public long ResTotalDiskUsage
        {
            get { return this.resTotalDiskUsage; }
            set { this.resTotalDiskUsage = value; }
        }

        private int resTotalMemoryUsage;
        [DataMember]
        public int ResTotalMemoryUsage
        {
            get { return this.resTotalMemoryUsage; }
            set { this.resTotalMemoryUsage = value; }
        }

        private int resTotalVMCount;
        [DataMember]
        public int ResTotalVMCount
        {
            get { return this.resTotalVMCount; }
            set { this.resTotalVMCount = value; }
        }

        /// <summary>
        /// Int64 and long are the same type, so the two reservation sizes match ResTotalDiskUsage
        /// in range.
        /// </summary>
        private Int64 reservationDiskSize;
        [DataMember]
        public Int64 ReservationDiskSize
        {
            get { return this.reservationDiskSize; }
            set { this.reservationDiskSize = value; }
        }

        private Int64 reservationMemorySize;
        [DataMember]
        public Int64 ReservationMemorySize
        {
            get { return this.reservationMemorySize; }
            set { this.reservationMemorySize = value; }
        }


        /// <summary>
        /// The field is declared Int32 and exposed as int; these are the same type.
        /// </summary>
        private Int32 virtualMachineQuota;
        [DataMember]
        public int VirtualMachineQuota
        {
            get { return this.virtualMachineQuota; }
            set { this.virtualMachineQuota = value; }
        }
        
        /// <summary>
        /// Name carried alongside HostReservationID; nothing in this class ties the two together.
        /// </summary>
        private string hostReservationName;
        [DataMember]
        public string HostReservationName
        {
            get { return this.hostReservationName; }
            set { this.hostReservationName = value; }
        }

        private int memory;
        [DataMember]
        public int Memory
        {
            get { return this.memory; }
            set { this.memory = value; }
        }

        /// <summary>
        /// bool defaults to false, so Enabled reads false until it is set.
        /// </summary>
        private bool enabled;
        [DataMember]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
    }
}
