/*
 * Ejects media from a machine's DVD drives. It lists the ISO images attached to the bound
 * ComputerSystem, unmounts each from its drive and disposes its setting object.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVEjectCDRequest : HyperVActionRequest<HyperVEjectCDRequestData>
    {
        public HyperVEjectCDRequest(HyperVEjectCDRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }
        protected override void ExecuteImpl()
        {
            using (WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                // An empty array means nothing is mounted, and the loop then does nothing.
                WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ResourceAllocationSettingData[] ResourceAllocationSettingDataArray = ImageService.EnumerateIsoDiskImagesAttachedToVirtualMachine(computerSystem);
                foreach(WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION.ResourceAllocationSettingData ResourceAllocationSettingData in ResourceAllocationSettingDataArray)
                {
                    ImageService.UnmountIsoImageFromDvdDrive(computerSystem, ResourceAllocationSettingData);
                    // Each setting object is disposed right after its own unmount, while the
                    // ComputerSystem stays open for the next one.
                    ResourceAllocationSettingData.Dispose();
                }
            }
        }
    }
}
