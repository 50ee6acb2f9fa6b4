/*
 * Repository for CostProfile keyed by Guid. GetById returns null unless the id is a boxed Guid,
 * and otherwise returns the first profile whose CostProfileID matches.
 */
using System;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Repositories
{
	public class CostProfileRepository : BaseRepository<CostProfile, ManagementModelEntities>, IRepository<CostProfile>
	{
		public CostProfileRepository(IBusinessSession session)
			: base(session)
		{
		}

		public override CostProfile GetById(object id)
		{
			Guid? guidId = id as Guid?;

			if (!guidId.HasValue)
				return null;

			return GetAll().Filter(c => c.CostProfileID == guidId.Value).FirstOrDefault();
		}
	}
}
