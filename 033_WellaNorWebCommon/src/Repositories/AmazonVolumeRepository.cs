/*
 * Serves Amazon block storage volumes with their own availability zone and, through the attached
 * instance, that instance's subnet and its zone, and finds one by integer key.
 */
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class AmazonVolumeRepository : BaseRepository<ElasticBlockStorageVolume, AmazonWSModelEntities>, IRepository<ElasticBlockStorageVolume>
    {
        public AmazonVolumeRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<ElasticBlockStorageVolume> GetAll()
        {
            RepositoryServiceQuery<ElasticBlockStorageVolume> query = Context.ElasticBlockStorageVolumes;
            return ServerBackedCollectionFactory.Create(query)
                .Expand(v => v.Instance.Subnet.AvailabilityZone)
                .Expand(v => v.AvailabilityZone);
        }

        public override ElasticBlockStorageVolume GetById(object id)
        {
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            // Only a boxed int key reaches this filter; any other key returned null above, and no
            // match also gives null.
            return GetAll().Filter(kp => kp.Id == intId.Value).FirstOrDefault();
        }
    }
}
