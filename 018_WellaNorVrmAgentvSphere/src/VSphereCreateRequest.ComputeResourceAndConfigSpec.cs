using System;
using System.Linq;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal partial class VSphereCreateRequest<TRequestData>
    {
        /// <summary>
        /// The compute resource of the machine's parent (cluster or host), looked up once and then
        /// reused.
        /// </summary>
        protected ManagedObjectReference GetComputeResourceMoRef()
        {
            if (computeResourceMoRef == null)
            {
                var parentMoRef = FindMoRefByInventoryPath(RequestData.Machine.ParentIdentity);
                if (parentMoRef == null)
                {
                    var errorMessage = string.Format(Resource.CannotFindComputeResource, RequestData.Machine.ParentIdentity);
                    throw new NullReferenceException(errorMessage);
                }
                computeResourceMoRef = GetComputeResourceMoRef(parentMoRef);
            }
            return computeResourceMoRef;
        }

        /// <summary>
        /// The new machine's configuration: processors, memory, disks, CD-ROM (booting from it while
        /// an image is inserted), network cards, the datastore of its files, hardware version and
        /// guest attributes.
        /// </summary>
        protected virtual VirtualMachineConfigSpec CreateVirtualMachineConfigSpec(ConfigTarget configTarget)
        {
            var creator = new VirtualMachineConfigSpecCreator(RequestData.Machine, configTarget, this);
            creator.CreateDevices(GetDefaultDevices());
            creator.SetVirtualMachineConfigFileDataStore();
            creator.SetVirtualMachineVersion();
            creator.SetGuestAttributes();
            if (RequestData.Machine.CdRoms.Any(c => c.IsCdInserted))
            {
                creator.SetBootCdromOnly();
            }
            return creator.VirtualMachineConfigSpec;
        }
    }
}
