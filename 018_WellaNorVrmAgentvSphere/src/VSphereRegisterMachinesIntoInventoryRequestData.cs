/*
 * Extends single-machine registration data with a map from .vmx file name, matched against the
 * first file of each datastore search result, to the name the registered machine receives.
 */
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRegisterMachinesIntoInventoryRequestData : VSphereRegisterMachineRequestData
    {
        private readonly Dictionary<string, string> nameToVmxFileNameMap;

        public Dictionary<string, string> NameToVmxFileNameMap
        {
            get { return nameToVmxFileNameMap; }
        }

        public VSphereRegisterMachinesIntoInventoryRequestData(VSphereVirtualMachine machine, Dictionary<string, string> nameToVmxFileNameMap) : base(machine)
        {
            this.nameToVmxFileNameMap = nameToVmxFileNameMap;
        }
    }
}
