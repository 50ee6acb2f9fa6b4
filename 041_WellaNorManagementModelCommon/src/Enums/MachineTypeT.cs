namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Specifies on what platform the machine is running 
    /// (local virtual, local physical or remote cloud) 
    /// </summary>
    /// <remarks>
    /// This enum copied from the database. It has to be the same.
    /// </remarks>
    public enum MachineTypeT : byte
    {
        /// <summary>
        /// Virtual machine running on a local host
        /// </summary>
        Virtual = 0,

        /// <summary>
        /// Physical machine plugged into the network
        /// </summary>
        Physical,

        /// <summary>
        /// Virtual machine running on a remote host; accessed over the wide-are network
        /// </summary>
        Cloud,

        /// <summary>
        /// Application service running on a remote host; accessed over the wide-are network
        /// </summary>
        AppService,

        /// <summary>
        /// an application running on one or more virtual machines
        /// </summary>
        vApp,

        /// <summary>
        /// a deployment of appliances 
        /// </summary>
        Deployment,
    };
}
