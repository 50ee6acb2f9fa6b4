/*
 * Repository for Announcement keyed by name. GetById returns null for a null id, and otherwise
 * compares the id's string form with Name and returns the first match.
 */
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Repositories
{
	public class AnnouncementRepository : BaseRepository<Announcement, ManagementModelEntities>, IRepository<Announcement>
	{
		public AnnouncementRepository(IBusinessSession session)
			: base(session)
		{
		}

		public override Announcement GetById(object id)
		{
			if (id == null) return null;
			return GetAll()
				.Filter(a => a.Name == id.ToString())
				.FirstOrDefault();
		}
	}
}
