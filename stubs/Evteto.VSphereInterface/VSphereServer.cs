// Stand-in for the vendor's vSphere wrapper library (Evteto.VSphereInterface): one vCenter
// endpoint - its SOAP proxy, sign-in, service content, API versions and inventory paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using EvteTo.vSphere;

namespace Evteto.VSphereInterface
{
    public class VSphereServer
    {
        private static readonly ManagedObjectReference ServiceInstance = new ManagedObjectReference { type = "ServiceInstance", Value = "ServiceInstance" };
        private readonly Dictionary<string, string> inventoryPaths = new Dictionary<string, string>();
        private VimService vimService;
        private ServiceContent serviceContent;
        private string userName;
        private string password;
        private bool connected;

        public VSphereServer(Uri endpoint)
        {
            Endpoint = endpoint;
            PropertyFetcher = new PropertyFetcher(this);
        }

        public Uri Endpoint { get; private set; }

        public PropertyFetcher PropertyFetcher { get; private set; }

        public VimService VimService
        {
            get
            {
                return vimService ?? (vimService = new VimService { Url = Endpoint.ToString(), Timeout = -1, CookieContainer = new CookieContainer() });
            }
        }

        /// <summary>New credentials drop the current session; the next validation signs in with them.</summary>
        public void SetConnectionParameters(string userName, string password)
        {
            if (this.userName != userName || this.password != password)
            {
                connected = false;
            }
            this.userName = userName;
            this.password = password;
        }

        /// <summary>Signs in unless a session is open; an unreachable server throws WebException.</summary>
        public void ValidateConnection()
        {
            if (connected)
            {
                return;
            }
            serviceContent = VimService.RetrieveServiceContent(ServiceInstance);
            VimService.Login(serviceContent.sessionManager, userName, password, null);
            connected = true;
        }

        internal ServiceContent Login(string user, string secret)
        {
            SetConnectionParameters(user, secret);
            ValidateConnection();
            return serviceContent;
        }

        internal void Logout(ManagedObjectReference sessionManager)
        {
            VimService.Logout(sessionManager);
            connected = false;
        }

        public Task<ServiceContent> GetServiceInstanceContentAsync()
        {
            if (serviceContent == null)
            {
                return GetUncachedServiceInstanceContentAsync();
            }
            return Task.FromResult(serviceContent);
        }

        public Task<ServiceContent> GetUncachedServiceInstanceContentAsync()
        {
            var completion = new TaskCompletionSource<ServiceContent>();
            try
            {
                serviceContent = VimService.RetrieveServiceContent(ServiceInstance);
                completion.SetResult(serviceContent);
            }
            catch (Exception e)
            {
                completion.SetException(e);
            }
            return completion.Task;
        }

        /// <summary>Whether the server's API is at least the given version (e.g. "5.0").</summary>
        public bool IsApiVersionSupported(string version)
        {
            var supported = VSphereApiVersionsCache.GetApiVersions(Endpoint, () =>
            {
                var apiVersion = GetServiceInstanceContentAsync().GetAwaiter().GetResult().about.apiVersion;
                return new[] { apiVersion };
            });
            Version wanted;
            if (!Version.TryParse(version, out wanted))
            {
                return supported.Contains(version);
            }
            return supported.Select(v => { Version parsed; return Version.TryParse(v, out parsed) ? parsed : null; })
                .Any(v => v != null && v >= wanted);
        }

        /// <summary>
        /// The path of names from the root folder down to the object, e.g.
        /// "Datacenters/DC1/host/Cluster1"; a given name replaces the object's own.
        /// </summary>
        public string GetManagedEntityInventoryPath(ManagedObjectReference moRef, string name = null)
        {
            string cached;
            var cacheKey = moRef.Value + "|" + name;
            if (inventoryPaths.TryGetValue(cacheKey, out cached))
            {
                return cached;
            }
            var names = new List<string>();
            var current = moRef;
            while (current != null)
            {
                var content = VimService.RetrieveProperties(GetServiceInstanceContentAsync().GetAwaiter().GetResult().propertyCollector, new[]
                {
                    new PropertyFilterSpec
                    {
                        objectSet = new[] { PropertyFetcher.Object(current) },
                        propSet = new[] { new PropertySpec { type = "ManagedEntity", pathSet = new[] { "name", "parent" } } }
                    }
                }).First();
                var properties = content.propSet.ToDictionary(p => p.name, p => p.val);
                names.Insert(0, names.Count == 0 && name != null ? name : (string)properties["name"]);
                current = properties.ContainsKey("parent") ? (ManagedObjectReference)properties["parent"] : null;
            }
            var path = string.Join("/", names);
            inventoryPaths[cacheKey] = path;
            return path;
        }

        public void ClearInventoryPathCache()
        {
            inventoryPaths.Clear();
        }
    }

    /// <summary>The API versions each endpoint supports, kept until cleared.</summary>
    public static class VSphereApiVersionsCache
    {
        private static readonly Dictionary<string, string[]> Versions = new Dictionary<string, string[]>();

        internal static string[] GetApiVersions(Uri endpoint, Func<string[]> discover)
        {
            lock (Versions)
            {
                string[] versions;
                if (!Versions.TryGetValue(endpoint.ToString(), out versions))
                {
                    versions = discover();
                    Versions[endpoint.ToString()] = versions;
                }
                return versions;
            }
        }

        public static void ClearApiVersions()
        {
            lock (Versions)
            {
                Versions.Clear();
            }
        }
    }

    /// <summary>Signs in to and out of an endpoint with given credentials.</summary>
    public class VSphereConnector
    {
        private readonly VSphereServer server;
        private readonly string userName;
        private readonly string password;

        public VSphereConnector(VSphereServer server, string userName, string password)
        {
            this.server = server;
            this.userName = userName;
            this.password = password;
        }

        public Task<ServiceContent> LoginAsync()
        {
            var completion = new TaskCompletionSource<ServiceContent>();
            try
            {
                completion.SetResult(server.Login(userName, password));
            }
            catch (Exception e)
            {
                completion.SetException(e);
            }
            return completion.Task;
        }

        public Task LogoutAsync(ManagedObjectReference sessionManager)
        {
            var completion = new TaskCompletionSource<object>();
            try
            {
                server.Logout(sessionManager);
                completion.SetResult(null);
            }
            catch (Exception e)
            {
                completion.SetException(e);
            }
            return completion.Task;
        }
    }
}
