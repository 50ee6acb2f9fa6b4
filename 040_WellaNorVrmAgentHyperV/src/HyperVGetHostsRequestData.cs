/*
 * Query data for HyperVGetHostsRequest, holding only the management endpoint of the host to read.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetHostsRequestData : HypervisorGetHostsRequestData
    {
        public HyperVGetHostsRequestData(ManagementEndpoint managementEndpoint)
            : base(managementEndpoint)
        {
        }
    }
}
