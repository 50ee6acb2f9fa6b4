/*
 * Removes an existing virtual machine. It binds the machine's ComputerSystem from its identity,
 * deletes the attached hard disk images and removes its network interfaces. It then destroys the
 * virtual system.
 */
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVDeleteRequest : HyperVActionRequest<HyperVDeleteRequestData>
    {
        public HyperVDeleteRequest(HyperVDeleteRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            using (WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                // Disks and interfaces are removed while the system still exists, before
                // DestroyVirtualSystem runs.
                ImageService.DeleteAllHardDiskImagesAttachedToVirtualMachine(computerSystem);
                VirtualNetworkService.DeleteAllInterfacesAttachedToVirtualMachine(computerSystem);
                VirtualSystemService.DestroyVirtualSystem(computerSystem);
            }
        }
    }
}
