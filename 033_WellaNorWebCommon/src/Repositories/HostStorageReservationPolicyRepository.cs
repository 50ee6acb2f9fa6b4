/*
 * Finds host storage reservation policies by Guid key, overriding the base GetById so any non-Guid
 * id returns null.
 */
using System;
using System.Linq;
using System.Web;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;
using WellaNor.ManagementModel;
namespace WellaNor.Web.Common.Repositories
{
    public class HostStorageReservationPolicyRepository : BaseRepository<HostStorageReservationPolicy, ManagementModelEntities>
    {
        public HostStorageReservationPolicyRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override HostStorageReservationPolicy GetById(object id)
        {
            // The as cast yields no value for null or non-Guid ids.
            Guid? guidId = id as Guid?;
            if (!guidId.HasValue)
                return null;

            // Null when no policy matches.
            return GetAll().Filter(c => c.HostStorageReservationPolicyID == guidId.Value).FirstOrDefault();
        }

    }
}
