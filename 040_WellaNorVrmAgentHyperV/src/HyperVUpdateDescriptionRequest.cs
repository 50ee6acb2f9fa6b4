/*
 * Copies the machine's description into the Hyper-V virtual system's notes. It builds settings
 * data for the computer system, sets Notes, and submits the settings to the virtual system service
 * as WMI DTD 2.0 text.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVUpdateDescriptionRequest : HyperVActionRequest<HyperVUpdateDescriptionRequestData>
    {
        public HyperVUpdateDescriptionRequest(HyperVUpdateDescriptionRequestData requestData, HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            using (ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                using (VirtualSystemSettingData vssd = VirtualSystemService.CreateVirtualSystemSettingData(computerSystem))
                {
                    vssd.Notes = RequestData.Machine.Description;

                    // The service receives serialized settings text, so the Notes edit takes
                    // effect only once the object is serialized here.
                    VirtualSystemService.ModifyVirtualSystem(computerSystem,
                        vssd.LateBoundObject.GetText(TextFormat.WmiDtd20));
                }
            }
        }
    }
}
