/*
 * Looks up one host storage reservation policy by its Guid key through the inherited Context,
 * after the constructor hands the unit of work to the base repository; a key of any other type
 * returns null.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using ManagementModelEntities = WellaNor.ManagementModel.ManagementModelEntities;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class StorageReservationPolicyRepository : BaseRepository<HostStorageReservationPolicy, ManagementModelEntities>
    {
        public StorageReservationPolicyRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the specified policy by ID from the database.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>HostStorageReservationPolicy instance.</returns>
        public override HostStorageReservationPolicy GetById(object id)
        {
            // A boxed Guid unwraps; a string such as a Guid's text, an int such as 42, or null
            // leaves guidId empty instead of throwing.
            var guidId = id as Guid?;
            if (!guidId.HasValue)
                return null;
            // FirstOrDefault returns null when no policy has this ID.
            return Context.HostStorageReservationPolicies.Where(cp => cp.HostStorageReservationPolicyID == guidId).FirstOrDefault();
        }
    }
}
