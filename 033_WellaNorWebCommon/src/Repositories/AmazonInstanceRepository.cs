/*
 * Serves Amazon instances with their elastic IP, load balancers, security groups, availability
 * zone, region and subnet data expanded, and finds one by integer key.
 */
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class AmazonInstanceRepository : BaseRepository<Instance, AmazonWSModelEntities>, IRepository<Instance>
    {
        public AmazonInstanceRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<Instance> GetAll()
        {
            // Each Expand adds a navigation path to the query; First() only steps through a
            // collection so the path can continue into its elements' properties.
            RepositoryServiceQuery<Instance> query = Context.Instances;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(i => i.ElasticIpAddress)
                .Expand(i => i.ElasticLoadBalancerInstanceStates.First().ElasticLoadBalancer)
                .Expand(i => i.SecurityGroups)
                .Expand(i => i.AvailabilityZone.Region.ElasticIpAddresses.First().Instance)
                .Expand(i => i.AvailabilityZone.ElasticLoadBalancers)
                .Expand(i => i.Subnet.AvailabilityZone.Region.ElasticIpAddresses.First().Instance)
                .Expand(i => i.Subnet.ElasticLoadBalancers)
                .Expand(i => i.Subnet.VirtualPrivateCloud);
        }

        public override Instance GetById(object id)
        {
            // A key that is not a boxed int, such as a long 5 or a string "5", gives null here, so
            // the method returns null without querying.
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            return GetAll().Filter(kp => kp.Id == intId.Value).FirstOrDefault();
        }
    }
}
