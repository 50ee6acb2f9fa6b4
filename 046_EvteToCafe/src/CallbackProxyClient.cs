using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvteTo.Cafe.CallbackProxyTypes;
using EvteTo.Cafe.GenericRestClient;
using EvteTo.Cafe.ServiceCatalogTypes;
using Newtonsoft.Json.Linq;
using EvteTo.Cafe.DeploymentResourceTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Callback to proxy provider's endpoint service client.
    /// </summary>
    [EndpointTypeId("com.evteto.csp.component.raldavik.proxy.provider.api")]
    public class CallbackProxyClient : CafeServiceClientBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CallbackProxyClient"/> class.
        /// </summary>
        /// <param name="factory">Client service factory.</param>
        /// <param name="endpoint">Service endpoint.</param>
        /// <param name="user">User context.</param>
        public CallbackProxyClient(ICafeServiceClientFactory factory, ComponentRegistryTypes.Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        /// <summary>
        /// Registers Raldavik service.
        /// </summary>
        /// <param name="raldavikServiceId">Raldavik service id to be registered.</param>
        /// <returns>True - if operation succeeded, otherwise - false.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Raldavik")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "raldavik")]
        public Task<bool> RegisterRaldavikService(Guid raldavikServiceId)
        {
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}", raldavikServiceId), UriKind.Relative);
            return this.PostResource(relativeUri);
        }

        /// <summary>
        /// Registers Raldavik service.
        /// </summary>
        /// <param name="raldavikServiceId">Raldavik service id to be registered.</param>
        /// <returns>The task for this call.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Raldavik")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "raldavik")]
        public async Task<Guid> RegisterRaldavikServiceAsync(Guid raldavikServiceId)
        {
            // With "task=true" the registration runs as a task on the service, and the task id
            // comes back through the Location header instead of the response body.
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}?task=true", raldavikServiceId), UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);
            // This needs the response to carry a Location header; if the header is missing,
            // Location is null and the next line throws.
            var locationHeaderValue = response.Headers.Location;
            // The task id is taken from the last path segment of the Location URI. For example,
            // ".../status/3f2504e0-4f89-11d3-9a0c-0305e82c3301" gives
            // "3f2504e0-4f89-11d3-9a0c-0305e82c3301". If that segment is not a well-formed Guid,
            // the Guid constructor throws a FormatException.
            var locationName = locationHeaderValue.Segments.Last();

            return new Guid(locationName);
        }

        /// <summary>
        /// Getting the history for Raldavik service registration tasks status.
        /// </summary>
        /// <param name="raldavikServiceId">Raldavik service id registration.</param>
        /// <param name="registrationTaskId">Task id.</param>
        /// <returns>The task for this call.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IList<RaldavikRegistrationTaskStatus>> GetRaldavikServiceRegistrationStatusHistory(Guid raldavikServiceId, Guid registrationTaskId)
        {
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}/status/{1}", raldavikServiceId, registrationTaskId), UriKind.Relative);
            return this.GetResource<IList<RaldavikRegistrationTaskStatus>>(relativeUri);
        }

        /// <summary>
        /// Completes a provider request.
        /// </summary>
        /// <param name="providerId">The provider id.</param>
        /// <param name="requestId">The request id to complete.</param>
        /// <param name="callbackServiceId">The callback service id.</param>
        /// <param name="completionState">The completion state.</param>
        /// <param name="completionDetails">The completion details.</param>
        /// <param name="machineId">The machine binding.</param>
        /// <param name="resourceAction">The request's resource action id.</param>
        /// <returns>True is succeeded, false otherwise.</returns>
        public Task<bool> CompleteRequest(Guid providerId, string requestId, string callbackServiceId, RequestCompletionState completionState, string completionDetails, Guid? machineId, string resourceAction)
        {
            var requestCompletion = new CatalogRequestCompletion
            {
                CompletionState = completionState,
                CompletionDetails = completionDetails
            };

            // Only a non-null machine id becomes a resource binding, so with no machine the
            // completion carries no binding ids.
            if (machineId != null)
            {
                // The binding id is sent as the Guid's default string form.
                requestCompletion.ResourceBindingIds.Add(machineId.ToString());
            }

            // The details may be clipped to 1024 characters inside CompleteRequestAsync, and that
            // clipping changes the same requestCompletion object built here.
            return this.CompleteRequestAsync(providerId, requestId, callbackServiceId, requestCompletion, resourceAction);
        }

        /// <summary>
        /// Invalidates cafe currency cache
        /// </summary>
        /// <returns>True if call is succeeded. False otherwise.</returns>
        public bool InvalidateCafeCurrencyCache()
        {
            var relativeUri = new Uri("currency", UriKind.Relative);
            var sendTask = this.DeleteResource(relativeUri);
            // This blocks on the task's Result, so the calling thread waits for the DELETE to
            // finish. Any failure surfaces as an AggregateException rather than as the original
            // exception.
            return sendTask.Result;
        }

        /// <summary>
        /// Gets the Cafe blueprint.
        /// </summary>
        /// <param name="providerId">The provider id.</param>
        /// <param name="machineId">The machine id.</param>
        /// <returns>The machine blueprint data.</returns>
        public CafeMachineBlueprintData GetCafeBlueprint(Guid providerId, Guid machineId)
        {
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}/resources/{1}/template", providerId, machineId), UriKind.Relative);
            // This is a synchronous wrapper: it blocks on Result, and failures come wrapped in an
            // AggregateException.
            return this.GetResource<CafeMachineBlueprintData>(relativeUri).Result;
        }

        /// <summary>
        /// Asynchronously upgrade blueprint.
        /// </summary>
        /// <param name="blueprintId">The blueprint id.</param>
        /// <param name="virtualMachineIds">The virtual machine id list</param>
        /// <returns>The task for this call.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IList<HashMapNode>> UpgradeBlueprintAsync(Guid blueprintId, Collection<string> virtualMachineIds)
        {
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "upgrade/blueprint/{0}", blueprintId), UriKind.Relative);
            // The collection is copied into a List<string> to match the body type that
            // PostResource is given. A null virtualMachineIds throws here before any request is
            // sent.
            GenericServiceResponse<HashMapNode> response = await this.PostResource<List<string>, GenericServiceResponse<HashMapNode>>(relativeUri, virtualMachineIds.ToList());

            // The content is returned directly; wrapping it in Task.FromResult and awaiting it
            // adds nothing.
            return await Task.FromResult(response.Content);
        }

        /// <summary>
        /// Trigger upgrade build profile operations asynchronously.
        /// </summary>
        /// <param name="buildProfileId">Build profile id.</param>
        /// <returns>The task indicator if upgrade has been triggered.</returns>
        public async Task<bool> UpgradeBuildProfileAsync(Guid buildProfileId)
        {
            var relativeUri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "upgrade/buildProfile/{0}",
                buildProfileId)
                , UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            // Only 201 Created counts as a triggered upgrade; any other status that reaches this
            // line, such as 200 or 202, gives false.
            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Start upgrade administrators task asynchronously.
        /// </summary>
        /// <returns>The task indicator if upgrade has been triggered.</returns>
        public async Task<bool> UpgradeAdministratorsAsync()
        {
            var relativeUri = new Uri("upgrade/administrators", UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Upgrade virtual machine security task asynchronously.
        /// </summary>
        /// <returns>The task indicator if upgrade has been triggered.</returns>
        public async Task<bool> UpgradeVirtualMachineSecurityAsync()
        {
            var relativeUri = new Uri("upgrade/virtualMachineSecurity", UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Upgrade RaldaVik endpoints asynchronously.
        /// </summary>
        /// <param name="managementEndpointId">The management endpoint id.</param>
        /// <returns>The task indicator if upgrade has been triggered.</returns>
        public async Task<bool> UpgradeRaldavikEndpointsAsync(Guid managementEndpointId)
        {
            var relativeUri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "upgrade/endpoint/{0}",
                managementEndpointId)
                , UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Upgrade RaldaVik endpoints asynchronously.
        /// </summary>
        /// <param name="managementEndpointId">The management endpoint id.</param>
        /// <param name="type">The endpoint type.</param>
        /// <returns>The task indicator if upgrade has been triggered.</returns>
        public async Task<bool> UpgradeRaldavikEndpointsAsync(Guid managementEndpointId, string type)
        {
            // The type is put into the query unescaped, and a null type leaves the parameter
            // empty.
            var relativeUri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "upgrade/endpoint/{0}?endpointType={1}",
                managementEndpointId,
                type)
                , UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Upgrade PropertyDefinition asynchronously.
        /// </summary>
        /// <param name="propertyDefinitionId">The property definition id to be upgraded.</param>
        /// <returns>True if success, false otherwise.</returns>
        public async Task<bool> UpgradePropertyDefinitionAsync(int propertyDefinitionId)
        {
            var relativeUri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "upgrade/property-definition/{0}",
                propertyDefinitionId)
                , UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Upgrade Governance task asynchronously.
        /// </summary>
        /// <returns>The task indicator if upgrade has been triggered.</returns>
        public async Task<bool> UpgradeGovernance()
        {
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "upgrade/governance"), UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            return response.StatusCode == HttpStatusCode.Created;
        }

        /// <summary>
        /// Complete issue a trigger to raldavik for completing the upgrade and migration task asynchronously.
        /// </summary>        
        /// <returns>True if success, false otherwise.</returns>
        public async Task<bool> FinishUpgradeAndMigration()
        {
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "upgrade/complete"), UriKind.Relative);

            var response = await this.PostResourceGetHeader(relativeUri).ConfigureAwait(false);

            // Unlike the other upgrade steps, completion counts as success only on 200 OK, not on
            // 201 Created.
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Process Deployment Properties.
        /// </summary>
        /// <param name="tenantId">Tenant to be processed.</param>
        /// <param name="deploymentResource">E.g. Deployment.</param>
        /// <returns>Deployment Property from RALDAVIK.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IList<IDictionary<string, string>>> ProcessDeploymentProperties(string tenantId, DeploymentResource deploymentResource)
        {
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "resource-registration/{0}", tenantId), UriKind.Relative);
            // The response is read as a raw JArray instead of a typed model, and each element
            // holds an "entries" list of key/value nodes.
            var jArray = await this.PostResource<DeploymentResource, JArray>(relativeUri, deploymentResource).ConfigureAwait(false);

            var deploymentPropertyList = new List<IDictionary<string, string>>();

            foreach (var entries in jArray)
            {
                IDictionary<string, string> deploymentPropertyMap = new Dictionary<string, string>();

                // If an element has no "entries" token, SelectToken returns null and the foreach
                // below throws.
                var deploymentProperty = entries.SelectToken("entries");
                foreach (var deploymentMapNode in deploymentProperty)
                {
                    string tokenKey = deploymentMapNode.SelectToken("key").ToString();
                    // The value is read from a nested "value.value" path; if either level is
                    // missing, the ToString call throws a NullReferenceException.
                    string tokenValue = deploymentMapNode.SelectToken("value").SelectToken("value").ToString();

                    // Entries whose key or value is empty or whitespace are dropped rather than
                    // stored.
                    if (!string.IsNullOrWhiteSpace(tokenKey) && !string.IsNullOrWhiteSpace(tokenValue))
                    {
                        // Dictionary.Add throws an ArgumentException if two entries in one element
                        // share the same key.
                        deploymentPropertyMap.Add(tokenKey, tokenValue);        
                    }
                }

                // A map is added for every array element, even when it ends up empty, so the
                // output list has the same length and order as the response array.
                deploymentPropertyList.Add(deploymentPropertyMap);
            }

            // Returns array of deployment /zone-property
            return deploymentPropertyList;
        }

        /// <summary>
        /// Completes a provider request.
        /// </summary>
        /// <param name="providerId">The provider id.</param>
        /// <param name="requestId">The request id to complete.</param>
        /// <param name="callbackServiceId">The callback service id.</param>
        /// <param name="requestCompletion">The request completion.</param>
        /// <param name="resourceAction">The request's resource action id.</param>
        /// <returns>The task for this call.</returns>
        private async Task<bool> CompleteRequestAsync(Guid providerId, string requestId, string callbackServiceId, CatalogRequestCompletion requestCompletion, string resourceAction)
        {
            if (requestCompletion.CompletionDetails != null)
            {
                const int MaxCompletionDetailsLength = 1024;

                // Details of 1024 characters or fewer are sent unchanged; null details skip this
                // block and go out as null.
                if (requestCompletion.CompletionDetails.Length > MaxCompletionDetailsLength)
                {
                    // Clips the details so the formatted result stays within 1024 characters: the
                    // kept prefix is 1024 minus the length of the TruncatedString format itself,
                    // so the format's own text, placeholder included, fits in the budget. The
                    // prefix plus the format's text therefore comes to 1024 characters at most.
                    requestCompletion.CompletionDetails = string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.TruncatedString,
                        requestCompletion.CompletionDetails.Substring(0, MaxCompletionDetailsLength - EvteToCafeStrings.TruncatedString.Length));
                }
            }

            // The query string is built by plain concatenation, so callbackServiceId and
            // resourceAction are placed in the URI as given, with no escaping. Each part is added
            // only when it is non-null, and the first part present takes the "?" prefix.
            string queryString = string.Empty;
            if (callbackServiceId != null)
            {
                if (resourceAction != null)
                {
                    queryString = "?callbackServiceId=" + callbackServiceId + "&resourceAction=" + resourceAction;
                }
                else
                {
                    queryString = "?callbackServiceId=" + callbackServiceId;
                }
            }
            else if (resourceAction != null)
            {
                queryString = "?resourceAction=" + resourceAction;
            }

            // An empty queryString leaves the path ending in "complete" with no "?".
            var relativeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}/requests/{1}/complete{2}", providerId, requestId, queryString), UriKind.Relative);
            // The completion body goes out through UpdateOrCreateResource, and the caller gets
            // back the bool result as is.
            bool response = await this.UpdateOrCreateResource<CatalogRequestCompletion>(relativeUri, requestCompletion);

            return response;
        }
    }
}
