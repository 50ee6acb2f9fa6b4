using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using EvteTo.Cafe.ComponentRegistryTypes;

namespace EvteTo.Cafe.Approval
{
    /// <summary>
    /// Defines the Approval Client that interacts with the Approval API.
    /// </summary>
    [EndpointTypeId("com.evteto.csp.core.cafe.approvals.api")]
    public class ApprovalClient : CafeServiceClientBase
    {
        /// <summary>
        /// The trailing slash keeps this path a directory when query strings are appended to it or
        /// it is resolved against the base.
        /// </summary>
        private const string BaseUriString = "policies/";

        /// <summary>
        /// Initializes a new instance of the ApprovalClient class
        /// </summary>
        /// <param name="factory">A factory for creating pre-configured clients of various types</param>
        /// <param name="endpoint">The destination endpoint for which to create the client</param>
        /// <param name="user">The security context containing the credentials with which
        /// to service requests</param>
        public ApprovalClient(
            ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        /// <summary>
        /// Updates an approval policy.
        /// </summary>
        /// 
        /// <param name="approvalPolicy">The approval policy to create.</param>
        public void UpdateOrCreateApprovalPolicy(ApprovalPolicy approvalPolicy)
        {
            Uri resource = new Uri(BaseUriString, UriKind.Relative);

            // This blocks until the request completes; a failure surfaces as an
            // AggregateException.
            UpdateOrCreateResource(resource, approvalPolicy).Wait();
        }

        /// <summary>
        /// Gets an enumerable of approval policies.
        /// </summary>
        /// 
        /// <returns>A list of approval policies.</returns>
        public IEnumerable<ApprovalPolicy> ListApprovalPolicies()
        {
            // Asking for int.MaxValue as the limit tries to get every policy in one page. For
            // example, this produces "policies/?limit=2147483647".
            string queryString = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", BaseUriString, "?limit=", int.MaxValue);

            Uri resource = new Uri(queryString, UriKind.Relative);

            // With GetResourceOrDefault, a missing result can come back as null, and the next line
            // would then throw a NullReferenceException.
            var approvalPolicies = GetResourceOrDefault<GenericRestClient.GenericServiceResponse<ApprovalPolicy>>(resource).Result;

            return approvalPolicies.Content;
        }
    }
}
