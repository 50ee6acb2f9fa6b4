/*
 * Request data for template listing; it adds nothing beyond the management endpoint.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetTemplatesRequestData : VSphereGetMachinesRequestData
    {
        public VSphereGetTemplatesRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint) {}
    }
}
