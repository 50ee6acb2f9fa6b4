/*
 * Lists templates by reusing the base machine-collection request and narrowing it through
 * IsCollectMachine, which keeps only property sets that IsTemplate accepts. Templates simply
 * exposes the base Machines collection under another name.
 */
using System.Collections.Generic;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetTemplatesRequest : VSphereGetMachinesRequest<VSphereGetTemplatesRequestData>
    {
        public ManagementObjectCollection<VSphereVirtualMachine> Templates { get { return Machines; } }

        protected override bool IsCollectMachine(Dictionary<string, object> properties)
        {
            return IsTemplate(properties);
        }

        public VSphereGetTemplatesRequest(VSphereGetTemplatesRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }
    }
}
