using System;

namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// Specifies different license tokens to be monitored during provisioning a machine.
    /// </summary>
    [Flags]
    public enum LicenseUnits
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies number of virtual managed sockets.
        /// </summary>
        VirtualSockets = 1,

        /// <summary>
        /// Specifies number of managed machine users.
        /// </summary>
        MachineUsers = 2,

        /// <summary>
        /// Specifies number of physical managed sockets.
        /// </summary>
        PhysicalSockets = 4,

        /// <summary>
        /// Specifies average managed cloud machines.
        /// </summary>
        CloudMachinesAverage = 8,

        /// <summary>
        /// Specifies average managed physical machines.
        /// </summary>
        PhysicalMachinesAverage = 16,

        /// <summary>
        /// Specifies average virtual desktop machines.
        /// </summary>
        VirtualDesktopsAverage = 32,

        /// <summary>
        /// Specifies average virtual server machines.
        /// </summary>
        VirtualServersAverage = 64,

        /// <summary>
        /// Specifies number of managed machines with server purpose. 
        /// </summary>
        ServerMachinesAverage = 128,

        /// <summary>
        /// Specifies number of managed machines with workstation purpose.
        /// </summary>
        WorkstationMachinesAverage = 256
    }
}
