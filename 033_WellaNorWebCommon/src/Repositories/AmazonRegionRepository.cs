/*
 * Looks up Amazon regions by integer key, using the inherited GetAll for the query.
 */
using System.Linq;
using WellaNor.AmazonWSModel;

namespace WellaNor.Web.Common.Repositories
{
    public class AmazonRegionRepository : BaseRepository<Region, AmazonWSModelEntities>, IRepository<Region>
    {
        public AmazonRegionRepository(IBusinessSession session) : base(session) { }

        public override Region GetById(object id)
        {
            // Any key that is not a boxed int makes this null, and the method returns null.
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            return GetAll().Filter(r => r.Id == intId.Value).FirstOrDefault();
        }
    }
}
