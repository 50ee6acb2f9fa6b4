/*
 * Reads vCenter server details without changing anything on the server. The data class adds
 * nothing to the endpoint-only base and serves as the request's type argument. The request itself
 * exposes the About fields of the service content held by the base class.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereGetHypervisorRequestData : HypervisorQueryRequestData
    {
        public VSphereGetHypervisorRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }

    /// <summary>
    /// The product, version, licence and instance UUID of the vCenter server, read from its
    /// service content; nothing needs to be executed.
    /// </summary>
    internal class VSphereGetHypervisorRequest : VSphereQueryRequest<VSphereGetHypervisorRequestData>
    {
        public VSphereGetHypervisorRequest(VSphereGetHypervisorRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        /// <summary>
        /// Every public property reads through this getter, so each read goes to the base class's
        /// ServiceContent at the time of the call.
        /// </summary>
        private AboutInfo About
        {
            get { return ServiceContent.about; }
        }

        public string InstanceUuid
        {
            get { return About.instanceUuid; }
        }

        public string ProductName
        {
            get { return About.name; }
        }

        public string Version
        {
            get { return About.version; }
        }

        public string LicenseName
        {
            get { return About.licenseProductName; }
        }

        /// <summary>
        /// Deliberately left empty, because each property reads the service content directly
        /// whenever it is called.
        /// </summary>
        protected override void ExecuteImpl()
        {
        }
    }
}
