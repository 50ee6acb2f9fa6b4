/*
 * Repository for KeyPair that loads each pair with its Region expanded. Add queues the pair and
 * links it to its region through Regions. Update attaches the item if needed, then marks it
 * changed. Delete only sets IsBeingDeleted and goes through Update rather than removing the
 * entity.
 */
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Repositories
{
	public class AmazonKeyPairRepository : BaseRepository<KeyPair, AmazonWSModelEntities>, IRepository<KeyPair>
	{
		public AmazonKeyPairRepository(IBusinessSession session)
			: base(session)
		{
		}

		public override Models.IServerBackedCollection<KeyPair> GetAll()
		{
			RepositoryServiceQuery<KeyPair> rsq = Context.KeyPairs;

			return Models.ServerBackedCollectionFactory.Create(rsq)
				.Expand(k => k.Region);
		}

		public override KeyPair GetById(object id)
		{
			int? intId = id as int?;
			if (!intId.HasValue)
				return null;

			return GetAll().Expand(kp => kp.Region).Filter(kp => kp.Id == intId.Value).FirstOrDefault();
		}

		public override void Add(KeyPair item)
		{
			Context.AddToKeyPairs(item);
			UpdateLink(item, kp => kp.Region, item.Region, "Regions", true);
		}

		public override void Update(KeyPair item)
		{
			Context.AttachIfNeeded("KeyPairs", item);
			Context.UpdateObject(item);
		}

		public override void Delete(KeyPair item)
		{
			item.IsBeingDeleted = true;
			Update(item);
		}
	}
}
