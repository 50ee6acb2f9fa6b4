/*
 * Mounts and unmounts VHD files on a Hyper-V host for the hard disk image contract. Each call
 * opens a new WMI connection with the stored credentials, first endpoint and namespace, then wraps
 * its scope in an image management service. That service is disposed when the call ends, so no
 * connection is kept between calls.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    /// <summary>
    /// Mounts VHD files on the Hyper-V host of the endpoint through its image management service.
    /// </summary>
    public class VhdHardDiskImageServiceProvider : IHardDiskImageFileService
    {
        private readonly HypervisorQueryRequestData _requestData;
        private readonly HyperVHypervisorData _hypervisorData;

        public VhdHardDiskImageServiceProvider(HypervisorQueryRequestData requestData, HyperVHypervisorData hypervisorData)
        {
            _requestData = requestData;
            _hypervisorData = hypervisorData;
        }

        private WmiImageManagementService CreateImageService()
        {
            // Only the first endpoint is used, and an empty endpoint list fails here before any
            // connection is made.
            var managerService = new WmiManagerService(_hypervisorData.Username, _hypervisorData.Password,
                                                       _requestData.ManagementEndpoint.Endpoints[0], _hypervisorData.WmiNamespace);
            return new WmiImageManagementService(managerService.ManagementScope);
        }

        public string Mount(string hardDiskImagePath)
        {
            using (var imageService = CreateImageService())
            {
                return imageService.Mount(hardDiskImagePath);
            }
        }

        public void Unmount(string hardDiskImagePath)
        {
            using (var imageService = CreateImageService())
            {
                imageService.Unmount(hardDiskImagePath);
            }
        }
    }
}
