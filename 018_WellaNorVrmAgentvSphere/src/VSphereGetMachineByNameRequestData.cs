/*
 * Adds the exact virtual machine name to look up to the endpoint data of the base machine query.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetMachineByNameRequestData : VSphereGetMachinesRequestData
    {
        public VSphereGetMachineByNameRequestData(ManagementEndpoint managementEndpoint, string name)
            : base(managementEndpoint) { Name = name; }

        public string Name { get; private set; }
    }
}
