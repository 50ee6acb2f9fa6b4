/*
 * Repository for AppAppearance. GetById accepts only a boxed int and returns null for anything
 * else; otherwise it returns the first entity with that Id from the base GetAll.
 */
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Repositories
{
	public class AppAppearanceRepository : BaseRepository<AppAppearance, ManagementModelEntities>, IRepository<AppAppearance>
	{
		public AppAppearanceRepository(IBusinessSession session)
			: base(session)
		{
		}
		public override AppAppearance GetById (object id)
		{
			int? intId = id as int?;
			if (!intId.HasValue)
				return null;
			return this.GetAll().Filter(a => a.Id == intId.Value).FirstOrDefault();
		}
	}
}
