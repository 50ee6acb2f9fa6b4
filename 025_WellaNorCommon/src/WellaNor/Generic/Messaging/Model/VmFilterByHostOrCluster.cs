/*
 * Pairs a data center name with a host or cluster name.
 */
namespace WellaNor.Generic.Messaging.Model
{
    //This model gives us an opportunity to store two identifiers that would get us to VMs.
    public class VmFilterByHostOrCluster
    {
        public string DataCenterName { get; set; } 
        public string HostOrClusterName { get; set; }
    }
}
