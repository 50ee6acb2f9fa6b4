/*
 * Serializable request data that hands the VSphereVirtualMachine to delete to its base type.
 */
using System;

namespace WellaNor.Vrm.Agent.vSphere
{
    [Serializable]
    class VSphereDeleteRequestData : HypervisorDeleteRequestData<VSphereVirtualMachine>
    {
        public VSphereDeleteRequestData(VSphereVirtualMachine machine) : base(machine)
        {
        }
    }
}
