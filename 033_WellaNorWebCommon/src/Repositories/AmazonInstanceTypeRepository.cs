/*
 * Repository for InstanceType that uses the base GetAll. GetById returns null for an id that is
 * not an int, and otherwise returns the first instance type whose Id matches.
 */
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Repositories
{
	public class AmazonInstanceTypeRepository : BaseRepository<InstanceType, AmazonWSModelEntities>, IRepository<InstanceType>
	{
		public AmazonInstanceTypeRepository(IBusinessSession session)
			: base(session)
		{
		}

		public override InstanceType GetById(object id)
		{
			int? intId = id as int?;
			if (!intId.HasValue)
				return null;

			return GetAll().Filter(kp => kp.Id == intId.Value).FirstOrDefault();
		}
	}
}
