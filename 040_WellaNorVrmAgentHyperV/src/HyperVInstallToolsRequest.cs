/*
 * Mounts a guest tools ISO into the target machine's DVD drive. The ISO path is the request's
 * IsoImageIdentity when that is set. Otherwise a CIMV2 WMI connection is opened to the first
 * endpoint of the machine's management endpoint, using the hypervisor credentials, and
 * "vmguest.iso" is joined to the host's system directory.
 */
using System.IO;

using WellaNor.Vrm.Agent.HyperV;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVInstallToolsRequest : HyperVActionRequest<HyperVInstallToolsRequestData>
    {
        private const string HyperVToolsIsoImageName = "vmguest.iso";

        public HyperVInstallToolsRequest(HyperVInstallToolsRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        private string GetHyperVToolsIsoImagePath()
        {
            if (!string.IsNullOrEmpty(RequestData.IsoImageIdentity))
            {
                return RequestData.IsoImageIdentity;
            }

            // Only Endpoints[0] is used, so an empty endpoint list throws before anything is
            // mounted.
            var wmiManager = new WmiManagerService(GenericData.Username, GenericData.Password, RequestData.Machine.ManagementEndpoint.Endpoints[0], WmiNamespaces.CommonInformationModel);
            using (var operatingSystem = new OperatingSystem0(wmiManager.CreateWmiObject(WmiClasses.OperatingSystem, string.Empty)))
            {
                // A SystemDirectory of "C:\\Windows\\system32" gives
                // "C:\\Windows\\system32\\vmguest.iso".
                return Path.Combine(operatingSystem.SystemDirectory, HyperVToolsIsoImageName);
            }
        }

        protected override void ExecuteImpl()
        {
            using (var computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                // The ISO path is resolved inside the using block, so the computer system object
                // is disposed even if that lookup throws.
                ImageService.MountIsoImageIntoDvdDrive(computerSystem, GetHyperVToolsIsoImagePath());
            }
        }
    }
}
