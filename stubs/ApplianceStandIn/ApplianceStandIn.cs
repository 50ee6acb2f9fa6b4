// Stands in for the appliance's management endpoint service (config/nodes, config/commands) for the agent (051),
// which reaches it through 046's EvteTo.Cafe.ManagementEndpointClient. A small loopback server over plain http (the
// agent's endpoint address comes from its configuration): it keeps a queue of commands per node, hands them out on
// next-command, and records every request with its body and Authorization header. Every answer comes from what was
// queued or sent. The node's signed credential is only checked against a certificate the node registered, and the
// outcome is recorded, never used to refuse. It answers GET / (the endpoint checks of 050) and serves the installer
// files of a folder it is given (GET installer/{file}), nothing else.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvteTo.Appliance.StandIn
{
    /// <summary>One request as the stand-in received it.</summary>
    public sealed class RecordedRequest
    {
        public DateTime Time { get; set; }
        public string Method { get; set; }
        public string PathAndQuery { get; set; }
        public string Authorization { get; set; }
        /// <summary>The node id carried (Base64) as the Basic user name, if any.</summary>
        public string NodeId { get; set; }
        /// <summary>Whether the Basic password is the node's SHA512withRSA signature over its id, checked with the
        /// certificate the node registered (nodeCert); null when no such certificate is known.</summary>
        public bool? SignatureValid { get; set; }
        public string Body { get; set; }
        public int Status { get; set; }
    }

    /// <summary>
    /// Routes, under any base path (the client's address may carry a prefix): GET config/nodes?type=T,
    /// POST config/nodes?userNameAuth=B, GET/PUT config/nodes/{id}, PUT config/nodes/{id}/ping,
    /// GET config/nodes/{id}/commands[?state=S], GET config/nodes/{id}/commands/next-command,
    /// GET/PUT config/commands/{id}; and, without credentials, POST admin/nodes, POST admin/nodes/{id}/commands,
    /// PUT admin/nodes/{id}/polling-interval, GET admin/requests; and GET / (200: the endpoint answers) and
    /// GET installer/{file} (the file of that name in <see cref="InstallerFolder"/>), as the appliance serves them.
    /// </summary>
    public sealed partial class ApplianceStandIn : IDisposable
    {
        /// <summary>The status a queued command gets when none is given: the one the agent accepts (by enum name).</summary>
        public const string PendingAgentStatus = "PendingAgent";

        private readonly object sync = new object();
        private readonly Dictionary<string, Queue<Guid>> queues = new Dictionary<string, Queue<Guid>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, JObject> commands = new Dictionary<Guid, JObject>();
        private readonly List<Guid> commandOrder = new List<Guid>();
        private readonly Dictionary<Guid, List<JObject>> updates = new Dictionary<Guid, List<JObject>>();
        private readonly Dictionary<string, JObject> nodes = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<JObject>> pings = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, long> pollingIntervals = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private readonly List<RecordedRequest> requests = new List<RecordedRequest>();
        private readonly int requestedPort;
        private HttpListener listener;
        private TcpListener tlsListener;

        public ApplianceStandIn() : this(0) { }

        /// <param name="port">The loopback port, or 0 for a free one.</param>
        public ApplianceStandIn(int port) { requestedPort = port; }

        /// <summary>http://127.0.0.1:port/ once started: the management endpoint address to configure.</summary>
        public Uri BaseAddress { get; private set; }

        /// <summary>https://127.0.0.1:port/ once <see cref="StartTls"/> ran: the agent only takes https endpoints.</summary>
        public Uri TlsAddress { get; private set; }

        /// <summary>When set, one line per request.</summary>
        public TextWriter Log { get; set; }

        /// <summary>The folder whose files GET installer/{file} serves; none are served while it is not set.</summary>
        public string InstallerFolder { get; set; }

        /// <summary>Usage: ApplianceStandIn.exe [port] [-v] [--tls pfxFile password [--tls-port port]] [--installer folder] [--queue nodeId commandJson]...</summary>
        public static int Main(string[] args)
        {
            int port = 0, tlsPort = 0;
            string installerFolder = null, authorizationFile = null, blueprintsFile = null, propertiesFile = null;
            X509Certificate2 tlsCertificate = null;
            var queued = new List<Tuple<string, string>>();
            var cafeUsers = new List<string[]>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--queue" && i + 2 < args.Length) { queued.Add(Tuple.Create(args[i + 1], args[i + 2])); i += 2; }
                else if (args[i] == "--user" && i + 3 < args.Length) { cafeUsers.Add(new[] { args[i + 1], args[i + 2], args[i + 3] }); i += 3; }
                else if (args[i] == "--tls" && i + 2 < args.Length) { tlsCertificate = new X509Certificate2(args[i + 1], args[i + 2]); i += 2; }
                else if (args[i] == "--tls-port" && i + 1 < args.Length && int.TryParse(args[i + 1], out tlsPort)) { i++; }
                else if (args[i] == "--installer" && i + 1 < args.Length) { installerFolder = Path.GetFullPath(args[++i]); }
                else if (args[i] == "--authorization" && i + 1 < args.Length) { authorizationFile = args[++i]; }
                else if (args[i] == "--blueprints" && i + 1 < args.Length) { blueprintsFile = args[++i]; }
                else if (args[i] == "--property-definitions" && i + 1 < args.Length) { propertiesFile = args[++i]; }
                else if (args[i] != "-v" && !int.TryParse(args[i], out port))
                {
                    Console.Error.WriteLine("Usage: ApplianceStandIn.exe [port] [-v] [--tls pfxFile password [--tls-port port]] [--installer folder] [--queue nodeId commandJson]...");
                    return 2;
                }
            }
            var server = new ApplianceStandIn(port) { Log = args.Contains("-v") ? Console.Error : null, InstallerFolder = installerFolder };
            foreach (var item in queued)
            {
                Console.WriteLine("Queued " + server.QueueCommand(item.Item1, (JObject)ParseJson(item.Item2))["cmdId"] + " for " + item.Item1);
            }
            foreach (var user in cafeUsers) server.AddUser(user[0], user[1], user[2]);
            if (authorizationFile != null) server.AddRoleExtensions(authorizationFile);
            foreach (var document in blueprintsFile == null ? new JObject[0] : ReadObjects(blueprintsFile)) server.AddBlueprintDocument(document);
            foreach (var definition in propertiesFile == null ? new JObject[0] : ReadObjects(propertiesFile)) server.AddPropertyDefinition(definition);
            server.Start();
            Console.WriteLine(server.BaseAddress);
            if (tlsCertificate != null)
            {
                Console.WriteLine(server.StartTls(tlsCertificate, tlsPort) + " (thumbprint " + tlsCertificate.Thumbprint + ")");
            }
            Console.WriteLine("Queue: POST " + server.BaseAddress + "admin/nodes/{nodeId}/commands (Ctrl+C stops)");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }

        public void Start()
        {
            for (int attempt = 0; ; attempt++)
            {
                int port = requestedPort;
                if (port == 0)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                var candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
                candidate.Prefixes.Add("http://localhost:" + port + "/");
                try
                {
                    candidate.Start();
                    listener = candidate;
                    BaseAddress = new Uri("http://127.0.0.1:" + port + "/");
                    break;
                }
                catch (Exception) when (requestedPort == 0 && attempt < 5)
                {
                    candidate.Close();
                }
            }
            new Thread(Serve) { IsBackground = true, Name = "ApplianceStandIn" }.Start();
        }

        /// <summary>
        /// The https face the agent needs: TLS with the given certificate on another loopback port, each connection
        /// passed on to the plain http listener. Returns <see cref="TlsAddress"/>.
        /// </summary>
        /// <param name="port">The loopback port, or 0 for a free one.</param>
        public Uri StartTls(X509Certificate2 certificate, int port = 0)
        {
            tlsListener = new TcpListener(IPAddress.Loopback, port);
            tlsListener.Start();
            TlsAddress = new Uri("https://127.0.0.1:" + ((IPEndPoint)tlsListener.LocalEndpoint).Port + "/");
            var accepting = tlsListener;
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await accepting.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    var forwarding = System.Threading.Tasks.Task.Run(async () =>
                    {
                        using (client)
                        using (var tls = new System.Net.Security.SslStream(client.GetStream()))
                        using (var backend = new TcpClient())
                        {
                            await tls.AuthenticateAsServerAsync(certificate, false, System.Security.Authentication.SslProtocols.Tls12, false);
                            await backend.ConnectAsync(IPAddress.Loopback, BaseAddress.Port);
                            var plain = backend.GetStream();
                            await System.Threading.Tasks.Task.WhenAny(tls.CopyToAsync(plain), plain.CopyToAsync(tls));
                        }
                    });
                }
            });
            return TlsAddress;
        }

        public void Stop()
        {
            var current = listener;
            listener = null;
            if (current != null) current.Close();
            if (tlsListener != null) { tlsListener.Stop(); tlsListener = null; }
        }

        public void Dispose() { Stop(); }

        // ---------------------------------------------------------------- in-process API

        /// <summary>Queues a command (CommandInfo JSON: cmdType, input, ...) for a node. cmdId, nodeId and cmdStatus
        /// are filled in when missing (a new id, the node, <see cref="PendingAgentStatus"/>). Returns the stored command.</summary>
        public JObject QueueCommand(string nodeId, JObject command)
        {
            command = (JObject)command.DeepClone();
            if (command["cmdId"] == null || command["cmdId"].Type == JTokenType.Null) command["cmdId"] = Guid.NewGuid().ToString();
            if (command["nodeId"] == null) command["nodeId"] = nodeId;
            if (command["cmdStatus"] == null) command["cmdStatus"] = PendingAgentStatus;
            var id = Guid.Parse((string)command["cmdId"]);
            lock (sync)
            {
                Queue<Guid> queue;
                if (!queues.TryGetValue(nodeId, out queue)) queues[nodeId] = queue = new Queue<Guid>();
                queue.Enqueue(id);
                Store(id, command);
                return (JObject)command.DeepClone();
            }
        }

        /// <summary>Queues a command of the given type with its input parameters; returns its id.</summary>
        public Guid QueueCommand(string nodeId, string commandType, IDictionary<string, string> input = null)
        {
            var command = new JObject { ["cmdType"] = commandType, ["input"] = JObject.FromObject(input ?? new Dictionary<string, string>()) };
            return Guid.Parse((string)QueueCommand(nodeId, command)["cmdId"]);
        }

        /// <summary>The command as last queued or reported (PUT config/commands/{id}), or null.</summary>
        public JObject GetCommand(Guid id)
        {
            lock (sync) return commands.TryGetValue(id, out var command) ? (JObject)command.DeepClone() : null;
        }

        /// <summary>Every body PUT to config/commands/{id}, in order.</summary>
        public IList<JObject> GetCommandUpdates(Guid id)
        {
            lock (sync) return updates.TryGetValue(id, out var list) ? list.Select(u => (JObject)u.DeepClone()).ToList() : new List<JObject>();
        }

        /// <summary>Every EnvironmentInfo PUT to config/nodes/{id}/ping, in order.</summary>
        public IList<JObject> GetPings(string nodeId)
        {
            lock (sync) return pings.TryGetValue(nodeId, out var list) ? list.Select(p => (JObject)p.DeepClone()).ToList() : new List<JObject>();
        }

        /// <summary>The pollingInterval (ms) the ping answers with from now on; until set, the ping echoes the
        /// managementAgentPollingInterval the agent sent.</summary>
        public void SetPollingInterval(string nodeId, long milliseconds)
        {
            lock (sync) pollingIntervals[nodeId] = milliseconds;
        }

        /// <summary>Adds or replaces a node (NodeInfo JSON: nodeId, nodeType, nodeHost, nodeCert).</summary>
        public void AddNode(JObject node)
        {
            lock (sync) nodes[(string)node["nodeId"]] = (JObject)node.DeepClone();
        }

        public IList<RecordedRequest> Requests
        {
            get { lock (sync) return requests.ToList(); }
        }

        // ---------------------------------------------------------------- requests

        private void Serve()
        {
            var current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try { context = current.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                var record = new RecordedRequest
                {
                    Time = DateTime.UtcNow, Method = request.HttpMethod, PathAndQuery = request.Url.PathAndQuery,
                    Authorization = request.Headers["Authorization"], Body = body,
                };
                Reply reply;
                lock (sync)
                {
                    ReadCredential(record);
                    try { reply = Dispatch(request.HttpMethod, request.Url, record, body); }
                    catch (JsonException ex) { reply = Error(400, "Bad JSON body: " + ex.Message); }
                    catch (FormatException ex) { reply = Error(400, ex.Message); }
                    record.Status = reply.Status;
                    requests.Add(record);
                }
                var log = Log;
                if (log != null) lock (log) log.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, reply.Status);
                response.StatusCode = reply.Status;
                foreach (var header in reply.Headers) response.AddHeader(header.Key, header.Value);
                var bytes = reply.Content ?? (reply.Body == null ? new byte[0] : new UTF8Encoding(false).GetBytes(reply.Body.ToString(Formatting.None)));
                if (reply.Body != null) response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                var log = Log;
                if (log != null) lock (log) log.WriteLine("{0} {1} failed: {2}", request.HttpMethod, request.Url, ex);
                try { response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        private Reply Dispatch(string method, Uri url, RecordedRequest record, string body)
        {
            var cafe = DispatchCafe(method, url, record, body);
            if (cafe != null) return cafe;
            var segments = url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
            if (method == "GET" && segments.Count == 0) return Json(200, new JObject());
            if (method == "GET" && segments.Count == 2 && segments[0] == "installer")
            {
                var file = InstallerFolder == null ? null : Path.Combine(InstallerFolder, Path.GetFileName(segments[1]));
                return file != null && File.Exists(file) ? new Reply { Status = 200, Content = File.ReadAllBytes(file) } : Error(404, "No installer " + segments[1]);
            }
            int at = segments.IndexOf("config");
            bool admin = at < 0;
            if (admin) at = segments.IndexOf("admin");
            if (at < 0) return Error(404, "No route " + url.AbsolutePath);
            var s = segments.Skip(at + 1).ToArray();
            var route = method + " " + string.Join("/", s.Select((part, i) => i == 1 ? "{}" : part));
            string query(string name) => url.Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2 && p[0] == name).Select(p => Uri.UnescapeDataString(p[1])).FirstOrDefault();

            // The client sends its node credential only after a challenge (HttpWebRequest pre-authentication).
            if (!admin && record.Authorization == null)
            {
                var challenge = Error(401, "Credentials required");
                challenge.Headers["WWW-Authenticate"] = "Basic realm=\"appliance\"";
                return challenge;
            }

            switch ((admin ? "admin " : "") + route)
            {
                case "GET nodes":
                    var type = query("type");
                    return Json(200, new JArray(nodes.Values.Where(n => type == null || SameName((string)n["nodeType"], type)).Select(n => n.DeepClone())));
                case "POST nodes":
                case "admin POST nodes":
                    var node = ParseObject(body);
                    var nodeId = (string)node["nodeId"];
                    if (string.IsNullOrEmpty(nodeId)) return Error(400, "nodeId is required");
                    nodes[nodeId] = node;
                    var created = Json(201, null);
                    created.Headers["Location"] = new Uri(url, "nodes/" + Uri.EscapeDataString(nodeId)).AbsoluteUri;
                    return created;
                case "GET nodes/{}":
                    return nodes.TryGetValue(s[1], out node) ? Json(200, node) : Error(404, "No node " + s[1]);
                case "PUT nodes/{}":
                    bool existed = nodes.ContainsKey(s[1]);
                    nodes[s[1]] = ParseObject(body);
                    return Json(existed ? 204 : 201, null);
                case "PUT nodes/{}/ping":
                    var environment = ParseObject(body);
                    if (!pings.TryGetValue(s[1], out var list)) pings[s[1]] = list = new List<JObject>();
                    list.Add(environment);
                    var result = new JObject();
                    if (pollingIntervals.TryGetValue(s[1], out var interval)) result["pollingInterval"] = interval;
                    else if (environment["managementAgentPollingInterval"] != null) result["pollingInterval"] = environment["managementAgentPollingInterval"];
                    return Json(200, result);
                case "GET nodes/{}/commands":
                    var state = query("state");
                    return Json(200, new JArray(commandOrder.Select(id => commands[id])
                        .Where(c => string.Equals((string)c["nodeId"], s[1], StringComparison.OrdinalIgnoreCase))
                        .Where(c => state == null || SameName((string)c["cmdStatus"], state)).Select(c => c.DeepClone())));
                case "GET nodes/{}/commands/next-command":
                    if (queues.TryGetValue(s[1], out var queue) && queue.Count > 0) return Json(200, commands[queue.Dequeue()]);
                    return Error(404, "No command for " + s[1]);
                case "GET commands/{}":
                    return commands.TryGetValue(Guid.Parse(s[1]), out var command) ? Json(200, command) : Error(404, "No command " + s[1]);
                case "PUT commands/{}":
                    var commandId = Guid.Parse(s[1]);
                    var update = ParseObject(body);
                    existed = commands.ContainsKey(commandId);
                    Store(commandId, update);
                    if (!updates.TryGetValue(commandId, out var history)) updates[commandId] = history = new List<JObject>();
                    history.Add((JObject)update.DeepClone());
                    return Json(existed ? 204 : 201, null);
                case "admin POST nodes/{}/commands":
                    return Json(201, QueueCommand(s[1], ParseObject(body)));
                case "admin PUT nodes/{}/polling-interval":
                    pollingIntervals[s[1]] = long.Parse(body.Trim(), CultureInfo.InvariantCulture);
                    return Json(204, null);
                case "admin GET requests":
                    return Json(200, JArray.FromObject(requests));
                default:
                    return Error(404, "No route " + method + " " + url.AbsolutePath);
            }
        }

        private void Store(Guid id, JObject command)
        {
            if (!commands.ContainsKey(id)) commandOrder.Add(id);
            commands[id] = command;
        }

        /// <summary>Basic credential: user = Base64(UTF-8 node id), password = Base64(signature over the id).</summary>
        private void ReadCredential(RecordedRequest record)
        {
            var header = record.Authorization;
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return;
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2);
                record.NodeId = Encoding.UTF8.GetString(Convert.FromBase64String(pair[0]));
                if (pair.Length < 2 || !nodes.TryGetValue(record.NodeId, out var node) || node["nodeCert"] == null) return;
                using (var certificate = new X509Certificate2(Convert.FromBase64String((string)node["nodeCert"])))
                using (var rsa = certificate.GetRSAPublicKey())
                {
                    record.SignatureValid = rsa.VerifyData(Encoding.UTF8.GetBytes(record.NodeId), Convert.FromBase64String(pair[1]),
                        HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                // Not a node credential (e.g. a user name and password): recorded as it came.
            }
        }

        /// <summary>Enum values travel by name or by description ("RaldaVik" / "RALDAVIK", "PendingAgent" / "PENDING_AGENT").</summary>
        private static bool SameName(string a, string b)
        {
            string plain(string v) => new string((v ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            return plain(a) == plain(b);
        }

        private static JToken ParseJson(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        private static JObject ParseObject(string text)
        {
            var token = ParseJson(text);
            if (token.Type != JTokenType.Object) throw new JsonSerializationException("A JSON object is expected");
            return (JObject)token;
        }

        private static Reply Json(int status, JToken body) { return new Reply { Status = status, Body = body }; }

        /// <summary>The error envelope the client reads: { "errors": [ { "code": ..., "message": ... } ] }.</summary>
        private static Reply Error(int status, string message)
        {
            return Json(status, new JObject { ["errors"] = new JArray(new JObject { ["code"] = status, ["message"] = message }) });
        }

        private sealed class Reply
        {
            public int Status;
            public JToken Body;
            public byte[] Content;
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
        }
    }
}
