/*
 * Repository for ElasticLoadBalancerInstanceState entities that keeps the base GetAll and looks
 * one up by id. GetById accepts only a boxed int and returns null for any other id type without
 * querying.
 */
using WellaNor.Repository;
using WellaNor.Web.Common.Models;
using WellaNor.AmazonWSModel;
using System.Linq;

namespace WellaNor.Web.Common.Repositories
{
    public class AmazonLoadBalancerInstanceStateRepository : BaseRepository<ElasticLoadBalancerInstanceState, AmazonWSModelEntities>
    {
        public AmazonLoadBalancerInstanceStateRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override ElasticLoadBalancerInstanceState GetById(object id)
        {
            int? intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }

            return GetAll()
                .Filter(i => i.Id == intId.Value)
                .FirstOrDefault();
        }
    }
}
