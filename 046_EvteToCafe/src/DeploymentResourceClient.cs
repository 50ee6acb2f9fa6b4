namespace EvteTo.Cafe
{
    using System;
    using System.Globalization;
    using System.Net.Http;
    using System.Threading.Tasks;
    using EvteTo.Cafe.ComponentRegistryTypes;
    using EvteTo.Cafe.DeploymentResourceTypes;

    /// <summary>
    /// Used to communicate with the Resource Manager implementation of /deploymentresources
    /// </summary>
    [EndpointTypeId("com.evteto.csp.component.cafe.composition.api")]
    public class DeploymentResourceClient : CafeServiceClientBase
    {
        /// <summary>
        /// The base URI for the client
        /// </summary>
        private const string BaseUri = "deploymentresources/";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentResourceClient"/> class.
        /// </summary>
        /// <param name="factory">The factory to use to create clients.</param>
        /// <param name="endpoint">The endpoint for this client to use.</param>
        /// <param name="user">The SecurityContext to use for this client</param>
        public DeploymentResourceClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        /// <summary>
        /// Activates a deployment with the CAFE Composition API.
        /// </summary>
        /// <param name="item">The deployment resource to use.</param>
        /// <returns>The <see cref="DeploymentResource"/> returned in the Create Deployment response.</returns>
        public async Task<DeploymentResource> RegisterDeployment(DeploymentResourceRequest item)
        {
            // The URI is relative, so it is resolved against the endpoint's base address; the
            // trailing slash on BaseUri keeps "deploymentresources/" as the last path segment
            // rather than letting it be replaced.
            var uri = new Uri(BaseUri, UriKind.Relative);
            return await this.PostResource<DeploymentResourceRequest, DeploymentResource>(uri, item);
        }

        /// <summary>
        /// Activates a deployment for a specific subtenantId with the CAFE Composition API.
        /// </summary>
        /// <param name="item">The deployment resource to use.</param>
        /// <param name="tenantId">The subtenantId we are using.</param>
        /// <returns>The <see cref="DeploymentResource"/> returned in the Create Deployment response.</returns>
        public async Task<DeploymentResource> RegisterDeployment(DeploymentResourceRequest item, string tenantId)
        {
            // The tenant id is appended as a raw path segment with no escaping, so it must already
            // be URI-safe; a null or empty tenantId yields plain "deploymentresources/", the same
            // target as the single-argument overload.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}{1}", BaseUri, tenantId), UriKind.Relative);
            return await this.PostResource<DeploymentResourceRequest, DeploymentResource>(uri, item);
        }

        /// <summary>
        /// Gets a deployment with the CAFE Composition API.
        /// </summary>
        /// <param name="deploymentId">The ID of the deployment to get.</param>
        /// <returns>The <see cref="DeploymentResource"/> returned in the Get Deployment response.</returns>
        public async Task<DeploymentResource> GetDeployment(Guid deploymentId)
        {
            // Guid.ToString() gives the default hyphenated "D" form, e.g.
            // "deploymentresources/0f8fad5b-d9cb-469f-a165-70867728950e".
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}{1}", BaseUri, deploymentId.ToString()), UriKind.Relative);
            return await this.GetResource<DeploymentResource>(uri);
        }

        /// <summary>
        /// Returns a (possibly enriched) properties object
        /// </summary>
        /// <param name="item">The deployment resource to use.</param>
        /// <param name="tenantId">The tenant id to use.</param>
        /// <returns>Properties object</returns>
        public async Task<DeploymentResource> GetDeploymentProperties(DeploymentResourceRequest item, string tenantId)
        {
            // Same request and path as RegisterDeployment with a tenant, plus dryRun=true, so the
            // service returns the enriched properties; per the summary, this previews instead of
            // registering.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}{1}?dryRun=true", BaseUri, tenantId), UriKind.Relative);
            return await this.PostResource<DeploymentResourceRequest, DeploymentResource>(uri, item);
        }

        /// <summary>
        /// Changes the business group of a deployment.
        /// </summary>
        /// <param name="request">The request for changing the business group.</param>
        /// <returns>A task.</returns>
        public async Task ChangeBusinessGroup(ChangeBusinessGroupRequest request)
        {
            // "subtenants" is a fixed path segment, so the deployment and target group travel only
            // in the request body, not in the URI.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "{0}subtenants", BaseUri), UriKind.Relative);
            // Nothing from the response is read; the returned task only signals completion or
            // failure of the PUT.
            await this.PutResource<ChangeBusinessGroupRequest>(uri, request);
        }
    }
}
