/*
 * Repository for Image entities. GetAll wraps the Images query and expands the availability zones
 * of each image's first region, and GetById filters that expanded query by integer Id.
 */
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Services;
using System.Security.Principal;

namespace WellaNor.Web.Common.Repositories
{
	public class AmazonImageRepository : BaseRepository<Image, AmazonWSModelEntities>, IRepository<Image>
	{
		public AmazonImageRepository(IBusinessSession session)
			: base(session)
		{
		}

		public override Models.IServerBackedCollection<Image> GetAll()
		{
			RepositoryServiceQuery<Image> rsq = Context.Images;

			return Models.ServerBackedCollectionFactory.Create(rsq).Expand(im => im.Regions.First().AvailabilityZones);
		}

		public override Image GetById(object id)
		{
			// Any id that is not a boxed int, including null, returns null without running a
			// query.
			int? intId = id as int?;
			if (!intId.HasValue)
				return null;

			return GetAll()
				.Filter(img => img.Id == intId.Value)
				.FirstOrDefault();
		}
	}
}
