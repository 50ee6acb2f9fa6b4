/*
 * Repository for ElasticLoadBalancer entities. GetById loads one load balancer by int id together
 * with its availability zones, its subnets' availability zones and its listeners.
 */
using WellaNor.Repository;
using WellaNor.Web.Common.Models;
using WellaNor.AmazonWSModel;
using System.Linq;

namespace WellaNor.Web.Common.Repositories
{
    public class AmazonLoadBalancerRepository : BaseRepository<ElasticLoadBalancer, AmazonWSModelEntities>
    {
        public AmazonLoadBalancerRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override ElasticLoadBalancer GetById(object id)
        {
            // Any id that is not an int yields null without a query.
            int? intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }

            return GetAll().Expand(lb => lb.AvailabilityZones).Expand(lb => lb.Subnets.First().AvailabilityZone).Expand(lb => lb.Listeners).Filter(lb => lb.Id == intId.Value).FirstOrDefault();
        }
    }
}
