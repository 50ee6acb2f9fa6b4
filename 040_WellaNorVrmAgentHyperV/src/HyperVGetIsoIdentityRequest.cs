/*
 * Builds an ISO image identity by joining the request's storage pool name and image name as a file
 * path, then runs a WMI file-existence check for that path on the request's management scope. The
 * identity is read through IsoImageIdentity once ExecuteImpl has run.
 */
using System.IO;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetIsoIdentityRequest : HyperVQueryRequest<HyperVGetIsoIdentityRequestData>
    {
        /// <summary>
        /// Stays null until ExecuteImpl assigns the combined path.
        /// </summary>
        private string _isoImageIdentity;

        /// <summary>
        ///     Gets the path to the ISO image.
        /// </summary>
        public string IsoImageIdentity
        {
            get
            {
                return _isoImageIdentity;
            }
        }

        public HyperVGetIsoIdentityRequest(HyperVGetIsoIdentityRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            // Path.Combine("C:\\ISOs", "setup.iso") gives "C:\\ISOs\\setup.iso"; if the image name
            // is already rooted, the pool name is dropped.
            _isoImageIdentity = Path.Combine(RequestData.IsoStoragePoolName, RequestData.IsoImageName);

            var wmiFileManagementService = new WmiFileManagementService(ManagementScope);
            wmiFileManagementService.FileExists(IsoImageIdentity);
        }
    }
}
