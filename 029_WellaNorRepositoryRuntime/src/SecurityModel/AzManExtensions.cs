/*
 * Builds an AzMan client context for a user from its string SID, and turns any failure into a
 * Forbidden data service error.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Reflection;

using AZROLESLib;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Az")]
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Az")]
    [CLSCompliant(false)]
    public static class AzManExtensions
    {
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [CLSCompliant(false)]
        public static IAzClientContext CreateClientContext(IAzApplication application, UserIdentity userIdentity)
        {
            try
            {
                // System accounts pass 1 as the second argument and all other users pass 0;
                // userIdentity.Id is passed as the string SID.
                if (userIdentity.IsSystemAccount)
                    return application.InitializeClientContextFromStringSid(userIdentity.Id, 1, Missing.Value);
                else
                    return application.InitializeClientContextFromStringSid(userIdentity.Id, 0, Missing.Value);
            }
            catch (Exception)
            {
                // Any exception, whatever its cause, becomes a Forbidden error that names the user
                // through IdentityIdentifierCache; the original exception is not kept.
                throw RepositoryExceptions.DataServiceException(HttpStatusCode.Forbidden, RuntimeStrings.InvalidUser, IdentityIdentifierCache.LookupName(userIdentity.Id));
            }
        }
    }
}
