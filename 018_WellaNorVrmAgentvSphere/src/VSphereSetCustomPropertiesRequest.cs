/*
 * Writes each entry of the machine's CustomProperties, key and value, to the vSphere virtual
 * machine found by UUID. Each entry gets its own SetVirtualMachineCustomField call.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereSetCustomPropertiesRequest : VSphereActionRequest<VSphereSetCustomPropertiesRequestData>
    {
        public VSphereSetCustomPropertiesRequest(VSphereSetCustomPropertiesRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        protected override void ExecuteImpl()
        {
            var moRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            // An empty collection makes no calls, and entries are written in enumeration order.
            foreach (var property in RequestData.Machine.CustomProperties)
            {
                SetVirtualMachineCustomField(moRef, property.Key, property.Value);
            }
        }
    }
}
