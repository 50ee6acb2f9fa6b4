/*
 * Calls the runtime's CafeExpansionHelpers.Expand through reflection over an authorization client
 * whose HTTP handler answers 404 to every request. It checks that an expand path through a role
 * assignment's missing role definition leaves that definition null instead of failing the query.
 * The client's factory throws NotSupportedException from every creation call, so the store client
 * is the only route to data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Services;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvteTo.Cafe;
using EvteTo.Cafe.Authorization;
using EvteTo.Cafe.ComponentRegistryTypes;
using WellaNor.Repository.Runtime.SecurityModel;
using Xunit;

namespace WellaNor.Repository.Runtime.Tests
{
    public class CafeExpansionTests
    {
        /// <summary>
        /// An expand path past a role assignment's role definition, when the store has no role of
        /// the formed id: the role definition stays null and the query goes on.
        /// </summary>
        [Fact]
        public void ARoleAssignmentWhoseRoleIsMissingKeepsANullRoleDefinition()
        {
            // The address is never contacted: the handler installed by NotFoundClient answers
            // every request itself.
            var endpoint = new Endpoint { Uri = new Uri("http://127.0.0.1/authorization/"), EndPointType = new EndpointType { TypeId = "authorization" } };
            using (var store = new NotFoundClient(new ClientFactory(), endpoint))
            {
                var assignment = new RoleAssignment { Name = "Missing Role", ScopeId = "scope-1" };
                // One expand path: RoleDefinition, then TaskDefinitions under it.
                var path = new ExpandSegmentCollection { new ExpandSegment("RoleDefinition", null), new ExpandSegment("TaskDefinitions", null) };
                // Expand is looked up by name on the runtime assembly and invoked as a static
                // method with a null target.
                var expand = typeof(RoleAssignment).Assembly.GetType("WellaNor.Repository.Runtime.SecurityModel.CafeExpansionHelpers").GetMethod("Expand");

                // The arguments are the store, the entities to expand, the expand paths and the
                // tenant name.
                var result = (IEnumerable)expand.Invoke(null, new object[] { store, new[] { assignment }, new List<ExpandSegmentCollection> { path }, "vsphere.local" });

                // The same single assignment instance comes back, neither replaced nor filtered
                // out.
                Assert.Same(assignment, result.Cast<object>().Single());
                Assert.Null(assignment.RoleDefinition);
            }
        }

        /// <summary>A store that has nothing: every request answers 404.</summary>
        private sealed class NotFoundClient : AuthorizationClient
        {
            public NotFoundClient(ICafeServiceClientFactory factory, Endpoint endpoint)
                : base(factory, endpoint, new SecurityContext("vsphere.local", "token", AuthorizationType.OAuth2))
            {
                // Replaces the base client's HttpClient, so every call goes to NotFoundHandler.
                this.HttpClient = new HttpClient(new NotFoundHandler()) { BaseAddress = endpoint.Uri };
            }
        }

        private sealed class NotFoundHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // A new 404 response for each request, whatever its method or path.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            }
        }

        private sealed class ClientFactory : ICafeServiceClientFactory
        {
            public ICafeServiceClientFactoryFactory Factory => null;

            public TrustedCertificatePredicate TrustedCertificatePredicate => certificate => true;

            public T Create<T>() where T : ICafeServiceClient => throw new NotSupportedException();

            public Task<T> CreateAsync<T>() where T : ICafeServiceClient => throw new NotSupportedException();

            public T Create<T>(SecurityContext user) where T : ICafeServiceClient => throw new NotSupportedException();

            public Task<T> CreateAsync<T>(SecurityContext user) where T : ICafeServiceClient => throw new NotSupportedException();

            public Task<Endpoint> GetEndpointAsync(SecurityContext user, string endpointTypeId) => throw new NotSupportedException();
        }
    }
}
