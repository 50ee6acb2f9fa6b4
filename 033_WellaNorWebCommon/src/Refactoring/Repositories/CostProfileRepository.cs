/*
 * Repository for CostProfile entities; GetById filters CostProfiles by CostProfileID and returns
 * the first match or null.
 */
using System;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    public class CostProfileRepository : BaseRepository<CostProfile, ManagementModelEntities>, IRepository<CostProfile>
    {
        /// <inheritdoc />
        public CostProfileRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <inheritdoc />
        public override CostProfile GetById(object id)
        {
            Guid? costProfileId = id as Guid?;
            // A null id, or one that is not a Guid, returns null before the context is used.
            if (!costProfileId.HasValue)
                return null;

            return Context.CostProfiles.Where(cp => cp.CostProfileID == costProfileId && true).FirstOrDefault();
        }
    }
}
