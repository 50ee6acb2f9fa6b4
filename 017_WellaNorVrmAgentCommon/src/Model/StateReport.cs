/*
 * Defines the serializable payload of a virtual machine state report: a host or cluster name plus
 * a list of per-machine entries. Each StateReportInstance holds one machine's name, location,
 * identifier, resource figures, power state and two flags. Both classes only store values; no
 * property checks or derives anything.
 */
using System;
using System.Collections.Generic;


namespace WellaNor.Vrm.Agent.Common.Model
{
    [Serializable]
    public class StateReport
    {
        /// <summary>
        /// Not initialized, so the list is null until a caller assigns one.
        /// </summary>
        private List<StateReportInstance> stateList;
        public  List<StateReportInstance> VirtualMachineStateReportList
        {
            get { return stateList; }
            set {stateList = value;}
        }

        private string hostOrClusterName;

        public string HostOrClusterName
        {
            get { return hostOrClusterName; }
            set { hostOrClusterName = value; }
        }
    }

    [Serializable]
    public class StateReportInstance
    {
        private string virtualMachineName;

        public string VirtualMachineName
        {
            get { return virtualMachineName; }
            set { virtualMachineName = value; }
        }

        private string physicalMachine;

        public string PhysicalMachineLocation
        {
            get { return physicalMachine; }
            set { physicalMachine = value; }
        }

        /// <summary>
        /// Set on its own; assigning PhysicalMachineLocation does not change this flag.
        /// </summary>
        private bool setPhysicalMachineSpecified;

        public bool SetPhysicalMachineSpecified
        {
            get { return setPhysicalMachineSpecified; }
            set { setPhysicalMachineSpecified = value; }
        }

        /// <summary>
        /// Defaults to Guid.Empty when never assigned.
        /// </summary>
        private Guid vmuuid;

        public Guid VirtualMachineUUID
        {
            get { return vmuuid; }
            set { vmuuid = value; }
        }

        /// <summary>
        /// Rogue and Missing are independent flags, both false by default; nothing here stops both
        /// being true.
        /// </summary>
        private bool isRogue;

        public bool Rogue
        {
            get { return isRogue; }
            set { isRogue = value; }
        }

        private bool isMissing;

        public bool Missing
        {
            get { return isMissing; }
            set { isMissing = value; }
        }

        private string resourcepool;

        public string ResourcePool
        {
            get { return resourcepool; }
            set { resourcepool = value; }
        }

        /// <summary>
        /// Memory, CPUCount and TotalDiskSpace default to zero; TotalDiskSpace is a long while the
        /// other two are int.
        /// </summary>
        private int memory;

        public int Memory
        {
            get { return memory; }
            set { memory = value; }
        }

        private int cpuCount;

        public int CPUCount
        {
            get { return cpuCount; }
            set { cpuCount = value; }
        }

        private long diskSpace;

        public long TotalDiskSpace
        {
            get { return diskSpace; }
            set { diskSpace = value; }
        }

        private PowerState powerState;

        public PowerState PowerState
        {
            get { return powerState; }
            set { powerState = value; }
        }
    }
}
