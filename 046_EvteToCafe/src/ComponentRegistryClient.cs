/*
 * Wraps the component registry's REST API in typed async calls built on the inherited
 * authenticated JSON client. Each operation builds a path relative to the base address and passes
 * it to one of the base class helpers: GetResource, GetPagedResource, CreateResource,
 * UpdateOrCreateResource, DeleteResource or PostResource. The constructors set that base address
 * to the server URI plus the component-registry/ segment. Registration builds a ServiceInfo and a
 * SolutionInfo, then reads the new id back from the created resource's URI. Endpoint registration
 * may read an existing endpoint of the same type to resolve a relative URI, and may open a direct
 * HTTPS connection to capture the target's certificate as an SSL trust.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using WellaNor.Common.Client;
using EvteTo.Cafe;
using Endpoint = EvteTo.Cafe.ComponentRegistryTypes.Endpoint;
using EndPointAttribute = EvteTo.Cafe.ComponentRegistryTypes.EndPointAttribute;
using EndpointType = EvteTo.Cafe.ComponentRegistryTypes.EndpointType;
using ServiceAttribute = EvteTo.Cafe.ComponentRegistryTypes.ServiceAttribute;
using ServiceInfo = EvteTo.Cafe.ComponentRegistryTypes.ServiceInfo;
using ServiceRegistrationRequest = EvteTo.Cafe.ComponentRegistryTypes.ServiceRegistrationRequest;
using ServiceStatus = EvteTo.Cafe.ComponentRegistryTypes.ServiceStatus;
using ServiceType = EvteTo.Cafe.ComponentRegistryTypes.ServiceType;
using SolutionInfo = EvteTo.Cafe.ComponentRegistryTypes.SolutionInfo;

namespace EvteTo.Cafe
{
    /// <summary>
    /// A REST client for accessing Component Registry services.
    /// </summary>
    public class ComponentRegistryClient : AuthenticatedJsonRestClient
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="baseUri">Server URI</param>
        /// <param name="trustedServerCertificateTest">A delegate to check if the server certificate is trusted</param>
        public ComponentRegistryClient(Uri baseUri, TrustedCertificatePredicate trustedServerCertificateTest) :
            base(new Uri(baseUri, servicePath), trustedServerCertificateTest)
        {
        }

        /// <summary>
        /// Constructor with a security context
        /// </summary>
        /// <param name="baseUri">Server URI</param>
        /// <param name="token">Security Context</param>
        /// <param name="trustedServerCertificateTest">A delegate to check if the server certificate is trusted</param>
        public ComponentRegistryClient(Uri baseUri, SecurityContext token, TrustedCertificatePredicate trustedServerCertificateTest) :
            base(new Uri(baseUri, servicePath), token, trustedServerCertificateTest)
        {
        }

        /// <summary>
        /// Gets the service information as a <see cref="ServiceInfo"/>
        /// </summary>
        /// <param name="solutionUserName">The solution user name</param>
        /// <param name="serviceTypeName">Service type name to look up</param>
        /// <param name="singleInstance">True if only a single service of this type can exist</param>
        /// <returns>A <see cref="ServiceInfo"/></returns>
        public static ServiceInfo GetServiceInfo(string solutionUserName, string serviceTypeName, bool singleInstance)
        {
            // Fills in a fixed service name, message key, version and product id, so only the
            // owner and the type id vary between calls; OwnerId is set to the solution user name,
            // which ties the service to the solution user created alongside it.
            var serviceInfo = new ServiceInfo
            {
                Name = "raldavik-service",
                NameMessageKey = "{com.evteto.csp.component.raldavik.proxy.provider@iaasservice.name}",
                OwnerId = solutionUserName,
                ServiceVersion = "1.0",
                ServiceType = new ServiceType { ProductId = "com.evteto.csp.raldavik", TypeId = serviceTypeName }
            };

            // The attribute is added only when requested, so a false value leaves
            // ServiceAttributes exactly as ServiceInfo starts it.
            if (singleInstance)
            {
                // The value is sent as the string "true" rather than a boolean because service
                // attributes are plain key/value strings.
                serviceInfo.ServiceAttributes.Add(new ServiceAttribute { Key = "Single_Instance", Value = "true" });
            }

            // No network call happens here; the object is only built, so CreateSolutionUserAsync
            // and other callers can send it.
            return serviceInfo;
        }

        /// <summary>
        /// Requests the security token service endpoint.
        /// </summary>
        /// <returns>An awaitable task that resolves to the stsEndPoint.</returns>
        public Task<Endpoint> RequestSecurityTokenServiceEndpoint()
        {
            Uri uri;
            try
            {
                // The path has no leading slash, so it resolves under the component-registry/ base
                // address, not the host root.
                uri = new Uri("endpoints/types/sso", UriKind.Relative);
                // The task is returned without awaiting, so the caller observes whatever the base
                // client's GetResource reports for this path.
                return GetResource<Endpoint>(uri);
            }
            catch (Exception exc)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Endpoint not found. URL: {0}{1}", HttpClient.BaseAddress.ToString(), "endpoints/types/sso");
                // The original exception is kept as the inner exception so the underlying cause
                // stays available to callers.
                throw new EndpointNotFoundException(message, exc);
            }
        }

        /// <summary>
        /// Create a solution user and corresponding RaldaVik service associated with it.
        /// </summary>
        /// <param name="solutionUserName">The solution user name</param>
        /// <param name="serviceTypeName">The service type name, e.g. "com.evteto.raldavik.<i>name</i>.deployment"</param>
        /// <param name="secret">The service secret (password)</param>
        /// <param name="singleInstance">True if only a single service of this type can exist</param>
        /// <returns>An awaitable task that resolves to a <see cref="System.Guid"/>.</returns>
        public async Task<Guid> CreateSolutionUserAsync(string solutionUserName, string serviceTypeName, string secret, bool singleInstance)
        {
            // POSTing to this collection path creates both the solution user and its service in
            // one request.
            var uri = new Uri("services/registration", UriKind.Relative);
            // The solution name is the same string as the service's OwnerId, so the two records
            // refer to one user.
            var request = new ServiceRegistrationRequest
            {
                ServiceInfo = GetServiceInfo(solutionUserName, serviceTypeName, singleInstance),
                SolutionInfo = new SolutionInfo
                {
                    SolutionName = solutionUserName,
                    Secret = secret,
                    Description = "Infrastructure as a Service"
                }
            };
            // CreateResource resolves to the URI of the new resource, and that URI is the only
            // place the new id is returned.
            Uri result = await CreateResource(uri, request).ConfigureAwait(false);
            // Uri.Segments splits the path keeping trailing slashes, e.g.
            // "/component-registry/services/abc" gives "/", "component-registry/", "services/",
            // "abc".
            var resultParts = result.Segments;
            // The last segment is taken as the id; a URI ending in a slash would leave a trailing
            // "/" in it.
            var guidPart = Enumerable.Last<string>(resultParts);
            // The Guid constructor throws FormatException if the last segment is not a well-formed
            // GUID string.
            return new Guid(guidPart);
        }

        /// <summary>
        /// Check if user has admin rights
        /// </summary>
        /// <returns>An awaitable task that resolves to a <see cref="System.Boolean"/>.</returns>
        public async Task<bool> CheckUserHasAdminRights()
        {
            // The result is decided purely by the HTTP status this path returns, not by any
            // response body.
            var adminRightsCheckEndpoint = new Uri("services/registration/raldavik-admin-rights-check", UriKind.Relative);

            try
            {
                // A successful response has no valid meaning here, so success falls through to the
                // exception below instead of returning a value.
                await GetResource<string>(adminRightsCheckEndpoint).ConfigureAwait(false);

                // Call to admin rights check endpoint succeeded. This should never happen.
                // Only consider a failed call acceptable result.
                var uri = new Uri(HttpClient.BaseAddress, adminRightsCheckEndpoint);
                // This exception is not an HtmlResponseException, so the catch below does not
                // handle it and it reaches the caller.
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The URL '{0}' should not exist.", uri.ToString()));
            }
            catch (HtmlResponseException e)
            {
                // A null Response means no HTTP status was received, so the exception is rethrown
                // unchanged.
                if (e.Response != null)
                {
                    // Only 401 and 404 are mapped to answers; every other status, such as 403 or
                    // 500, falls through to the rethrow.
                    switch (e.Response.StatusCode)
                    {
                        // If response is unauthorized then user does not have admin rights for this operation.
                        case HttpStatusCode.Unauthorized:
                            // 401 means the request was refused at the rights check.
                            return false;

                        // If response is not found then the user passed the admin rights check.
                        case HttpStatusCode.NotFound:
                            // 404 means the request got past the rights check and reached a path
                            // that does not exist, which counts as having admin rights.
                            return true;
                    }
                }

                // otherwise, the authentication failure was not due to lack of admin rights
                throw;
            }
        }

        /// <summary>
        /// Provide a list of all known services
        /// </summary>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="ServiceInfo"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<ServiceInfo>> ListAllServices()
        {
            // Passing null as the second argument fetches the paged collection with no extra query
            // parameters.
            var uri = new Uri("services", UriKind.Relative);
            // GetPagedResource handles paging, so the caller gets the whole result set as one
            // sequence.
            return await GetPagedResource<ServiceInfo>(uri, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Provide a list of all known service types
        /// </summary>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="ServiceType"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<ServiceType>> ListAllServiceTypes()
        {
            // This is the type catalogue, separate from the service instances listed under
            // "services".
            var uri = new Uri("services/types", UriKind.Relative);
            return await GetPagedResource<ServiceType>(uri, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Find the default service for the particular service type
        /// </summary>
        /// <param name="serviceTypeId">Service Type to look for</param>
        /// <returns>An awaitable task that resolves to a <see cref="ServiceInfo"/> or <code>null</code> if the service was not found.</returns>
        public async Task<ServiceInfo> FindDefaultServiceForServiceType(string serviceTypeId)
        {
            // The type id is inserted into the path without escaping, so it should contain only
            // characters that are valid in a URI path.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/types/{0}", serviceTypeId), UriKind.Relative);
            // The response is read as a page of ServiceInfo even though the path names a service
            // type.
            var results = await GetPagedResource<ServiceInfo>(uri, null).ConfigureAwait(false);
            // FirstOrDefault gives null when no service of this type exists, and the first one
            // listed when several do.
            return results.FirstOrDefault();
        }

        /// <summary>
        /// Update or create a service
        /// </summary>
        /// <param name="serviceInfo">The Service Information</param>
        /// <returns>The Uri to the created service.</returns>
        public async Task<Uri> UpdateOrCreateService(ServiceInfo serviceInfo)
        {
            // The id is required because it forms the resource path; without it the request would
            // target "services/".
            if (serviceInfo.Id == null)
            {
                throw new InvalidOperationException("serviceInfo.Id must be set");
            }

            // Targeting the item path rather than the collection lets the same call create or
            // replace a known service.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}", serviceInfo.Id), UriKind.Relative);
            // The returned task resolves to the URI that CreateResource reports for the service.
            return await CreateResource(uri, serviceInfo).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete a service
        /// </summary>
        /// <param name="serviceId">The service Uuid</param>
        /// <returns>true if the service was deleted.</returns>
        public async Task<bool> DeleteService(Guid serviceId)
        {
            // A Guid formats here as 32 hex digits with hyphens, matching the form that
            // CreateSolutionUserAsync parses back.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}", serviceId), UriKind.Relative);
            // The boolean comes straight from the base client's DeleteResource.
            return await DeleteResource(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Provide a list of all known endpoints
        /// </summary>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="Endpoint"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<Endpoint>> ListAllEndpoints()
        {
            // Lists endpoints across all services; ListEndpointsPerService narrows this to one
            // service.
            var uri = new Uri("endpoints", UriKind.Relative);
            return await GetPagedResource<Endpoint>(uri, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Provide a list of all known endpoint types
        /// </summary>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="EndpointType"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<EndpointType>> ListAllEndpointTypes()
        {
            // Endpoint types are listed separately from endpoints, and
            // FindEndpointsForEndpointType reads endpoints under one type.
            var uri = new Uri("endpoints/types", UriKind.Relative);
            return await GetPagedResource<EndpointType>(uri, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Update or create an endpoint for the service in question
        /// </summary>
        /// <param name="serviceUuid">UUI for the service</param>
        /// <param name="endpointTypeId">The id for the endpoint type</param>
        /// <param name="endpointUri">The URI (full or relative to the endpoint for the endpoint type)</param>
        /// <param name="protocol">The protocol used for this endpoint.</param>
        /// <param name="cert">The certificate used for this endpoint (if it's secured through a non-standard path). Use null for none</param>
        /// <param name="attributes">Optional attributes in addition to those explicitly named.</param>
        /// <returns>True if the endpoint has been updated or or created.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Uuid")]
        public async Task<bool> UpdateOrCreateEndpointForService(Guid serviceUuid, string endpointTypeId, Uri endpointUri, string protocol, X509Certificate cert, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            // Starts true and becomes false only when a relative URI is resolved against an
            // existing endpoint; it gates the certificate probe below.
            bool usingBaseUri = true;
            // The endpoint is keyed by service and type, so each service has at most one endpoint
            // per type at this path.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}/endpoints/{1}", serviceUuid.ToString(), endpointTypeId), UriKind.Relative);
            // Only the type id and protocol are sent; the registry keeps any other type details.
            var enptType = new EndpointType
            {
                TypeId = endpointTypeId,
                Protocol = protocol
            };
            var endpoint = new Endpoint
            {
                ServiceInfoId = serviceUuid,
                EndPointType = enptType
            };
            // A relative URI cannot be registered on its own, so it is resolved against the
            // endpoint already stored for this service and type.
            if (!endpointUri.IsAbsoluteUri)
            {
                // The lookup reads the same services/{id}/endpoints/{type} path that is updated at
                // the end, so an existing endpoint must be present first; .Result blocks until it
                // completes.
                var baseUriEndpoint = FindEndpointForServiceAndEndpointType(serviceUuid, endpointTypeId).Result;
                var baseUri = baseUriEndpoint.Uri;
                endpointUri = new Uri(baseUri, endpointUri);

                // If this endpoint is just named with a path then include the TrustedCert of the base enpoint if defined
                var sslTrust = baseUriEndpoint.SslTrusts.FirstOrDefault();
                // Only the first trust from the base endpoint is copied; with none, the relative
                // endpoint carries no inherited trust.
                if (sslTrust != null)
                {
                    endpoint.SslTrusts.Add(sslTrust);
                }

                // A resolved URI shares the base endpoint's server, so the direct certificate
                // probe is skipped for it.
                usingBaseUri = false;
            }

            // Set after resolution, so the registry always receives an absolute URI.
            endpoint.Uri = endpointUri;
            // Null means no extra attributes; an empty sequence has the same effect.
            if (attributes != null)
            {
                foreach (var attribute in attributes)
                {
                    // The pairs are copied in order with no duplicate check, so a repeated key
                    // appears twice.
                    endpoint.EndpointAttributes.Add(new EndPointAttribute { Key = attribute.Key, Value = attribute.Value });
                }
            }

            // Add Certificate for non-SSL trust bundle endpoints
            if (endpointUri.Scheme == Uri.UriSchemeHttps && usingBaseUri && cert == null)
            {
                // If available, read SSL info from remote server certificate
                cert = ReadServerCertificate(endpointUri);
            }

            // A given certificate is added even after an inherited trust, so a relative endpoint
            // can end up with two trusts.
            if (cert != null)
            {
                // The trust is stored as Base64 of the certificate's raw DER bytes.
                endpoint.SslTrusts.Add(Convert.ToBase64String(cert.GetRawCertData()));
            }

            // The boolean comes from UpdateOrCreateResource, which writes to the service and type
            // path built above.
            return await UpdateOrCreateResource(uri, endpoint).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete an endpoint for the service in question
        /// </summary>
        /// <param name="endpointUuid">UUID for the endpoint</param>
        /// <returns>True if the service was properly deleted</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Uuid")]
        public async Task<bool> DeleteEndpoint(Guid endpointUuid)
        {
            // Deletes by the endpoint's own id, unlike the overload below, which uses the service
            // id and type.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "endpoints/{0}", endpointUuid), UriKind.Relative);
            return await DeleteResource(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete an endpoint for the service in question
        /// </summary>
        /// <param name="serviceId">UUID for the service</param>
        /// <param name="endpointTypeId">The id for the endpoint type</param>
        /// <returns>True if the service was properly deleted</returns>
        public async Task<bool> DeleteEndpoint(Guid serviceId, string endpointTypeId)
        {
            // Uses the same service and type path that UpdateOrCreateEndpointForService writes, so
            // that pair is enough to remove it.
            var uri = new Uri(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "services/{0}/endpoints/{1}",
                    serviceId,
                    endpointTypeId),
                UriKind.Relative);
            // The boolean comes straight from the base client's DeleteResource.
            return await DeleteResource(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// List all endpoints belonging to a service.
        /// </summary>
        /// <param name="serviceId">The UUID for the service</param>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="Endpoint"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<Endpoint>> ListEndpointsPerService(Guid serviceId)
        {
            // Only endpoints registered under this service id are returned.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}/endpoints", serviceId), UriKind.Relative);
            // An unknown service produces whatever GetPagedResource returns for that path.
            return await GetPagedResource<Endpoint>(uri, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Find the endpoint for a particular service and endpointType
        /// Either UUI or EndpointTypeId needs to be set
        /// </summary>
        /// <param name="serviceId">UUI of the service</param>
        /// <param name="endpointTypeId">Endpoint type to look for</param>
        /// <returns>An awaitable task that resolves to an <see cref="Endpoint"/> or <code>null</code> if the endpoint was not found.</returns>
        public Task<Endpoint> FindEndpointForServiceAndEndpointType(Guid serviceId, string endpointTypeId)
        {
            // Both the service id and the type id go into the path, so both are needed to build
            // the request.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "services/{0}/endpoints/{1}", serviceId.ToString(), endpointTypeId), UriKind.Relative);
            // The task is returned directly, so it resolves to what GetResource produces for this
            // path.
            return GetResource<Endpoint>(uri);
        }

        /// <summary>
        /// Find all endpoints for a particular endpoint type
        /// </summary>
        /// <param name="endpointTypeId">Endpoint type to look for</param>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="Endpoint"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Endpoint>> FindEndpointsForEndpointType(string endpointTypeId)
        {
            // Returns every endpoint of the type, across services, unlike the "default" path used
            // below.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "endpoints/types/{0}", endpointTypeId), UriKind.Relative);
            // The paged task is returned directly without awaiting.
            return GetPagedResource<Endpoint>(uri, null);
        }

        /// <summary>
        /// Find the default endpoint for a particular endpoint type
        /// </summary>
        /// <param name="endpointTypeId">Endpoint type to look for</param>
        /// <returns>An awaitable task that resolves to an <see cref="Endpoint"/></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<Endpoint> FindDefaultEndpointForEndpointType(string endpointTypeId)
        {
            // The "/default" suffix asks for the single default endpoint of the type, not the full
            // list.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "endpoints/types/{0}/default", endpointTypeId), UriKind.Relative);
            // GetResourceOrDefault is used so that a missing endpoint shows up as null here.
            var result = await GetResourceOrDefault<Endpoint>(uri).ConfigureAwait(false);
            // A null result is turned into an exception, so this method never resolves to null.
            if (result == null)
            {
                // The type id is passed to the exception so the caller can tell which lookup
                // failed.
                throw new EndpointNotFoundException(endpointTypeId);
            }

            return result;
        }

        /// <summary>
        /// Find the current service status for the service endpoints with status endpoint associated
        /// </summary>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="ServiceStatus"/>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<ServiceStatus>> ListAllServiceStatusesForServicesWithStatusEndpoints()
        {
            // Statuses for all services that have a status endpoint, as stored under
            // "services/status".
            var uri = new Uri("services/status", UriKind.Relative);
            return await GetPagedResource<ServiceStatus>(uri, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Find the current service status for the service endpoints with status endpoint associated
        /// </summary>
        /// <returns>An awaitable task that resolves to a read-only list of <see cref="ServiceStatus"/>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<ServiceStatus>> FindAllCurrentServiceStatusesForServicesWithStatusEndpoints()
        {
            // Differs from the method above only in the "/current" suffix.
            var uri = new Uri("services/status/current", UriKind.Relative);
            return await GetPagedResource<ServiceStatus>(uri, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Find the current service status for the service endpoints with status endpoint associated
        /// </summary>
        /// <param name="serviceId">UUID for the service</param>
        /// <returns>An awaitable task that resolves to a <see cref="ServiceStatus"/> or <code>null</code> if the status was not found.</returns>
        public async Task<ServiceStatus> FindCurrentServiceStatusForServicesWithStatusEndpoints(Guid serviceId)
        {
            // The service id goes into the status path as a hyphenated GUID string.
            var uri = new Uri(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        "services/status/{0}",
                        serviceId.ToString()),
                        UriKind.Relative);
            // The single-service lookup still goes through the paged reader, so the result is a
            // sequence.
            var serviceStatuses = await GetPagedResource<ServiceStatus>(uri, null).ConfigureAwait(false);
            // FirstOrDefault gives null when there is no status for this service, and the first
            // entry if there are several.
            return serviceStatuses.FirstOrDefault();
        }

        /// <summary>
        /// Resolve links
        /// </summary>
        /// <param name="tenantId">tenant Id</param>
        /// <param name="linkResolveRequest">The link resolve request</param>
        /// <returns>
        /// An awaitable task that resolves to the <see cref="LinkResolveTypes.ResolvedLinks"/> object
        /// which stands for the Links resolve response.
        /// </returns>
        public async Task<LinkResolveTypes.ResolvedLinks> ResolveLinks(string tenantId, LinkResolveTypes.LinkResolveRequest linkResolveRequest)
        {
            // Unlike the other paths, this one is under "api/tenants", still resolved beneath the
            // component-registry/ base address.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "api/tenants/{0}/links", tenantId), UriKind.Relative);
            // PostResource sends the request body and reads back a different type, since resolving
            // links is a query, not a creation.
            return await PostResource<LinkResolveTypes.LinkResolveRequest, LinkResolveTypes.ResolvedLinks>(uri, linkResolveRequest).ConfigureAwait(false);
        }

        private static readonly Uri servicePath = new Uri(@"component-registry/", UriKind.Relative);

        /// <summary>
        /// Makes a direct request to the server so the TLS handshake exposes the certificate, which
        /// is captured and returned; the HTTP response itself is ignored.
        /// </summary>
        private static X509Certificate ReadServerCertificate(Uri serverUri)
        {
            // Stays null if the validation callback never runs, and the caller handles that by
            // adding no trust.
            X509Certificate currentCert = null;
            // Uses HttpWebRequest instead of the shared HttpClient so the validation callback
            // applies to this one request.
            var request = (HttpWebRequest)WebRequest.Create(serverUri);

            // The callback runs during the handshake; the lambda writes into the captured local.
            RemoteCertificateValidationCallback certCallBack = (sender, certificate, chain, sslPolicyErrors) =>
            {
                // A new X509Certificate2 is built from the raw bytes, so the returned value is its
                // own object.
                currentCert = new X509Certificate2(certificate.GetRawCertData());
                // Returning true lets the handshake finish so that the request can complete.
                return true;
            };

            // Set on the request, so it applies to this connection only.
            request.ServerCertificateValidationCallback = certCallBack;
            try
            {
                // The response is opened only to force the connection and is disposed at once with
                // an empty body.
                using (request.GetResponse())
                {
                }
            }
            catch (WebException e)
            {
                // A WebException with no response means no HTTP reply arrived, for example a DNS
                // or connection failure, so it is rethrown.
                if (e.Response == null)
                {
                    throw;
                }

                // An HTTP error status still means the handshake succeeded, so the response is
                // disposed and the captured certificate is kept.
                e.Response.Dispose();
            }

            // Returns the certificate seen during the handshake, or null.
            return currentCert;
        }
    }
}
