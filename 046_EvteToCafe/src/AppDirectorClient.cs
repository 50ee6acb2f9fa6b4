using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using WellaNor.Common.Tracking;
using EvteTo.Cafe.ComponentRegistryTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Defines the client used to delegate actions to App Director
    /// </summary>
    [EndpointTypeId("com.evteto.darwin.appd.callback")]
    public class AppDirectorClient : CafeServiceClientBase
    {
        private const string BaseUri = "business-group/";

        /// <summary>
        /// Initializes a new instance of the AppDirectorClient class
        /// </summary>
        /// <param name="factory">A factory for creating pre-configured clients of various types</param>
        /// <param name="endpoint">The endpoint information about this service client</param>
        /// <param name="user">The security access credentials with allowable access to this service</param>
        public AppDirectorClient(
            ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        /// <summary>
        /// Verifies if the business group can be deleted
        /// </summary>
        /// <param name="tenantId"> The ID of the tenant the entitlement belongs to, e.g., vsphere.local </param>
        /// <param name="subtenantId"> The subtenant ID of the entitlement, e.g., a business group ID </param>
        /// <returns>True if the business group can be deleted. False otherwise. </returns>
        public async Task<bool> CanDeleteBusinessGroup(string tenantId, Guid subtenantId)
        {
            try
            {
                // The group is addressed by its Guid alone; tenantId does not appear in the URL.
                Uri requestResource = new Uri(BaseUri + "can-delete-by-external-id/" + subtenantId.ToString(), UriKind.Relative);

                AppDirectorTypes.BooleanResponse response = await this.GetResource<AppDirectorTypes.BooleanResponse>(requestResource);

                // Any exception, including a failed request, ends in HandleAppDirectorException
                // and yields true, so this method returns false only when the service itself
                // answers false.
                return response.Result;
            }
            catch (Exception ex)
            {
                return HandleAppDirectorException(ex, tenantId, subtenantId);
            }
        }

        /// <summary>
        /// Deletes the specified business group, returns true upon success, or any other error if exceptions are thrown
        /// while trying to communicate with App Director.
        /// </summary>
        /// <param name="tenantId"> The ID of the tenant the entitlement belongs to, e.g., vsphere.local </param>
        /// <param name="subtenantId"> The subtenant ID of the entitlement, e.g., a business group ID </param>
        /// <returns>True if the business group can be deleted. False if the process failed in App Director. True as well if
        /// the operation failed for any other reason (App Director being down, timeout waiting for App Director to respond, etc)
        /// in order to allow the group deletion to proceed, working around App Director issues.
        /// </returns>
        public async Task<bool> DeleteBusinessGroup(string tenantId, Guid subtenantId)
        {
            try
            {
                Uri requestResource = new Uri(BaseUri + "delete-by-external-id/" + subtenantId.ToString(), UriKind.Relative);

                // A null response here causes a NullReferenceException on the next line, which the
                // catch turns into true.
                AppDirectorTypes.ResponseResult response = await this.DeleteResource<AppDirectorTypes.ResponseResult>(requestResource);

                if(response.Errors)
                {
                    // false is returned only when the service reports an error; any failure to
                    // reach it yields true.
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return HandleAppDirectorException(ex, tenantId, subtenantId);
            }
        }

        /// <summary>
        /// Logs the exception and returns true so that the business group deletion can proceed
        /// </summary>
        /// <param name="exception">the exception to handle and log</param>
        /// <param name="tenantId">tenant ID to log</param>
        /// <param name="subtenantId">Business Group ID to log</param>
        /// <returns>Always true</returns>
        private static bool HandleAppDirectorException(Exception exception, string tenantId, Guid subtenantId)
        {
            // If App Director isn't available still allow the user to delete the business group.
            Logs.WriteErrorFormatted("Error occurred with communicating with Application Service. Will proceed to delete " +
                "business group {0} from tenant {1}. Exception is: {2}", subtenantId.ToString(), tenantId, exception.ToString());

            // Returning true on every exception lets the business-group deletion go ahead even
            // when the application service is unreachable.
            return true;
        }
    }
}
