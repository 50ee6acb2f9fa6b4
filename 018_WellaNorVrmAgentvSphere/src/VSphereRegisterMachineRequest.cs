/*
 * Looks up an existing virtual machine by UUID and applies SetMachineProperties to it. When the
 * lookup finds nothing, it throws NullReferenceException with the machine name.
 */
using System;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRegisterMachineRequest : VSphereActionRequest<VSphereRegisterMachineRequestData>
    {
        public VSphereRegisterMachineRequest(VSphereRegisterMachineRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        private void RegisterVirtualMachine()
        {
            var moRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);

            // The explicit check turns a missing machine into an error that names it, before any
            // property is written.
            if (moRef == null)
            {
                throw new NullReferenceException(
                    string.Format("The machine '{0}' cannot be found.", RequestData.Machine.Name));
            }

            SetMachineProperties(moRef);
        }

        protected override void ExecuteImpl()
        {
            RegisterVirtualMachine();
        }
    }
}
