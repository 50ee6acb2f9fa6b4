using System.Linq;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal abstract partial class VSphereActionRequest<TRequestData>
    {
        /// <summary>
        /// The names of the datastores the machine's disks go to, apart from the datastore of the
        /// machine's own files, where the machine's folder is made with the machine.
        /// </summary>
        private string[] GetDiskDataStoreNames()
        {
            return RequestData.Machine.Disks
                .Select(d => d.StoragePoolName)
                .Where(n => !string.IsNullOrEmpty(n) && n != RequestData.Machine.DefaultDataStoreName)
                .Distinct()
                .ToArray();
        }

        private ManagedObjectReference GetMachineDatacenterMoRef()
        {
            var parentMoRef = FindMoRefByInventoryPath(RequestData.Machine.ParentIdentity);
            return parentMoRef == null ? null : WalkParentsUntilType(parentMoRef, "Datacenter");
        }

        /// <summary>
        /// Makes the machine's folder on each other datastore its disks go to; vSAN datastores are
        /// left out, as they do not take folders made this way.
        /// </summary>
        protected void CreateMachineDisksFolders()
        {
            var dataStoreNames = GetDiskDataStoreNames();
            if (dataStoreNames.Length == 0)
            {
                return;
            }
            var datacenterMoRef = GetMachineDatacenterMoRef();
            var virtualSanDataStores = GetVirtualSanDataStores(datacenterMoRef);
            foreach (var dataStoreName in dataStoreNames.Where(n => !virtualSanDataStores.Contains(n)))
            {
                CreateDirectory(VirtualMachineConfigSpecCreator.GetCanonicalDataStorePath(
                    VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(dataStoreName), RequestData.Machine.Name), datacenterMoRef);
            }
        }

        /// <summary>
        /// Removes the machine's folders that are left on the other datastores of its disks.
        /// </summary>
        public void DeleteMachineFolders()
        {
            var dataStoreNames = GetDiskDataStoreNames();
            if (dataStoreNames.Length == 0 || string.IsNullOrEmpty(RequestData.Machine.ParentIdentity))
            {
                return;
            }
            var datacenterMoRef = GetMachineDatacenterMoRef();
            foreach (var dataStoreName in dataStoreNames)
            {
                DeleteDirectory(VirtualMachineConfigSpecCreator.GetCanonicalDataStorePath(
                    VirtualMachineConfigSpecCreator.GetCanonicalDataStoreName(dataStoreName), RequestData.Machine.Name), datacenterMoRef);
            }
        }
    }
}
