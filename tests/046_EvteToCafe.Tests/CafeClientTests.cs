/*
 * Checks parts of the Cafe client library against in-process fakes instead of a real appliance. An
 * HttpMessageHandler serves a six-item listing in pages of two and can hold back its second page.
 * A TaskScheduler holds queued tasks until told to run them, which fixes when AsyncCache
 * continuations run. A loopback server and a fixed factory-factory back the component registry and
 * authorization clients. The tests cover paged listings, cache expiry after a failed load, retried
 * endpoint lookups, scope updates and deletes of missing roles.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvteTo.Cafe;
using EvteTo.Cafe.Authorization;
using Xunit;

// Mono 6.8 on arm64 crashes now and then when these test classes run side by side (a SIGSEGV in mono_metadata_type_hash).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvteTo.Cafe.Tests
{
    public class CafeClientTests
    {
        /// <summary>
        /// One OAuth2 security context shared by all clients built here.
        /// </summary>
        private static readonly SecurityContext User = new SecurityContext("vsphere.local", "token", AuthorizationType.OAuth2);

        [Fact]
        public void CountingAPagedListingPassesAPageThatIsStillLoading()
        {
            var pages = new PagesHandler();
            using (var client = new JsonRestClient(new HttpClient(pages) { BaseAddress = new Uri("http://127.0.0.1/") }))
            {
                var items = client.GetPagedResource<int>(new Uri("items", UriKind.Relative), 2).Result;

                // Count must return six without the second page, which is released only afterwards
                // so the held request can finish before the client is disposed.
                Assert.Equal(6, items.Count());
                pages.SecondPage.SetResult(true);
            }
        }

        [Fact]
        public void APagedListingEnumeratedTwiceGivesAllItemsBothTimes()
        {
            var pages = new PagesHandler();
            // Released at once, so every page answers.
            pages.SecondPage.SetResult(true);
            using (var client = new JsonRestClient(new HttpClient(pages) { BaseAddress = new Uri("http://127.0.0.1/") }))
            {
                var items = client.GetPagedResource<int>(new Uri("items", UriKind.Relative), 2).Result;

                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, items.ToList());
                // Enumerating a second time must give all six items again.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, items.ToList());
            }
        }

        [Fact]
        public void AFailedLoadWhoseLateContinuationRunsDuringTheNextLoadDoesNotAgeThatLoad()
        {
            var loads = new[] { new TaskCompletionSource<int>(), new TaskCompletionSource<int>() };
            var started = 0;
            // Each load takes the next completion source; started counts how many loads began.
            var cache = new AsyncCache<int>(() => loads[started++].Task);
            var scheduler = new HeldScheduler();

            // Read from a task on the held scheduler, so the first load's continuation waits there.
            Task.Factory.StartNew(() => cache.Value, CancellationToken.None, TaskCreationOptions.None, scheduler);
            scheduler.RunHeld();
            // The first load fails, but its continuation stays held.
            loads[0].SetException(new WebException("registry not reachable"));
            // A second read starts the second load, which stays pending.
            var second = cache.Value;
            // The failed load's late continuation runs now, while the second load is in flight.
            scheduler.RunHeld();
            Thread.Sleep(50);

            // After 50 ms the second load is past the 10 ms limit, so clearing reports true.
            Assert.True(cache.ClearIfOlderThan(TimeSpan.FromMilliseconds(10)));
            loads[1].SetResult(7);
            // Clearing the cache does not cancel the task already handed out, which still
            // completes with 7.
            Assert.Equal(7, second.Result);
        }

        [Fact]
        public void AClientWhoseEndpointWasNotYetRegisteredIsCreatedOnTheNextRequest()
        {
            var lookups = 0;
            using (var server = new ManagementEndpointClientTests.LoopbackServer())
            using (var factory = new ComponentRegistryClientFactory(new FactoryFactory(server.BaseAddress)))
            {
                // The first registry lookup answers 404; every later one returns the authorization
                // endpoint.
                server.Respond = request => Interlocked.Increment(ref lookups) == 1
                    ? Tuple.Create(404, (string)null)
                    : Tuple.Create(200, "{\"url\":\"" + server.BaseAddress + "authorization/\",\"endPointType\":{\"typeId\":\"authorization\"}}");
                Assert.ThrowsAny<Exception>(() => factory.CreateAsync<AuthorizationClient>(User).Wait());

                // The failed first attempt is not remembered: the next request creates the client.
                Assert.NotNull(factory.CreateAsync<AuthorizationClient>(User).Result);
            }
        }

        [Fact]
        public void AScopeFoundByNameWithANewDescriptionKeepsItsIdAndAMissingScopeRoleIsNotDeleted()
        {
            // Writes answer 204; the scopes listing holds "Admins" with the old description; role
            // listings are empty; any other read returns one role.
            using (var server = new ManagementEndpointClientTests.LoopbackServer { Respond = request =>
                request.HttpMethod != "GET" ? Tuple.Create(204, (string)null)
                : request.Url.AbsolutePath.EndsWith("/scopes") ? Tuple.Create(200, "{\"content\":[{\"id\":\"scope-1\",\"name\":\"Admins\",\"description\":\"old\"}]}")
                : request.Url.AbsolutePath.EndsWith("/roles/") ? Tuple.Create(200, "{\"content\":[]}")
                : Tuple.Create(200, "{\"id\":\"role-1\",\"name\":\"Enterprise Administrator\"}") })
            using (var factory = new ComponentRegistryClientFactory(new FactoryFactory(server.BaseAddress)))
            {
                var endpoint = new ComponentRegistryTypes.Endpoint { Uri = new Uri(server.BaseAddress, "authorization/"), EndPointType = new ComponentRegistryTypes.EndpointType { TypeId = "authorization" } };
                using (var client = new AuthorizationClient(factory, endpoint, User))
                {
                    client.Initialize(endpoint);

                    var scope = client.CreateOrUpdateScopeUsers("vsphere.local", "Admins", "VMPS", "Enterprise Administrator", new List<string> { "user-1" });

                    // The existing scope found by name keeps its id and is updated with a PUT to
                    // that id's path.
                    Assert.Equal("scope-1", scope.Id);
                    Assert.Contains(server.Requests, r => r.Method + " " + r.Path == "PUT /authorization/tenants/vsphere.local/scopes/scope-1");
                    // The scope's role listing is empty, so the delete finds nothing and returns
                    // false.
                    Assert.False(client.DeleteScopeRoleByName("Admins", "Enterprise Administrator"));
                }
            }
        }

        [Fact]
        public void DeletingAPermissionOfARoleThatDoesNotExistReturnsFalse()
        {
            // Every request answers 404.
            using (var server = new ManagementEndpointClientTests.LoopbackServer { Respond = request => Tuple.Create(404, (string)null) })
            using (var factory = new ComponentRegistryClientFactory(new FactoryFactory(server.BaseAddress)))
            {
                var endpoint = new ComponentRegistryTypes.Endpoint { Uri = new Uri(server.BaseAddress, "authorization/"), EndPointType = new ComponentRegistryTypes.EndpointType { TypeId = "authorization" } };
                using (var client = new AuthorizationClient(factory, endpoint, User))
                {
                    client.Initialize(endpoint);

                    // Both deletes return false for a missing role rather than throwing.
                    Assert.False(client.DeleteRolePermission("Missing Role", "Missing Permission"));
                    Assert.False(client.DeleteRoleExtensionPermission("Missing Role", "Missing Permission"));
                }
            }
        }

        /// <summary>Pages of two numbers, six in all; the second page answers only once released.</summary>
        private sealed class PagesHandler : HttpMessageHandler
        {
            public TaskCompletionSource<bool> SecondPage { get; } = new TaskCompletionSource<bool>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var query = request.RequestUri.Query;
                // The page number is read from "page=" to the end of the query, so it has to be
                // the last parameter; with no page parameter it counts as page 1.
                var page = query.Contains("page=") ? int.Parse(query.Substring(query.IndexOf("page=") + 5)) : 1;
                if (page == 2)
                {
                    await this.SecondPage.Task;
                }

                // Page n holds 2n-1 and 2n: page 3 gives 5 and 6, matching totalElements 6 in 3
                // pages.
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("{\"content\":[" + (2 * page - 1) + "," + (2 * page) + "],\"metadata\":{\"size\":2,\"totalElements\":6,\"totalPages\":3}}", Encoding.UTF8, "application/json")
                };
            }
        }

        /// <summary>Holds the tasks queued to it until RunHeld runs them.</summary>
        private sealed class HeldScheduler : TaskScheduler
        {
            private readonly ConcurrentQueue<Task> held = new ConcurrentQueue<Task>();

            public void RunHeld()
            {
                Task task;
                while (this.held.TryDequeue(out task))
                {
                    // Held tasks run on the thread that calls RunHeld.
                    this.TryExecuteTask(task);
                }
            }

            protected override void QueueTask(Task task) => this.held.Enqueue(task);

            /// <summary>
            /// Refusing inline execution means a waited-on task cannot run early; it stays queued
            /// until RunHeld.
            /// </summary>
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;

            protected override IEnumerable<Task> GetScheduledTasks() => this.held.ToArray();
        }

        private sealed class FactoryFactory : ICafeServiceClientFactoryFactory
        {
            public FactoryFactory(Uri cafeUri)
            {
                this.CafeUri = cafeUri;
            }

            public Uri CafeUri { get; private set; }

            /// <summary>
            /// The factories report fixed values: an empty id, no default certificate and no client
            /// factory.
            /// </summary>
            public Guid CafeId => Guid.Empty;

            public string Tenant => "vsphere.local";

            public X509Certificate2 DefaultUserCertificate => null;

            public string DefaultUserTenant => "vsphere.local";

            public ICafeServiceClientFactory ClientFactory => null;

            /// <summary>
            /// Every server certificate is accepted, so the loopback server needs none of its own.
            /// </summary>
            public TrustedCertificatePredicate TrustedCertificatePredicate => certificate => true;
        }
    }
}
