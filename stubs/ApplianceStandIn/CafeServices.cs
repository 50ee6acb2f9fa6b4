// Stands in for the appliance's component registry, its identity service and the appliance services that the
// configuration tool (045, through 046's clients and 047's Registration/Upgrade/Synchronization) calls: the plug-in and
// notification services, the authentication service (solution users, tenants, subtenants), the reservation service's
// sync, the catalog's provider resources, the composition service's blueprint documents, the properties service's
// property definitions and the IaaS proxy provider's callbacks. Everything it answers comes from what clients registered
// or what the user gave (--user, AddUser): services and their endpoints, solution users and their secrets, issued tokens,
// plug-ins, notification scenarios, subtenants, catalog resources and catalog-registration tasks, blueprint documents
// (--blueprints file, AddBlueprintDocument; an upgraded blueprint's document is added by its upgrade callback), property
// definitions (--property-definitions file, AddPropertyDefinition), and the authorization service's
// role extensions with their assigned permissions as the user lists them (--authorization file, AddRoleExtension). The registry also lists the appliance's own services (the ones below), at the address
// the request came in on; their endpoints are not stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EvteTo.Appliance.StandIn
{
    public sealed partial class ApplianceStandIn
    {
        /// <summary>The appliance's own services: endpoint type id and the path they are served under.</summary>
        private static readonly Dictionary<string, string> OwnServices = new Dictionary<string, string>
        {
            { "sso", "SAAS/" },
            { "com.evteto.csp.cafe.authentication.api", "identity/api/" },
            { "com.evteto.csp.cafe.authorization.api", "authorization/api/" },
            { "com.evteto.csp.core.plugin.service.api", "plugin-service/api/" },
            { "com.evteto.csp.cafe.notification.api", "notification-service/api/" },
            { "com.evteto.csp.component.raldavik.proxy.provider.api", "iaas-proxy-provider/api/" },
            { "com.evteto.vcac.core.cafe.reservation.api", "reservation-service/api/" },
            { "com.evteto.csp.core.cafe.catalog.api", "catalog-service/api/" },
            { "com.evteto.csp.component.cafe.composition.api", "composition-service/api/" },
            { "com.evteto.csp.core.properties.service.api", "properties-service/api/" },
        };

        private readonly Guid applianceServiceId = Guid.NewGuid();
        private readonly Dictionary<Guid, JObject> services = new Dictionary<Guid, JObject>();
        private readonly List<JObject> endpoints = new List<JObject>();
        private readonly Dictionary<string, string> users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> solutionSecrets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, JObject> plugins = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, JObject> scenarios = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, JArray> registrationTasks = new Dictionary<Guid, JArray>();
        private readonly List<JObject> blueprintDocuments = new List<JObject>();
        private readonly List<JObject> propertyDefinitions = new List<JObject>();
        private readonly Dictionary<string, JObject> catalogResources = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> syncedReservations = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<JObject>> subtenants = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, JObject> roleExtensions = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> permissions = new Dictionary<string, JObject>();

        /// <summary>A user of the identity service: system login with this name and password in this tenant.</summary>
        public void AddUser(string tenant, string name, string password)
        {
            lock (sync) users[tenant + "\\" + name] = password;
        }

        /// <summary>
        /// A role extension of the authorization service with the permissions assigned to it (ids as the service names
        /// them, e.g. COM_EVTETO_RALDAVIK_VRM_SUPPORT); the permissions become known to the service too.
        /// </summary>
        public void AddRoleExtension(string id, params string[] permissionIds)
        {
            lock (sync)
            {
                foreach (var permissionId in permissionIds) permissions[permissionId] = new JObject { ["id"] = permissionId, ["name"] = permissionId };
                roleExtensions[id] = new JObject
                {
                    ["@type"] = "RoleExtension", ["id"] = id, ["name"] = id,
                    ["assignedPermissions"] = new JArray(permissionIds.Select(p => permissions[p].DeepClone())),
                };
            }
        }

        /// <summary>Role extensions from a file of lines "&lt;role extension id&gt; &lt;permission id&gt;...".</summary>
        public void AddRoleExtensions(string file)
        {
            foreach (var line in System.IO.File.ReadAllLines(file).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(l => l.Length > 0))
            {
                AddRoleExtension(line[0], line.Skip(1).ToArray());
            }
        }

        /// <summary>The role extensions (RoleExtension JSON) by id.</summary>
        public IDictionary<string, JObject> RoleExtensions { get { lock (sync) return roleExtensions.ToDictionary(p => p.Key, p => (JObject)p.Value.DeepClone()); } }

        /// <summary>A blueprint document of the composition service (BlueprintDocument JSON: id, name, tenant_id, publishStatus…).</summary>
        public void AddBlueprintDocument(JObject document)
        {
            lock (sync) blueprintDocuments.Add((JObject)document.DeepClone());
        }

        /// <summary>A property definition of the properties service (PropertyDefinition JSON: id, tenantId, label).</summary>
        public void AddPropertyDefinition(JObject definition)
        {
            lock (sync) propertyDefinitions.Add((JObject)definition.DeepClone());
        }

        /// <summary>The objects of a file holding a JSON array (blueprint documents or property definitions).</summary>
        public static IEnumerable<JObject> ReadObjects(string file)
        {
            var array = ParseJson(System.IO.File.ReadAllText(file)) as JArray;
            if (array == null) throw new FormatException(file + ": a JSON array of objects is expected");
            return array.Cast<JObject>();
        }

        /// <summary>The blueprint documents (BlueprintDocument JSON).</summary>
        public IList<JObject> BlueprintDocuments { get { lock (sync) return blueprintDocuments.Select(d => (JObject)d.DeepClone()).ToList(); } }

        /// <summary>The services registered so far (ServiceInfo JSON).</summary>
        public IList<JObject> Services
        {
            get { lock (sync) return services.Values.Select(s => (JObject)s.DeepClone()).ToList(); }
        }

        /// <summary>The endpoints registered so far (Endpoint JSON).</summary>
        public IList<JObject> Endpoints
        {
            get { lock (sync) return endpoints.Select(e => (JObject)e.DeepClone()).ToList(); }
        }

        /// <summary>The plug-ins (Plugin JSON) and notification scenarios (NotificationScenario JSON) by id.</summary>
        public IDictionary<string, JObject> Plugins { get { lock (sync) return plugins.ToDictionary(p => p.Key, p => (JObject)p.Value.DeepClone()); } }

        public IDictionary<string, JObject> NotificationScenarios { get { lock (sync) return scenarios.ToDictionary(p => p.Key, p => (JObject)p.Value.DeepClone()); } }

        /// <summary>The component registry, identity and appliance service routes; null when the path is none of them.</summary>
        private Reply DispatchCafe(string method, Uri url, RecordedRequest record, string body)
        {
            var segments = url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
            int at = segments.IndexOf("component-registry");
            if (at >= 0) return Registry(method, url, "/" + string.Join("/", segments.Take(at + 1)) + "/", segments.Skip(at + 1).ToArray(), record, body);
            if (segments.Count > 0 && segments[0] == "SAAS") return Identity(method, url, segments.ToArray(), record, body);
            foreach (var own in OwnServices.Where(o => o.Key != "sso"))
            {
                var prefix = own.Value.TrimEnd('/').Split('/');
                if (segments.Count < prefix.Length || !segments.Take(prefix.Length).SequenceEqual(prefix)) continue;
                var s = segments.Skip(prefix.Length).ToArray();
                var principal = Principal(record);
                if (principal == null) return Error(401, "A bearer token of the identity service is required");
                var route = method + " " + string.Join("/", s.Select((part, i) => i % 2 == 1 ? "{}" : part));
                return own.Key.Contains("plugin") ? Plugin(route, s, body)
                    : own.Key.Contains("notification") ? Notification(route, s, body)
                    : own.Key.Contains("authorization") ? Authorization(method, s)
                    : own.Key.Contains("authentication") ? Authentication(route, url, "/" + own.Value, s, principal, body)
                    : own.Key.Contains("reservation") ? Reservation(method, s)
                    : own.Key.Contains("catalog") ? Catalog(method, s, body)
                    : own.Key.Contains("composition") ? Composition(route, url, s, principal)
                    : own.Key.Contains("properties") ? Properties(route, s, principal)
                    : ProxyProvider(route, url, "/" + own.Value, s, principal, body);
            }
            return null;
        }

        private Reply Registry(string method, Uri url, string root, string[] s, RecordedRequest record, string body)
        {
            bool anonymous = method == "GET" && s.Length == 3 && s[0] == "endpoints" && s[1] == "types" && s[2] == "sso";
            var principal = Principal(record);
            if (principal == null && !anonymous) return Error(401, "A bearer token of the identity service is required");
            var parts = s.ToArray();
            if (parts.Length > 2 && parts[0] == "endpoints" && parts[1] == "types") parts[2] = "{}";
            if (parts.Length > 1 && parts[0] == "services" && parts[1] != "registration") parts[1] = "{}";
            if (parts.Length > 3 && parts[0] == "services" && parts[2] == "endpoints") parts[3] = "{}";
            Guid id = Guid.Empty;
            if (parts.Length > 1 && parts[1] == "{}" && s[0] == "services" && !Guid.TryParse(s[1], out id)) return Error(404, "No service " + s[1]);
            switch (method + " " + string.Join("/", parts))
            {
                case "GET endpoints/types/{}":
                case "GET endpoints/types/{}/default":
                    var endpoint = AllEndpoints(url).FirstOrDefault(e => (string)e["endPointType"]["typeId"] == s[2]);
                    return endpoint == null ? Error(404, "No endpoint of type " + s[2]) : Json(200, endpoint);
                case "GET endpoints":
                    return Page(AllEndpoints(url));
                case "POST services/registration":
                    var request = ParseObject(body);
                    var service = (JObject)request["serviceInfo"];
                    var solution = (JObject)request["solutionInfo"];
                    var name = (string)solution?["solutionName"];
                    if (service == null || string.IsNullOrEmpty(name)) return Error(400, "serviceInfo and solutionInfo.solutionName are required");
                    if (solutionSecrets.ContainsKey(principal.Split('\\')[0] + "\\" + name)) return Error(409, "Solution user " + name + " exists");
                    solutionSecrets[principal.Split('\\')[0] + "\\" + name] = (string)solution["secret"];
                    id = Guid.NewGuid();
                    service["id"] = id.ToString();
                    // Service types are qualified by their product ("com.evteto.csp.raldavik" + "." + "blueprint.service").
                    var type = service["serviceType"] as JObject;
                    var product = (string)type?["productId"];
                    if (!string.IsNullOrEmpty(product) && !((string)type["serviceTypeId"] ?? "").StartsWith(product + ".", StringComparison.Ordinal))
                    {
                        type["serviceTypeId"] = product + "." + (string)type["serviceTypeId"];
                    }
                    services[id] = service;
                    return Created(url, root + "services/" + id);
                case "GET services":
                    return Page(services.Values);
                case "GET services/{}":
                    return services.TryGetValue(id, out service) ? Json(200, service) : Error(404, "No service " + id);
                case "POST services/{}":
                    bool existed = services.ContainsKey(id);
                    service = ParseObject(body);
                    service["id"] = id.ToString();
                    services[id] = service;
                    return existed ? Json(204, null) : Created(url, root + "services/" + id);
                case "DELETE services/{}":
                    if (!services.Remove(id)) return Error(404, "No service " + id);
                    endpoints.RemoveAll(e => (string)e["serviceInfoId"] == id.ToString());
                    return Json(204, null);
                case "GET services/{}/endpoints":
                    return Page(AllEndpoints(url).Where(e => (string)e["serviceInfoId"] == id.ToString()));
                case "GET services/{}/endpoints/{}":
                    endpoint = AllEndpoints(url).FirstOrDefault(e => (string)e["serviceInfoId"] == id.ToString() && (string)e["endPointType"]["typeId"] == s[3]);
                    return endpoint == null ? Error(404, "No endpoint " + s[3] + " for service " + id) : Json(200, endpoint);
                case "POST services/{}/endpoints/{}":
                    if (!services.ContainsKey(id)) return Error(404, "No service " + id);
                    endpoint = ParseObject(body);
                    endpoint["serviceInfoId"] = id.ToString();
                    endpoint["endPointType"] = endpoint["endPointType"] as JObject ?? new JObject();
                    endpoint["endPointType"]["typeId"] = s[3];
                    int index = endpoints.FindIndex(e => (string)e["serviceInfoId"] == id.ToString() && (string)e["endPointType"]["typeId"] == s[3]);
                    endpoint["id"] = index < 0 ? Guid.NewGuid().ToString() : (string)endpoints[index]["id"];
                    if (index < 0) endpoints.Add(endpoint); else endpoints[index] = endpoint;
                    return Json(index < 0 ? 201 : 204, null);
                case "DELETE services/{}/endpoints/{}":
                    return endpoints.RemoveAll(e => (string)e["serviceInfoId"] == id.ToString() && (string)e["endPointType"]["typeId"] == s[3]) > 0
                        ? Json(204, null) : Error(404, "No endpoint " + s[3] + " for service " + id);
                default:
                    return Error(404, "No route " + method + " " + url.AbsolutePath);
            }
        }

        /// <summary>POST SAAS/t/{tenant}/API/1.0/REST/auth/system/login and POST SAAS/t/{tenant}/auth/oauthtoken?grant_type=client_credentials.</summary>
        private Reply Identity(string method, Uri url, string[] s, RecordedRequest record, string body)
        {
            if (method != "POST" || s.Length < 4 || s[1] != "t") return Error(404, "No route " + method + " " + url.AbsolutePath);
            var tenant = s[2];
            var path = string.Join("/", s.Skip(3));
            if (path == "API/1.0/REST/auth/system/login")
            {
                var login = ParseObject(body);
                if (!users.TryGetValue(tenant + "\\" + (string)login["username"], out var password) || password != (string)login["password"])
                {
                    // Not the JSON error envelope: the client reads the text (and then retries with the full user name).
                    return Json(400, "Invalid username or password");
                }
                var session = Issue(tenant + "\\" + (string)login["username"]);
                return Json(200, new JObject { ["id"] = Guid.NewGuid().ToString(), ["sessionToken"] = session, ["admin"] = true });
            }
            if (path == "auth/oauthtoken" && url.Query.Contains("grant_type=client_credentials"))
            {
                string[] client = null;
                var header = record.Authorization;
                if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    try { client = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2); }
                    catch (FormatException) { }
                }
                if (client == null || client.Length < 2 || !solutionSecrets.TryGetValue(tenant + "\\" + client[0], out var secret) || secret != client[1])
                {
                    return Json(401, new JObject { ["error"] = "invalid_client", ["error_description"] = "Bad client credentials" });
                }
                return Json(200, new JObject { ["access_token"] = Issue(tenant + "\\" + client[0]), ["token_type"] = "Bearer", ["expires_in"] = 3600 });
            }
            return Error(404, "No route " + method + " " + url.AbsolutePath);
        }

        /// <summary>Plug-in service: POST plugins (created or replaced by id), GET/DELETE plugins/{id}.</summary>
        private Reply Plugin(string route, string[] s, string body)
        {
            switch (route)
            {
                case "POST plugins":
                    var plugin = ParseObject(body);
                    var id = (string)plugin["id"];
                    if (string.IsNullOrEmpty(id)) return Error(400, "The plug-in id is required");
                    bool existed = plugins.ContainsKey(id);
                    plugins[id] = plugin;
                    return Json(existed ? 204 : 201, null);
                case "GET plugins/{}":
                    return plugins.TryGetValue(s[1], out plugin) ? Json(200, plugin) : Error(404, "No plug-in " + s[1]);
                case "DELETE plugins/{}":
                    return plugins.Remove(s[1]) ? Json(204, null) : Error(404, "No plug-in " + s[1]);
                default:
                    return Error(404, "No route " + route);
            }
        }

        /// <summary>Notification service: PUT/GET/DELETE notifications/scenarios/{id}.</summary>
        private Reply Notification(string route, string[] s, string body)
        {
            var id = s.Length == 3 && s[0] == "notifications" && s[1] == "scenarios" ? s[2] : null;
            switch (id == null ? null : route.Split(' ')[0])
            {
                case "PUT":
                    bool existed = scenarios.ContainsKey(id);
                    var scenario = ParseObject(body);
                    scenario["id"] = id;
                    scenarios[id] = scenario;
                    return Json(existed ? 204 : 201, null);
                case "GET":
                    return scenarios.TryGetValue(id, out scenario) ? Json(200, scenario) : Error(404, "No scenario " + id);
                case "DELETE":
                    return scenarios.Remove(id) ? Json(204, null) : Error(404, "No scenario " + id);
                default:
                    return Error(404, "No route " + route);
            }
        }

        /// <summary>
        /// Authentication service: PUT tenants/solutions sets the secret of the calling tenant's solution user; GET tenants
        /// lists the tenants of the identity's users; GET/POST tenants/{t}/subtenants, GET/PUT/DELETE tenants/{t}/subtenants/{id}.
        /// </summary>
        private Reply Authentication(string route, Uri url, string root, string[] s, string principal, string body)
        {
            if (route == "GET tenants")
            {
                return Page(users.Keys.Select(k => k.Split('\\')[0]).Distinct(StringComparer.OrdinalIgnoreCase).Select(t => new JObject { ["id"] = t, ["name"] = t }));
            }
            if (route.Contains(" tenants/{}/subtenants"))
            {
                if (!subtenants.TryGetValue(s[1], out var list)) subtenants[s[1]] = list = new List<JObject>();
                var index = s.Length == 4 ? list.FindIndex(t => (string)t["id"] == s[3]) : -1;
                switch (route)
                {
                    case "GET tenants/{}/subtenants":
                        return Page(list);
                    case "POST tenants/{}/subtenants":
                        var created = ParseObject(body);
                        if (string.IsNullOrEmpty((string)created["id"])) created["id"] = Guid.NewGuid().ToString();
                        list.Add(created);
                        return Created(url, root + "tenants/" + s[1] + "/subtenants/" + (string)created["id"]);
                    case "GET tenants/{}/subtenants/{}":
                        return index < 0 ? Error(404, "No subtenant " + s[3]) : Json(200, list[index]);
                    case "PUT tenants/{}/subtenants/{}":
                        var subtenant = ParseObject(body);
                        subtenant["id"] = s[3];
                        if (index < 0) list.Add(subtenant); else list[index] = subtenant;
                        return Json(index < 0 ? 201 : 204, null);
                    case "DELETE tenants/{}/subtenants/{}":
                        if (index < 0) return Error(404, "No subtenant " + s[3]);
                        list.RemoveAt(index);
                        return Json(204, null);
                }
            }
            if (route != "PUT tenants/{}" || s[1] != "solutions") return Error(404, "No route " + route);
            var solution = ParseObject(body);
            var key = principal.Split('\\')[0] + "\\" + (string)solution["solutionName"];
            if (!solutionSecrets.ContainsKey(key)) return Error(404, "No solution user " + (string)solution["solutionName"]);
            solutionSecrets[key] = (string)solution["secret"];
            return Json(204, null);
        }

        /// <summary>
        /// Authorization service: GET roles/extensions/{id}, GET permissions/{id}, DELETE
        /// roles/extensions/{id}/permissions/assigned/{permission id} (the permission is no longer assigned to the extension).
        /// </summary>
        private Reply Authorization(string method, string[] s)
        {
            var extension = s.Length > 2 && s[0] == "roles" && s[1] == "extensions" && roleExtensions.TryGetValue(s[2], out var found) ? found : null;
            if (method == "GET" && s.Length == 3 && s[0] == "roles" && s[1] == "extensions")
            {
                return extension == null ? Error(404, "No role extension " + s[2]) : Json(200, extension);
            }
            if (method == "GET" && s.Length == 2 && s[0] == "permissions")
            {
                return permissions.TryGetValue(s[1], out var permission) ? Json(200, permission) : Error(404, "No permission " + s[1]);
            }
            if (method == "DELETE" && s.Length == 6 && s[3] == "permissions" && s[4] == "assigned" && extension != null)
            {
                var assigned = (JArray)extension["assignedPermissions"];
                var permission = assigned.FirstOrDefault(p => (string)p["id"] == s[5]);
                if (permission == null) return Error(404, "Permission " + s[5] + " is not assigned to " + s[2]);
                assigned.Remove(permission);
                return Json(204, null);
            }
            return Error(404, "No route " + method + " " + string.Join("/", s));
        }

        /// <summary>
        /// The IaaS proxy provider's callbacks: POST services/{id}[?task=true] registers a registered service's catalog
        /// types (a task whose history GET services/{id}/status/{task} reads); POST upgrade/... runs an upgrade step (201;
        /// the request is recorded), except: upgrade/blueprint/{id} with the machine ids (a JSON array) makes the blueprint's
        /// document in the caller's tenant (when it has none) and answers 200 with each machine id and the properties it
        /// now carries (VirtualMachine.Cafe.Blueprint.Id: the blueprint), and upgrade/complete answers 200.
        /// </summary>
        private Reply ProxyProvider(string route, Uri url, string root, string[] s, string principal, string body)
        {
            bool upgrade = route.StartsWith("POST upgrade", StringComparison.Ordinal);
            if (upgrade && s.Length == 3 && s[1] == "blueprint")
            {
                var tenant = principal.Split('\\')[0];
                if (!blueprintDocuments.Any(d => (string)d["id"] == s[2] && (string)d["tenant_id"] == tenant))
                {
                    blueprintDocuments.Add(new JObject { ["id"] = s[2], ["tenant_id"] = tenant });
                }
                var machines = ParseJson(body) as JArray ?? new JArray();
                var property = new JObject { ["key"] = "VirtualMachine.Cafe.Blueprint.Id", ["value"] = new JObject { ["value"] = s[2], ["type"] = "string" } };
                return Page(machines.Select(m => new JObject { ["key"] = (string)m, ["value"] = new JArray(property) }));
            }
            if (upgrade && s.Length == 2 && s[1] == "complete") return Json(200, null);
            if (upgrade) return Created(url, root + "upgrade/" + Guid.NewGuid());
            if (s.Length < 2 || s[0] != "services" || !Guid.TryParse(s[1], out var serviceId)) return Error(404, "No route " + route);
            switch (route)
            {
                case "POST services/{}":
                    if (!services.ContainsKey(serviceId)) return Error(404, "No service " + serviceId + " in the component registry");
                    if (!url.Query.Contains("task=true")) return Json(204, null);
                    var taskId = Guid.NewGuid();
                    var status = new JObject { ["id"] = "REGISTRATION_COMPLETE", ["label"] = "Registered the catalog types of " + (string)services[serviceId]["name"] };
                    registrationTasks[taskId] = new JArray(new JObject { ["serviceId"] = serviceId, ["taskId"] = taskId, ["raldavikRegistrationStatus"] = status });
                    return Created(url, root + "services/" + serviceId + "/status/" + taskId);
                case "GET services/{}/status/{}" when s.Length == 4:
                    return Guid.TryParse(s[3], out taskId) && registrationTasks.TryGetValue(taskId, out var history) ? Json(200, history) : Error(404, "No task " + s[3]);
                default:
                    return Error(404, "No route " + route);
            }
        }

        /// <summary>
        /// Reservation service: POST reservations/sync/{serviceType}/[{id}] and reservations/policies/sync/{serviceType}/[{id}]
        /// have it read the reservations (policies) from the IaaS side, which the stand-in does not reach: the request is
        /// recorded and answered 204, and a reservation synced by id is counted (GET reservations/count).
        /// </summary>
        private Reply Reservation(string method, string[] s)
        {
            if (method == "GET" && s.Length == 2 && s[0] == "reservations" && s[1] == "count") return Json(200, syncedReservations.Count);
            bool sync = s.Length > 2 && s[0] == "reservations" && (s[1] == "sync" || (s[1] == "policies" && s[2] == "sync"));
            if (method != "POST" || !sync) return Error(404, "No route " + method + " " + string.Join("/", s));
            if (s[1] == "sync" && s.Length == 4) syncedReservations.Add(s[3]);
            return Json(204, null);
        }

        /// <summary>Service catalog, provider side: GET/PUT provider/providers/{provider}/resources/{binding id} (a catalog resource).</summary>
        private Reply Catalog(string method, string[] s, string body)
        {
            if (s.Length != 5 || s[0] != "provider" || s[1] != "providers" || s[3] != "resources") return Error(404, "No route " + method + " " + string.Join("/", s));
            var key = s[2] + "/" + s[4].Trim();
            switch (method)
            {
                case "GET":
                    return catalogResources.TryGetValue(key, out var resource) ? Json(200, resource) : Error(404, "No resource " + s[4]);
                case "PUT":
                    bool existed = catalogResources.ContainsKey(key);
                    catalogResources[key] = ParseObject(body);
                    return Json(existed ? 204 : 201, null);
                default:
                    return Error(404, "No route " + method + " " + string.Join("/", s));
            }
        }

        /// <summary>
        /// Composition service: GET blueprintdocuments, filtered by the tenant (the documents' tenant_id) and publish status
        /// the $filter names; GET blueprintdocuments/{id}, a document of the caller's tenant.
        /// </summary>
        private Reply Composition(string route, Uri url, string[] s, string principal)
        {
            if (route == "GET blueprintdocuments/{}")
            {
                var document = blueprintDocuments.FirstOrDefault(d => (string)d["id"] == s[1] && (string)d["tenant_id"] == principal.Split('\\')[0]);
                return document == null ? Error(404, "No blueprint document " + s[1]) : Json(200, document);
            }
            if (route != "GET blueprintdocuments") return Error(404, "No route " + route);
            var filter = Uri.UnescapeDataString(url.Query);
            string value(string name) => System.Text.RegularExpressions.Regex.Match(filter, name + " eq '([^']*)'").Groups[1].Value;
            var tenant = value("id/tenantId");
            var status = value("publishStatus");
            return Page(blueprintDocuments.Where(d => (tenant.Length == 0 || (string)d["tenant_id"] == tenant) && (status.Length == 0 || (string)d["publishStatus"] == status)));
        }

        /// <summary>Properties service: GET propertydefinitions/{id}, a definition of the caller's tenant (or of none).</summary>
        private Reply Properties(string route, string[] s, string principal)
        {
            if (route != "GET propertydefinitions/{}") return Error(404, "No route " + route);
            var tenant = principal.Split('\\')[0];
            var definition = propertyDefinitions.FirstOrDefault(d => (string)d["id"] == s[1] && ((string)d["tenantId"] == null || (string)d["tenantId"] == tenant));
            return definition == null ? Error(404, "No property definition " + s[1]) : Json(200, definition);
        }

        /// <summary>Registered endpoints, then the appliance's own at the scheme, host and port the request came in on.</summary>
        private IEnumerable<JObject> AllEndpoints(Uri url)
        {
            var scheme = TlsAddress != null && url.Port == TlsAddress.Port ? "https" : "http";
            var root = scheme + "://" + url.Authority + "/";
            return endpoints.Concat(OwnServices.Select(own => new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["url"] = root + own.Value, ["serviceInfoId"] = applianceServiceId.ToString(),
                ["endPointType"] = new JObject { ["typeId"] = own.Key, ["protocol"] = "REST" },
                ["sslTrust"] = new JArray(), ["endPointAttributes"] = new JArray(),
            }));
        }

        private string Issue(string principal)
        {
            var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
            tokens[token] = principal;
            return token;
        }

        /// <summary>tenant\name of the bearer token's holder, or null.</summary>
        private string Principal(RecordedRequest record)
        {
            var header = record.Authorization;
            if (header == null || !header.StartsWith("Bearer ", StringComparison.Ordinal)) return null;
            return tokens.TryGetValue(header.Substring(7).Trim(), out var principal) ? principal : null;
        }

        private static Reply Page(IEnumerable<JObject> items)
        {
            return Json(200, new JObject { ["content"] = new JArray(items.Select(i => i.DeepClone())) });
        }

        private static Reply Created(Uri url, string path)
        {
            var reply = Json(201, null);
            reply.Headers["Location"] = new Uri(url, path).AbsoluteUri;
            return reply;
        }
    }
}
