/*
 * Request data for a NetApp flex-clone create, holding the source template machine and the NetApp
 * service used to resolve paths and clone files. Both are set once in the constructor and exposed
 * read-only.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereFlexCloneRequestData : VSphereCreateRequestData
    {
        private readonly VSphereVirtualMachine template;
        private readonly Agent.vSphere.NetApp.INetAppService netAppService;

        public VSphereFlexCloneRequestData(VSphereVirtualMachine machine, VSphereVirtualMachine template,
            Agent.vSphere.NetApp.INetAppService netAppService)
            : base(machine)
        {
            this.template = template;
            this.netAppService = netAppService;
        }

        public VSphereVirtualMachine Template
        {
            get { return template; }
        }

        public Agent.vSphere.NetApp.INetAppService NetAppService
        {
            get { return netAppService; }
        }
    }
}
