/*
 * Base for query requests. It connects during construction using the first endpoint of the
 * request's management endpoint, so the service properties work as soon as the object exists.
 */
using System.Management;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;

namespace WellaNor.Vrm.Agent.HyperV
{
    public abstract class HyperVQueryRequest<TRequestData> : HyperVRequest<TRequestData>
        where TRequestData : HypervisorQueryRequestData
    {
        
        protected HyperVQueryRequest(TRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
            LogOn(requestData.ManagementEndpoint.Endpoints[0]);
        }
    }
}
