using System;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Base request data for all requests
    /// </summary>
    [Serializable]
    internal class VSphereGetMachinesRequestData : HypervisorGetMachinesRequestData
    {
        /// <summary>
        /// Base data for the vSphere machine enumeration requests; it adds nothing beyond the
        /// management endpoint.
        /// </summary>
        public VSphereGetMachinesRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }
}
