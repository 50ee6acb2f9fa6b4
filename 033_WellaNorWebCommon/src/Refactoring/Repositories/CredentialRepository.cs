/*
 * Looks up one connection credential by its Guid key through the inherited Context, after the
 * constructor hands the unit of work to the base repository.
 */
using System;
using System.Linq;
using System.Web;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using ManagementModelEntities = WellaNor.ManagementModel.ManagementModelEntities;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    public class CredentialRepository : BaseRepository<ConnectionCredential, ManagementModelEntities>
    {
        public CredentialRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the specified Credential instance by ID from the database.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Credential instance.</returns>
        public override ConnectionCredential GetById(object id)
        {
            // Only a boxed Guid unwraps; a Guid written as a string, another type, or null leaves
            // guidId empty, so the method returns null instead of throwing.
            var guidId = id as Guid?;
            if (!guidId.HasValue)
                return null;
            // FirstOrDefault yields null when no credential row has this ID.
            return Context.ConnectionCredentials.Where(cred => cred.CredentialID == guidId).FirstOrDefault();
        }



    }
}
