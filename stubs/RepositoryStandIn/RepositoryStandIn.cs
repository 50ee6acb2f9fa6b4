// Stands in for the repository's data services (part 029: .../Data/MetaModel.svc, SecurityModel.svc,
// ManagementModel.svc, ProfileModel.svc, ScvmmModel.svc, TrackingModel.svc, CoreModel.svc ...) for their clients,
// since the real server needs the WCF Data Services server and SQL Server. A small loopback HTTP server that speaks
// the Atom OData protocol of System.Data.Services.Client and keeps in memory what the clients send.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace WellaNor.Repository.StandIn
{
    /// <summary>
    /// Serves every "&lt;Model&gt;.svc" address under its base address (any prefix, e.g. /repository/Data/); each model
    /// keeps its own entity sets. Entries are stored as sent (property elements, Atom category type, links).
    /// </summary>
    public sealed partial class RepositoryStandIn : IDisposable
    {
        private static readonly XNamespace A = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private static readonly string Related = D.NamespaceName + "/related/";
        private const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;

        private readonly object sync = new object();
        private readonly Dictionary<string, Model> models = new Dictionary<string, Model>(StringComparer.OrdinalIgnoreCase);
        private readonly int requestedPort;
        private HttpListener listener;

        public RepositoryStandIn() : this(0) { }

        /// <param name="port">The loopback port, or 0 for a free one.</param>
        public RepositoryStandIn(int port) { requestedPort = port; }

        /// <summary>http://127.0.0.1:port/ once started.</summary>
        public Uri BaseAddress { get; private set; }

        /// <summary>When set, one line per request.</summary>
        public TextWriter Log { get; set; }

        /// <summary>The address the product uses for a model, e.g. http://127.0.0.1:port/repository/Data/MetaModel.svc/.</summary>
        public Uri GetServiceUri(string modelName)
        {
            return new Uri(BaseAddress, "repository/Data/" + modelName + ".svc/");
        }

        public static int Main(string[] args)
        {
            int data = Array.IndexOf(args, "--data") + 1;
            int port = args.Where((a, i) => data == 0 || i != data).Select(a => { int n; return int.TryParse(a, out n) ? n : 0; }).FirstOrDefault(n => n > 0);
            var server = new RepositoryStandIn(port) { Log = args.Contains("-v") ? Console.Error : null };
            server.Start();
            Console.WriteLine(server.BaseAddress);
            StartTlsOption(server, args);
            Console.WriteLine("Data services: " + server.GetServiceUri("<Model>") + " (Ctrl+C stops)");
            if (data > 0) Console.WriteLine("{0} entries from {1}", DataFile.Load(server, args[data]), args[data]);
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
            new Thread(Serve) { IsBackground = true, Name = "RepositoryStandIn" }.Start();
        }

        public void Stop()
        {
            var current = listener;
            listener = null;
            if (current != null) current.Close();
            StopTls();
        }

        public void Dispose() { Stop(); }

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
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                string method = request.HttpMethod;
                if (method == "POST" && request.Headers["X-HTTP-Method"] != null) method = request.Headers["X-HTTP-Method"];
                Reply reply;
                lock (sync) reply = Dispatch(method, request.Url, name => request.Headers[name], body.ToArray(), null);
                var log = Log;
                if (log != null) lock (log) log.WriteLine("{0} {1} -> {2}", method, request.Url.PathAndQuery, reply.Status);
                response.StatusCode = reply.Status;
                if (reply.Type != null) response.ContentType = reply.Type;
                foreach (var header in reply.Headers) response.AddHeader(header.Key, header.Value);
                // The version header here is always 1.0, even for replies that use $inlinecount,
                // which a WCF Data Services server marks as 2.0.
                response.AddHeader("DataServiceVersion", "1.0;");
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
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

        /// <summary>Handles a request of DataFile as Handle does one from the network; returns its Location header.</summary>
        internal string Send(string method, Uri url, string type, string body)
        {
            Reply reply;
            lock (sync) reply = Dispatch(method, url, name => name == "Content-Type" ? type : null, Encoding.UTF8.GetBytes(body), null);
            if (reply.Status >= 300) throw new InvalidDataException(method + " " + url.PathAndQuery + ": " + Encoding.UTF8.GetString(reply.Body));
            string location;
            return reply.Headers.TryGetValue("Location", out location) ? location : null;
        }

        // ---------------------------------------------------------------- requests

        private Reply Dispatch(string method, Uri url, Func<string, string> header, byte[] body, Dictionary<string, Entry> ids)
        {
            string path = url.AbsolutePath;
            int at = path.IndexOf(".svc", IgnoreCase);
            if (at < 0) return Error(404, "No data service (.svc) at " + path);
            string root = url.GetLeftPart(UriPartial.Authority) + path.Substring(0, at + 4) + "/";
            string modelName = path.Substring(0, at);
            modelName = modelName.Substring(modelName.LastIndexOf('/') + 1);
            Model model;
            // Every name before .svc gets a model, created empty on first use, so an unknown
            // service answers as an empty one instead of with 404.
            if (!models.TryGetValue(modelName, out model)) models[modelName] = model = new Model();
            var segments = Segments(path.Substring(at + 4));
            var query = url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);
            try
            {
                if (segments.Count == 0) return ServiceDocument(model, root);
                if (segments[0] == "$batch") return Batch(root, header("Content-Type"), body);
                if (segments[0] == "$metadata") return Error(404, "The repository stand-in has no $metadata.");
                string contentType = header("Content-Type") ?? string.Empty;
                if (segments.Count == 1 && (Operations.Contains(segments[0])
                    || (method == "POST" && contentType.StartsWith("application/xml", IgnoreCase) && header("Slug") == null)))
                    return Operation(model, root, segments[0], query, body);
                return Resource(method, model, root, segments, query, header, body, ids ?? new Dictionary<string, Entry>());
            }
            catch (Fault fault) { return Error(fault.Status, fault.Message); }
            catch (Exception ex) when (ex is FormatException || ex is XmlException || ex is NotSupportedException || ex is InvalidCastException)
            {
                return Error(400, ex.Message);
            }
        }

        /// <summary>Splits a path on the slashes outside parentheses and quotes, then unescapes each segment.</summary>
        private static List<string> Segments(string path)
        {
            var result = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= path.Length; i++)
            {
                if (i < path.Length && path[i] == '(') depth++;
                else if (i < path.Length && path[i] == ')') depth--;
                else if (i == path.Length || (path[i] == '/' && depth == 0))
                {
                    if (i > start) result.Add(Uri.UnescapeDataString(path.Substring(start, i - start)));
                    start = i + 1;
                }
            }
            return result;
        }

        private static void SplitKey(string segment, out string name, out string key)
        {
            int open = segment.IndexOf('(');
            name = open < 0 ? segment : segment.Substring(0, open);
            key = open < 0 ? null : segment.Substring(open + 1, segment.LastIndexOf(')') - open - 1);
        }

        /// <summary>What a resource path addresses: a set or navigation (Items), one entry, a property, links, a value or a count.</summary>
        private sealed class Target
        {
            public SetInfo Set;
            public List<Entry> Items = new List<Entry>();
            public Entry Parent, Entry;
            public string Nav, Property;
            public bool Single, Links, Value, Count;
        }

        private Target Walk(Model model, List<string> segments, Dictionary<string, Entry> ids)
        {
            var target = new Target();
            string name, key;
            SplitKey(segments[0], out name, out key);
            Entry byId;
            if (name.StartsWith("$", StringComparison.Ordinal) && ids.TryGetValue(name, out byId))
            {
                target.Entry = byId;
                target.Set = byId.Set;
                target.Single = true;
            }
            else
            {
                // An entity set that was never written to gives an empty set here, where a WCF
                // Data Services server answers 404 for an unknown segment.
                target.Set = model.GetSet(name, false) ?? new SetInfo { Name = name };
                target.Items = target.Set.Items;
                if (!string.IsNullOrEmpty(key)) Find(model, target, key);
            }
            for (int i = 1; i < segments.Count; i++)
            {
                string segment = segments[i];
                if (segment == "$links") { target.Links = true; continue; }
                if (segment == "$value") { target.Value = true; continue; }
                if (segment == "$count") { target.Count = true; continue; }
                if (!target.Single) throw new Fault(400, "Segment '" + segment + "' must follow a single entry.");
                if (target.Entry == null) throw new Fault(404, "Resource not found for the segment '" + segment + "'.");
                SplitKey(segment, out name, out key);
                if (!target.Links && target.Entry.Prop(name) != null) { target.Property = name; continue; }
                var parent = target.Entry;
                target = new Target { Links = target.Links, Parent = parent, Nav = name, Items = model.Read(parent, name) };
                target.Set = target.Items.Select(e => e.Set).FirstOrDefault() ?? model.GetSet(name, false) ?? new SetInfo { Name = name };
                if (!string.IsNullOrEmpty(key)) Find(model, target, key);
                else if (!model.Many(parent, name)) { target.Entry = target.Items.FirstOrDefault(); target.Single = true; }
            }
            return target;
        }

        private static void Find(Model model, Target target, string key)
        {
            target.Entry = model.FindByKey(target.Set, target.Items, key) ?? (target.Parent == null ? model.Identity(target.Set, key) : null);
            if (target.Entry == null) throw new Fault(404, "Resource not found for the segment '" + target.Set.Name + "(" + key + ")'.");
            target.Single = true;
        }

        private Reply Resource(string method, Model model, string root, List<string> segments, Dictionary<string, string> query,
            Func<string, string> header, byte[] body, Dictionary<string, Entry> ids)
        {
            var target = Walk(model, segments, ids);
            if (method == "GET" && target.Parent == null) target.Items = AsIdentity(model, target.Set, target.Items, header);
            switch (method)
            {
                case "GET":
                    if (target.Count) return Text(Query(model, target.Items, query, null).ToString(CultureInfo.InvariantCulture), "text/plain");
                    if (target.Links)
                    {
                        var uris = (target.Single ? new[] { target.Entry } : target.Items.ToArray()).Where(e => e != null)
                            .Select(e => new XElement(D + "uri", root + e.Path)).ToList();
                        return Xml(target.Single ? (uris.FirstOrDefault() ?? new XElement(D + "uri")) : new XElement(D + "links", uris), "application/xml");
                    }
                    if (target.Property != null)
                    {
                        var prop = target.Entry.Prop(target.Property);
                        if (target.Value) return Text(prop.Value, "text/plain");
                        var copy = new XElement(prop);
                        copy.Add(new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M));
                        return Xml(copy, "application/xml");
                    }
                    if (target.Value)
                    {
                        if (target.Entry.Media == null) throw new Fault(404, "The entry has no media resource.");
                        return new Reply { Type = target.Entry.MediaType, Body = target.Entry.Media };
                    }
                    // $select is not applied: entries are written with every stored property,
                    // whereas a WCF Data Services server projects only the named ones.
                    var expand = Expand(query);
                    if (target.Single)
                    {
                        if (target.Entry == null) return new Reply { Status = 204 };
                        return Xml(Declare(Write(model, root, target.Entry, expand), root), "application/atom+xml;type=entry");
                    }
                    var page = new List<Entry>();
                    int total = Query(model, target.Items, query, page);
                    string self = target.Parent != null ? target.Parent.Path + "/" + target.Nav : target.Set.Name;
                    var feed = Feed(model, root, target.Nav ?? target.Set.Name, self, page, expand);
                    if (query.ContainsKey("$inlinecount") && query["$inlinecount"] == "allpages") feed.AddFirst(new XElement(M + "count", total));
                    return Xml(Declare(feed, root), "application/atom+xml;type=feed");

                case "POST":
                    if (target.Links)
                    {
                        model.Link(target.Parent, target.Nav, LinkTarget(model, body, ids), true);
                        return new Reply { Status = 204 };
                    }
                    if (target.Single) throw new Fault(405, "POST must address an entity set or a collection navigation.");
                    Entry created;
                    string contentType = header("Content-Type") ?? string.Empty;
                    if (contentType.StartsWith("application/atom+xml", IgnoreCase))
                    {
                        var x = XDocument.Load(new MemoryStream(body)).Root;
                        if (x.Name != A + "entry") throw new Fault(400, "An Atom entry is expected.");
                        var category = x.Elements(A + "category").Select(c => (string)c.Attribute("term")).FirstOrDefault();
                        var set = target.Parent == null ? model.GetSet(target.Set.Name, true) : model.SetOfType(category, target.Set.Name);
                        created = new Entry { Set = set, Type = category };
                        created.Props.AddRange(Properties(x));
                        model.Add(created, null);
                        Bind(model, created, x, ids);
                    }
                    else
                    {
                        var set = target.Parent == null ? model.GetSet(target.Set.Name, true) : model.SetOfType(null, target.Set.Name);
                        created = new Entry { Set = set, Type = set.Items.Select(e => e.Type).FirstOrDefault(t => t != null), Media = body, MediaType = contentType };
                        model.Add(created, header("Slug"));
                    }
                    if (target.Parent != null) model.Link(target.Parent, target.Nav, created, true);
                    string contentId = header("Content-ID");
                    if (contentId != null) ids["$" + contentId.Trim()] = created;
                    var reply = Xml(Declare(Write(model, root, created, null), root), "application/atom+xml;type=entry");
                    reply.Status = 201;
                    reply.Headers["Location"] = root + created.Path;
                    return reply;

                case "PUT":
                case "MERGE":
                case "PATCH":
                    if (target.Links)
                    {
                        model.Link(target.Parent, target.Nav, LinkTarget(model, body, ids), false);
                        return new Reply { Status = 204 };
                    }
                    if (!target.Single || target.Entry == null) throw new Fault(405, method + " must address a single entry.");
                    if (target.Value)
                    {
                        target.Entry.Media = body;
                        target.Entry.MediaType = header("Content-Type");
                        return new Reply { Status = 204 };
                    }
                    var update = XDocument.Load(new MemoryStream(body)).Root;
                    var incoming = Properties(update).ToList();
                    // PUT drops the stored properties that the payload leaves out, keys excepted,
                    // while a WCF Data Services server resets them to their default values
                    // instead.
                    if (method == "PUT") target.Entry.Props.RemoveAll(p => incoming.All(n => n.Name != p.Name) && !target.Entry.IsKey(p));
                    foreach (var prop in incoming)
                    {
                        int index = target.Entry.Props.FindIndex(p => p.Name == prop.Name);
                        if (index < 0) target.Entry.Props.Add(prop);
                        else target.Entry.Props[index] = prop;
                    }
                    target.Entry.Type = update.Elements(A + "category").Select(c => (string)c.Attribute("term")).FirstOrDefault() ?? target.Entry.Type;
                    Bind(model, target.Entry, update, ids);
                    return new Reply { Status = 204 };

                case "DELETE":
                    if (target.Links)
                    {
                        foreach (var linked in target.Entry != null ? new List<Entry> { target.Entry } : target.Items)
                            model.Unlink(target.Parent, target.Nav, linked);
                        return new Reply { Status = 204 };
                    }
                    if (!target.Single || target.Entry == null) throw new Fault(405, "DELETE must address a single entry.");
                    model.Remove(target.Entry);
                    return new Reply { Status = 204 };
            }
            throw new Fault(405, "Method " + method + " is not supported.");
        }

        private static IEnumerable<XElement> Properties(XElement entry)
        {
            var content = entry.Element(A + "content");
            var props = (content == null ? null : content.Element(M + "properties")) ?? entry.Element(M + "properties");
            return props == null ? Enumerable.Empty<XElement>() : props.Elements().Select(p => new XElement(p)).ToList();
        }

        /// <summary>Links written in an entry payload (bindings) are stored as links.</summary>
        private void Bind(Model model, Entry entry, XElement x, Dictionary<string, Entry> ids)
        {
            foreach (var link in x.Elements(A + "link"))
            {
                string rel = (string)link.Attribute("rel"), href = (string)link.Attribute("href");
                if (rel == null || href == null || !rel.StartsWith(Related, StringComparison.Ordinal)) continue;
                var target = Resolve(model, href, ids);
                if (target != null) model.Link(entry, rel.Substring(Related.Length), target, ((string)link.Attribute("type") ?? string.Empty).Contains("type=feed"));
            }
        }

        private Entry LinkTarget(Model model, byte[] body, Dictionary<string, Entry> ids)
        {
            var uri = XDocument.Load(new MemoryStream(body)).Root.Value.Trim();
            var entry = Resolve(model, uri, ids);
            if (entry == null) throw new Fault(404, "No entry at " + uri);
            return entry;
        }

        private Entry Resolve(Model model, string uri, Dictionary<string, Entry> ids)
        {
            int at = uri.IndexOf(".svc", IgnoreCase);
            var segments = Segments(at < 0 ? uri : uri.Substring(at + 4));
            if (segments.Count == 0) return null;
            var target = Walk(model, segments, ids);
            return target.Single ? target.Entry : null;
        }

        private int Query(Model model, List<Entry> items, Dictionary<string, string> query, List<Entry> page)
        {
            IEnumerable<Entry> result = items;
            Func<object, string, object> member = (o, n) => Member(model, o, n);
            string text;
            if (query.TryGetValue("$filter", out text))
            {
                var filter = ODataExpression.Parse(text);
                result = result.Where(e => ODataExpression.Truth(filter.Evaluate(e, member)));
            }
            if (query.TryGetValue("$orderby", out text))
            {
                var keys = ODataExpression.ParseOrderBy(text);
                var list = result.Select((e, i) => new KeyValuePair<Entry, int>(e, i)).ToList();
                list.Sort((x, y) =>
                {
                    foreach (var key in keys)
                    {
                        int c = ODataExpression.Compare(key.Key.Evaluate(x.Key, member), key.Key.Evaluate(y.Key, member));
                        if (c != 0) return key.Value ? -c : c;
                    }
                    return x.Value.CompareTo(y.Value);
                });
                result = list.Select(x => x.Key);
            }
            var all = result.ToList();
            int total = all.Count;
            if (page == null) return total;
            if (query.TryGetValue("$skip", out text)) all = all.Skip(int.Parse(text, CultureInfo.InvariantCulture)).ToList();
            if (query.TryGetValue("$top", out text)) all = all.Take(int.Parse(text, CultureInfo.InvariantCulture)).ToList();
            page.AddRange(all);
            return total;
        }

        /// <summary>A member of an entry (property value or navigation) or of a complex value.</summary>
        private static object Member(Model model, object owner, string name)
        {
            var entry = owner as Entry;
            if (entry != null)
            {
                var prop = entry.Prop(name);
                if (prop != null) return Value(prop);
                var linked = model.Read(entry, name);
                if (model.Many(entry, name)) return linked;
                return linked.FirstOrDefault();
            }
            var complex = owner as XElement;
            var child = complex == null ? null : complex.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return child == null ? null : Value(child);
        }

        /// <summary>The typed value of a property element (m:type), or the element itself for a complex value.</summary>
        private static object Value(XElement prop)
        {
            if (prop == null || (string)prop.Attribute(M + "null") == "true") return null;
            if (prop.HasElements) return prop;
            string v = prop.Value;
            try
            {
                switch ((string)prop.Attribute(M + "type") ?? "Edm.String")
                {
                    case "Edm.Byte": case "Edm.SByte": case "Edm.Int16": case "Edm.Int32": case "Edm.Int64":
                        return long.Parse(v, CultureInfo.InvariantCulture);
                    case "Edm.Decimal": return decimal.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case "Edm.Double": case "Edm.Single": return XmlConvert.ToDouble(v);
                    case "Edm.Boolean": return XmlConvert.ToBoolean(v);
                    case "Edm.Guid": return Guid.Parse(v);
                    case "Edm.DateTime": return XmlConvert.ToDateTime(v, XmlDateTimeSerializationMode.RoundtripKind);
                    case "Edm.DateTimeOffset": return XmlConvert.ToDateTimeOffset(v);
                    case "Edm.Time": return XmlConvert.ToTimeSpan(v);
                    default: return v;
                }
            }
            catch (FormatException) { return v; }
        }

        private sealed class ExpandTree : Dictionary<string, ExpandTree> { }

        private static ExpandTree Expand(Dictionary<string, string> query)
        {
            var tree = new ExpandTree();
            string text;
            if (!query.TryGetValue("$expand", out text)) return tree;
            foreach (var path in text.Split(','))
            {
                var node = tree;
                foreach (var nav in path.Trim().Split('/'))
                {
                    ExpandTree next;
                    if (!node.TryGetValue(nav, out next)) node[nav] = next = new ExpandTree();
                    node = next;
                }
            }
            return tree;
        }

        // ---------------------------------------------------------------- Atom

        private static XElement Declare(XElement element, string root)
        {
            element.Add(new XAttribute(XNamespace.Xml + "base", root), new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M));
            return element;
        }

        private static string Now()
        {
            return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);
        }

        private static XElement Feed(Model model, string root, string title, string self, IEnumerable<Entry> entries, ExpandTree expand)
        {
            return new XElement(A + "feed",
                new XElement(A + "title", new XAttribute("type", "text"), title),
                new XElement(A + "id", root + self),
                new XElement(A + "updated", Now()),
                new XElement(A + "link", new XAttribute("rel", "self"), new XAttribute("title", title), new XAttribute("href", self)),
                entries.Select(e => Write(model, root, e, expand)));
        }

        private static XElement Write(Model model, string root, Entry entry, ExpandTree expand)
        {
            string type = entry.Type == null ? entry.Set.Name : entry.Type.Substring(entry.Type.LastIndexOf('.') + 1);
            var x = new XElement(A + "entry",
                new XElement(A + "id", root + entry.Path),
                new XElement(A + "title", new XAttribute("type", "text")),
                new XElement(A + "updated", Now()),
                new XElement(A + "author", new XElement(A + "name")),
                new XElement(A + "link", new XAttribute("rel", "edit"), new XAttribute("title", type), new XAttribute("href", entry.Path)));
            if (entry.Media != null)
                x.Add(new XElement(A + "link", new XAttribute("rel", "edit-media"), new XAttribute("title", type), new XAttribute("href", entry.Path + "/$value")));
            var navs = entry.Links.Keys.Union(model.NavsOf(entry));
            if (expand != null) navs = navs.Union(expand.Keys.Where(n => entry.Prop(n) == null && model.Read(entry, n).Count > 0));
            foreach (var nav in navs.ToList())
            {
                bool many = model.Many(entry, nav);
                var link = new XElement(A + "link", new XAttribute("rel", Related + nav),
                    new XAttribute("type", "application/atom+xml;type=" + (many ? "feed" : "entry")),
                    new XAttribute("title", nav), new XAttribute("href", entry.Path + "/" + nav));
                ExpandTree sub;
                if (expand != null && expand.TryGetValue(nav, out sub))
                {
                    var linked = model.Read(entry, nav);
                    if (many)
                        link.Add(new XElement(M + "inline", Feed(model, root, nav, entry.Path + "/" + nav, linked, sub)));
                    else
                        link.Add(new XElement(M + "inline", linked.Take(1).Select(e => Write(model, root, e, sub))));
                }
                x.Add(link);
            }
            if (entry.Type != null)
                x.Add(new XElement(A + "category", new XAttribute("term", entry.Type), new XAttribute("scheme", D.NamespaceName + "/scheme")));
            var props = new XElement(M + "properties", entry.Props.Select(p => new XElement(p)));
            if (entry.Media != null)
            {
                x.Add(new XElement(A + "content", new XAttribute("type", entry.MediaType ?? "application/octet-stream"), new XAttribute("src", root + entry.Path + "/$value")));
                x.Add(props);
            }
            else x.Add(new XElement(A + "content", new XAttribute("type", "application/xml"), props));
            return x;
        }

        private Reply ServiceDocument(Model model, string root)
        {
            XNamespace app = "http://www.w3.org/2007/app";
            return Xml(new XElement(app + "service", new XAttribute(XNamespace.Xml + "base", root), new XAttribute(XNamespace.Xmlns + "atom", A),
                new XElement(app + "workspace", new XElement(A + "title", "Default"),
                    model.Sets.Values.Select(s => new XElement(app + "collection", new XAttribute("href", s.Name), new XElement(A + "title", s.Name))))),
                "application/atomsvc+xml");
        }

        // ---------------------------------------------------------------- service operations

        private static readonly HashSet<string> Operations = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GetGroupMembersForRoleAssignment", "SynchronizeUsersInRoleAssignment"
        };

        /// <summary>
        /// Service operations over the stored security entries (RoleAssignments keyed by Name/ScopeName/ApplicationName,
        /// linked to Identities by "Identities"; the members come back as a feed of Identity entries), and the invokes (POST application/xml) of the licence checks, which are
        /// refused: no licence verifying key is present.
        /// </summary>
        private Reply Operation(Model model, string root, string name, Dictionary<string, string> query, byte[] body)
        {
            Func<string[], string> arg = names =>
            {
                var pair = query.FirstOrDefault(q => names.Contains(q.Key, StringComparer.OrdinalIgnoreCase));
                if (pair.Value == null) throw new Fault(400, "Parameter '" + names[0] + "' is missing.");
                try { return ODataExpression.Text(ODataExpression.ParseLiteral(pair.Value)); }
                catch (FormatException) { return pair.Value; }
            };
            if (Operations.Contains(name))
            {
                string application = arg(new[] { "applicationName", "application" }), scope = arg(new[] { "scopeName", "scope" });
                string role = arg(new[] { "roleName", "roleAssignmentName", "role" });
                var assignment = model.GetSet("RoleAssignments", true).Items.FirstOrDefault(e =>
                    ODataExpression.Equal(Value(e.Prop("Name")), role) && ODataExpression.Equal(Value(e.Prop("ScopeName")), scope)
                    && ODataExpression.Equal(Value(e.Prop("ApplicationName")), application));
                if (assignment == null) throw new Fault(404, "No role assignment '" + role + "' in scope '" + scope + "' of '" + application + "'.");
                var members = assignment.Linked("Identities");
                if (name.Equals("GetGroupMembersForRoleAssignment", IgnoreCase))
                    return Xml(Declare(Feed(model, root, name, name, members, null), root), "application/atom+xml;type=feed");
                var wanted = arg(new[] { "members", "users" }).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                var identities = model.GetSet("Identities", true);
                members.Clear();
                foreach (var member in wanted)
                {
                    var identity = identities.Items.FirstOrDefault(i => ODataExpression.Equal(Value(i.Prop("Name")), member) || ODataExpression.Equal(Value(i.Prop("Sid")), member));
                    if (identity == null)
                    {
                        identity = new Entry { Set = identities, Type = identities.Items.Select(i => i.Type).FirstOrDefault(t => t != null) };
                        identity.Props.Add(new XElement(D + "Sid", member));
                        identity.Props.Add(new XElement(D + "Name", member));
                        model.Add(identity, null);
                    }
                    model.Link(assignment, "Identities", identity, true);
                }
                return new Reply { Status = 204 };
            }
            switch (name)
            {
                case "CheckTemplateIsLicensedRequest":
                case "CheckLicenseQuotaRequest":
                    return Xml(new XElement(D + name, "<boolean>false</boolean>"), "application/xml");
                case "ValidateLicenseKeyRequest":
                case "AddMultipleLicenseKeyRequest":
                    return Error(403, "The licence is refused: no licence verifying key is present.");
            }
            if (name.Equals("SubmitVirtualMachineRequest", IgnoreCase)) return SubmitVirtualMachineRequest(model, body);
            if (name.Equals("AllocateReservationRequest", IgnoreCase)) return AllocateReservationRequest(model, body);
            return Error(501, "The service operation '" + name + "' is not provided by the repository stand-in.");
        }

        // ---------------------------------------------------------------- $batch

        private Reply Batch(string root, string contentType, byte[] body)
        {
            var ids = new Dictionary<string, Entry>();
            string boundary = "batchresponse_" + Guid.NewGuid();
            var output = new StringBuilder();
            foreach (var part in Parts(Encoding.UTF8.GetString(body).Replace("\r\n", "\n"), contentType))
            {
                output.Append("--").Append(boundary).Append("\r\n");
                if (!part.Key.TryGetValue("Content-Type", out contentType) || !contentType.StartsWith("multipart/mixed", IgnoreCase))
                {
                    output.Append(HttpPart(Inner(root, part.Value, ids)));
                    continue;
                }
                string changeset = "changesetresponse_" + Guid.NewGuid();
                var inner = new StringBuilder();
                Reply failed = null;
                var saved = models.ToDictionary(m => m.Key, m => m.Value.Copy());
                foreach (var operation in Parts(part.Value, contentType))
                {
                    var reply = Inner(root, operation.Value, ids);
                    if (reply.Status >= 400) { failed = reply; break; }
                    inner.Append("--").Append(changeset).Append("\r\n").Append(HttpPart(reply));
                }
                if (failed != null)
                {
                    // A changeset is one transaction: nothing of it stays.
                    models.Clear();
                    foreach (var model in saved) models[model.Key] = model.Value;
                    output.Append(HttpPart(failed));
                }
                else output.Append("Content-Type: multipart/mixed; boundary=").Append(changeset).Append("\r\n\r\n")
                    .Append(inner).Append("--").Append(changeset).Append("--\r\n");
            }
            output.Append("--").Append(boundary).Append("--\r\n");
            return new Reply { Status = 202, Type = "multipart/mixed; boundary=" + boundary, Body = Encoding.UTF8.GetBytes(output.ToString()) };
        }

        /// <summary>The parts of a multipart body (lines ending in LF) as (headers, content).</summary>
        private static IEnumerable<KeyValuePair<Dictionary<string, string>, string>> Parts(string text, string contentType)
        {
            int b = contentType.IndexOf("boundary=", IgnoreCase);
            string delimiter = "--" + contentType.Substring(b + 9).Split(';')[0].Trim().Trim('"');
            var pieces = text.Split(new[] { delimiter }, StringSplitOptions.None);
            for (int i = 1; i < pieces.Length && !pieces[i].StartsWith("--", StringComparison.Ordinal); i++)
            {
                string piece = pieces[i];
                if (piece.StartsWith("\n", StringComparison.Ordinal)) piece = piece.Substring(1);
                if (piece.EndsWith("\n", StringComparison.Ordinal)) piece = piece.Substring(0, piece.Length - 1);
                yield return Head(piece, 0);
            }
        }

        /// <summary>Header lines (from line <paramref name="skip"/>) up to the blank line, and the content after it.</summary>
        private static KeyValuePair<Dictionary<string, string>, string> Head(string text, int skip)
        {
            int end = text.IndexOf("\n\n", StringComparison.Ordinal);
            string head = end < 0 ? text : text.Substring(0, end);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in head.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(skip))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return new KeyValuePair<Dictionary<string, string>, string>(headers, end < 0 ? string.Empty : text.Substring(end + 2));
        }

        private Reply Inner(string root, string http, Dictionary<string, Entry> ids)
        {
            string[] requestLine = (http + "\n").Substring(0, (http + "\n").IndexOf('\n')).Split(' ');
            var request = Head(http, 1);
            var url = Uri.IsWellFormedUriString(requestLine[1], UriKind.Absolute) ? new Uri(requestLine[1]) : new Uri(new Uri(root), requestLine[1]);
            string value;
            string method = request.Key.TryGetValue("X-HTTP-Method", out value) ? value : requestLine[0];
            var reply = Dispatch(method, url, n => request.Key.TryGetValue(n, out value) ? value : null, Encoding.UTF8.GetBytes(request.Value), ids);
            if (request.Key.TryGetValue("Content-ID", out value)) reply.Headers["Content-ID"] = value;
            return reply;
        }

        private static string HttpPart(Reply reply)
        {
            var text = new StringBuilder("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
            text.Append("HTTP/1.1 ").Append(reply.Status).Append(' ').Append(Reason(reply.Status)).Append("\r\n");
            foreach (var header in reply.Headers) text.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            if (reply.Type != null) text.Append("Content-Type: ").Append(reply.Type).Append("\r\n");
            text.Append("DataServiceVersion: 1.0;\r\n\r\n");
            if (reply.Body.Length > 0) text.Append(Encoding.UTF8.GetString(reply.Body)).Append("\r\n");
            return text.ToString();
        }

        private static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 201: return "Created";
                case 202: return "Accepted";
                case 204: return "No Content";
                case 400: return "Bad Request";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 501: return "Not Implemented";
                default: return "Error";
            }
        }

        // ---------------------------------------------------------------- replies

        private sealed class Reply
        {
            public int Status = 200;
            public string Type;
            public byte[] Body = new byte[0];
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        private sealed class Fault : Exception
        {
            public Fault(int status, string message) : base(message) { Status = status; }
            public int Status { get; private set; }
        }

        private static Reply Xml(XElement element, string type)
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), element).Save(writer);
            return new Reply { Type = type + ";charset=utf-8", Body = stream.ToArray() };
        }

        private static Reply Text(string text, string type)
        {
            return new Reply { Type = type + ";charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }

        private static Reply Error(int status, string message)
        {
            var reply = Xml(new XElement(M + "error", new XElement(M + "code"),
                new XElement(M + "message", new XAttribute(XNamespace.Xml + "lang", "en-US"), message)), "application/xml");
            reply.Status = status;
            return reply;
        }

        // ---------------------------------------------------------------- store

        private sealed class SetInfo
        {
            public string Name;
            public string[] Keys;
            public long LastNumber;
            public readonly List<Entry> Items = new List<Entry>();
        }

        private sealed class Entry
        {
            public SetInfo Set;
            public string Type, Key, MediaType;
            public byte[] Media;
            public List<KeyValuePair<string, object>> KeyParts;
            public readonly List<XElement> Props = new List<XElement>();
            public readonly Dictionary<string, List<Entry>> Links = new Dictionary<string, List<Entry>>();

            public string Owner { get { return Type ?? Set.Name; } }

            /// <summary>Set(key) as used in URLs; characters that are unsafe in a URL are escaped.</summary>
            public string Path
            {
                get
                {
                    var text = new StringBuilder(Set.Name).Append('(');
                    foreach (byte b in Encoding.UTF8.GetBytes(Key))
                        text.Append(b < 128 && (char.IsLetterOrDigit((char)b) || "'(),=:@$-_.~!*+;".IndexOf((char)b) >= 0) ? ((char)b).ToString() : "%" + b.ToString("X2"));
                    return text.Append(')').ToString();
                }
            }

            public XElement Prop(string name) { return Props.FirstOrDefault(p => p.Name.LocalName == name); }

            public bool IsKey(XElement prop) { return Set.Keys != null && Set.Keys.Contains(prop.Name.LocalName); }

            public List<Entry> Linked(string nav)
            {
                List<Entry> list;
                if (!Links.TryGetValue(nav, out list)) Links[nav] = list = new List<Entry>();
                return list;
            }
        }

        private sealed class Model
        {
            public readonly Dictionary<string, SetInfo> Sets = new Dictionary<string, SetInfo>(StringComparer.OrdinalIgnoreCase);
            private readonly Dictionary<string, Dictionary<string, bool>> navs = new Dictionary<string, Dictionary<string, bool>>();
            private readonly Dictionary<string, SetInfo> setOfType = new Dictionary<string, SetInfo>();
            private int surrogate;

            public SetInfo GetSet(string name, bool create)
            {
                SetInfo set;
                if (!Sets.TryGetValue(name, out set) && create) Sets[name] = set = new SetInfo { Name = name };
                return set;
            }

            /// <summary>The set that holds entries of a type (for inserts through a navigation), else one named after the navigation.</summary>
            public SetInfo SetOfType(string type, string fallback)
            {
                SetInfo set;
                return type != null && setOfType.TryGetValue(type, out set) ? set : GetSet(fallback, true);
            }

            public bool? IsMany(Entry entry, string nav)
            {
                Dictionary<string, bool> map;
                bool many;
                return navs.TryGetValue(entry.Owner, out map) && map.TryGetValue(nav, out many) ? many : (bool?)null;
            }

            public IEnumerable<string> NavsOf(Entry entry)
            {
                Dictionary<string, bool> map;
                return navs.TryGetValue(entry.Owner, out map) ? map.Keys : Enumerable.Empty<string>();
            }

            /// <summary>Links source.nav to target; a reference (not many) keeps only the new target. Records the navigation's kind.</summary>
            public void Link(Entry source, string nav, Entry target, bool many)
            {
                Dictionary<string, bool> map;
                if (!navs.TryGetValue(source.Owner, out map)) navs[source.Owner] = map = new Dictionary<string, bool>();
                map[nav] = many;
                var list = source.Linked(nav);
                if (!many) list.Clear();
                if (!list.Contains(target)) list.Add(target);
            }

            /// <summary>
            /// An entry's navigation as read: the links it holds under that name, then the entries that hold a link
            /// to it under the partner name (a link is stored on the side the client wrote it from; see Inverse),
            /// and the entries of that navigation that name it by a property, e.g. TaskDefinition.ApplicationName
            /// for Application('x').TaskDefinitions. Reading stores nothing (an $expand of a plain property leaves no link).
            /// </summary>
            public List<Entry> Read(Entry entry, string nav)
            {
                var found = Inverse(entry, nav).Select(p => p.Key).ToList();
                found.AddRange(Sets.Values.SelectMany(s => s.Items).Where(e => Names(nav, e) > 0 && NamesByKey(e, entry)));
                List<Entry> own;
                return (entry.Links.TryGetValue(nav, out own) ? own : new List<Entry>()).Union(found).ToList();
            }

            /// <summary>
            /// Whether entry e names the principal by its key: each key property as the principal's singular set name
            /// plus the key name (TaskDefinition.ApplicationName for Application('x')); a part of a composite key may be
            /// named as it is (RoleAssignment.ScopeName and .ApplicationName for Scope(Name='a',ApplicationName='x')).
            /// </summary>
            private static bool NamesByKey(Entry e, Entry principal)
            {
                var keys = principal.Set.Keys;
                if (keys == null || e == principal) return false;
                string one = Singular(principal.Set.Name);
                Func<string, XElement> part = k => e.Prop(one + k) ?? (keys.Length > 1 ? e.Prop(k) : null);
                return keys.Any(k => e.Prop(one + k) != null)
                    && keys.All(k => part(k) != null && ODataExpression.Equal(Value(part(k)), Value(principal.Prop(k))));
            }

            /// <summary>Whether a navigation is a collection: as recorded when it was linked, else as its name reads (plural).</summary>
            public bool Many(Entry entry, string nav)
            {
                return IsMany(entry, nav) ?? Singular(nav) != nav;
            }

            /// <summary>Removes a link from both views: the one stored under the navigation and the partner link held by the other side.</summary>
            public void Unlink(Entry entry, string nav, Entry target)
            {
                entry.Linked(nav).Remove(target);
                foreach (var pair in Inverse(entry, nav).Where(p => p.Key == target).ToList()) target.Links[pair.Value].Remove(entry);
            }

            /// <summary>
            /// With no metadata, the partner of entry B's navigation X is found from names: entries A whose set or type
            /// X names (plural or singular, or as its ending, e.g. Components for AppServiceComponents) that link to B.
            /// Where A's set links to B's set under several names, the partner is the one that names B the same way
            /// X names A (VirtualMachine with AppServiceComponent; AppServiceVirtualMachine with Components).
            /// On B's own set the partner is never X itself (a child's ParentVirtualMachine is not its parent's).
            /// Yields (A, the name of A's link).
            /// </summary>
            private IEnumerable<KeyValuePair<Entry, string>> Inverse(Entry entry, string nav)
            {
                foreach (var set in Sets.Values)
                {
                    var sources = set.Items.Where(e => Names(nav, e) > 0).ToList();
                    if (sources.Count == 0) continue;
                    var partners = sources.SelectMany(e => e.Links).Where(l => l.Value.Any(t => t.Set == entry.Set) && (set != entry.Set || l.Key != nav)).Select(l => l.Key).Distinct().ToList();
                    if (partners.Count > 1) partners = partners.Where(n => Names(n, entry) == Names(nav, sources[0])).ToList();
                    foreach (var source in sources)
                        foreach (var name in partners)
                        {
                            List<Entry> list;
                            if (source.Links.TryGetValue(name, out list) && list.Contains(entry)) yield return new KeyValuePair<Entry, string>(source, name);
                        }
                }
            }

            /// <summary>2 where a name is an entry's set or type name (plural or singular), 1 where one ends with the other, else 0.</summary>
            private static int Names(string name, Entry entry)
            {
                var own = new[] { Singular(entry.Set.Name), entry.Type == null ? null : entry.Type.Substring(entry.Type.LastIndexOf('.') + 1) }.Where(n => n != null).ToList();
                string one = Singular(name);
                if (own.Any(n => n.Equals(one, IgnoreCase))) return 2;
                return own.Any(n => n.EndsWith(one, IgnoreCase) || one.EndsWith(n, IgnoreCase)) ? 1 : 0;
            }

            private static string Singular(string name)
            {
                if (name.EndsWith("ies", StringComparison.Ordinal)) return name.Substring(0, name.Length - 3) + "y";
                return name.EndsWith("s", StringComparison.Ordinal) && !name.EndsWith("ss", StringComparison.Ordinal) ? name.Substring(0, name.Length - 1) : name;
            }

            /// <summary>
            /// Removes an entry and what cannot exist without it: the entries that name it by their key properties, and
            /// those whose only reference was to it (a ClrType to its assembly, a model to its ClrType, a template's
            /// property to the template). An entry that still refers to another stays, its reference to the removed one
            /// cleared (a machine of a deleted blueprint keeps its reservation).
            /// </summary>
            public void Remove(Entry entry)
            {
                if (!entry.Set.Items.Remove(entry)) return;
                var dependents = new List<Entry>();
                foreach (var other in Sets.Values.SelectMany(s => s.Items))
                {
                    bool held = false;
                    foreach (var link in other.Links)
                        held |= link.Value.Remove(entry) && !Many(other, link.Key);
                    if (held && other.Links.All(l => l.Value.Count == 0 || Many(other, l.Key))) dependents.Add(other);
                    if (NamesByKey(other, entry)) dependents.Add(other);
                }
                foreach (var dependent in dependents.Distinct().ToList()) Remove(dependent);
            }

            /// <summary>An identity is an account of the directory: one asked for by its SID exists, named as the SID maps.</summary>
            public Entry Identity(SetInfo set, string key)
            {
                var parts = ODataExpression.ParseKey(key);
                string sid = parts.Count == 1 ? parts[0].Value as string : null, name;
                if (sid == null || !set.Name.Equals("Identities", IgnoreCase)) return null;
                try { name = new SecurityIdentifier(sid).Translate(typeof(NTAccount)).Value; }
                catch (SystemException) { return null; }
                var entry = new Entry { Set = GetSet(set.Name, true), Type = set.Items.Select(i => i.Type).FirstOrDefault(t => t != null) };
                entry.Props.Add(new XElement(D + "Sid", sid));
                entry.Props.Add(new XElement(D + "Name", name));
                Add(entry, key);
                return entry;
            }

            /// <summary>A deep copy (entries with their properties and links), put back when a changeset fails.</summary>
            public Model Copy()
            {
                var copy = new Model { surrogate = surrogate };
                var map = new Dictionary<Entry, Entry>();
                foreach (var set in Sets.Values)
                {
                    var s = copy.Sets[set.Name] = new SetInfo { Name = set.Name, Keys = set.Keys, LastNumber = set.LastNumber };
                    foreach (var e in set.Items)
                    {
                        var c = map[e] = new Entry { Set = s, Type = e.Type, Key = e.Key, KeyParts = e.KeyParts, Media = e.Media, MediaType = e.MediaType };
                        c.Props.AddRange(e.Props.Select(p => new XElement(p)));
                        s.Items.Add(c);
                    }
                }
                foreach (var pair in map)
                    foreach (var link in pair.Key.Links) pair.Value.Links[link.Key] = link.Value.Where(map.ContainsKey).Select(t => map[t]).ToList();
                foreach (var nav in navs) copy.navs[nav.Key] = new Dictionary<string, bool>(nav.Value);
                foreach (var type in setOfType) copy.setOfType[type.Key] = copy.GetSet(type.Value.Name, true);
                return copy;
            }

            /// <summary>
            /// Stores a new entry under the key the client sent: the set's key properties (learned from named key
            /// predicates, else guessed: Id, TypeId, *Id, the *Name properties). An integer key left 0 gets the next
            /// number, an empty Guid key a new Guid. Without a usable unique key the entry gets a surrogate key.
            /// </summary>
            public void Add(Entry entry, string slug)
            {
                var set = entry.Set;
                if (entry.Type != null) setOfType[entry.Type] = set;
                if (slug != null)
                {
                    try { entry.KeyParts = ODataExpression.ParseKey(slug); entry.Key = slug; }
                    catch (FormatException) { Guid g; if (Guid.TryParse(slug, out g)) entry.Key = "guid'" + g + "'"; }
                }
                if (entry.Key == null)
                {
                    var names = set.Keys ?? GuessKeys(entry);
                    var props = names.Select(entry.Prop).ToArray();
                    if (props.Length > 0 && props.All(p => p != null))
                    {
                        foreach (var prop in props) Fill(set, prop);
                        if (props.All(p => Value(p) != null))
                        {
                            string key = props.Length == 1 ? Literal(props[0]) : string.Join(",", props.Select(p => p.Name.LocalName + "=" + Literal(p)));
                            var parts = ODataExpression.ParseKey(key);
                            if (!set.Items.Any(e => SameKey(e, parts))) { entry.Key = key; set.Keys = names; }
                        }
                    }
                }
                if (entry.Key == null) entry.Key = "'standin-" + (++surrogate) + "'";
                if (entry.KeyParts == null) entry.KeyParts = ODataExpression.ParseKey(entry.Key);
                set.Items.Add(entry);
            }

            private static string[] GuessKeys(Entry entry)
            {
                var names = entry.Props.Where(p => !p.HasElements && Value(p) != null).Select(p => p.Name.LocalName).ToList();
                string type = entry.Type == null ? entry.Set.Name : entry.Type.Substring(entry.Type.LastIndexOf('.') + 1);
                string single = entry.Set.Name.EndsWith("ies", StringComparison.Ordinal) ? entry.Set.Name.Substring(0, entry.Set.Name.Length - 3) + "y"
                    : entry.Set.Name.TrimEnd('s');
                Func<string, bool> numberOrGuid = n => new[] { "Edm.Guid", "Edm.Int16", "Edm.Int32", "Edm.Int64" }.Contains((string)entry.Prop(n).Attribute(M + "type"));
                string pick = names.FirstOrDefault(n => n.Equals("Id", IgnoreCase))
                    ?? names.FirstOrDefault(n => n.Equals(type + "Id", IgnoreCase))
                    ?? names.FirstOrDefault(n => n.Equals(single + "Id", IgnoreCase))
                    ?? names.FirstOrDefault(n => n.EndsWith("Id", IgnoreCase) && numberOrGuid(n));
                if (pick != null) return new[] { pick };
                var byName = names.Where(n => n.EndsWith("Name", StringComparison.Ordinal)).ToArray();
                return byName.Length > 0 ? byName : names.Take(1).ToArray();
            }

            /// <summary>Gives an integer key left 0 the next number (never reused, as an identity column) and an empty Guid key a new Guid.</summary>
            private static void Fill(SetInfo set, XElement prop)
            {
                object value = Value(prop);
                string name = prop.Name.LocalName;
                if (value is long && (long)value == 0)
                {
                    set.LastNumber = Math.Max(set.LastNumber, set.Items.Select(e => Value(e.Prop(name))).OfType<long>().DefaultIfEmpty(0).Max()) + 1;
                    prop.Value = set.LastNumber.ToString(CultureInfo.InvariantCulture);
                }
                else if (value is Guid && (Guid)value == Guid.Empty)
                    prop.Value = Guid.NewGuid().ToString();
            }

            private static string Literal(XElement prop)
            {
                string v = prop.Value;
                switch ((string)prop.Attribute(M + "type") ?? "Edm.String")
                {
                    case "Edm.Guid": return "guid'" + v + "'";
                    case "Edm.Byte": case "Edm.SByte": case "Edm.Int16": case "Edm.Int32": case "Edm.Boolean": return v;
                    case "Edm.Int64": return v + "L";
                    case "Edm.Decimal": return v + "M";
                    case "Edm.Double": case "Edm.Single": return v + "D";
                    case "Edm.DateTime": return "datetime'" + v + "'";
                    case "Edm.DateTimeOffset": return "datetimeoffset'" + v + "'";
                    case "Edm.Time": return "time'" + v + "'";
                    default: return "'" + v.Replace("'", "''") + "'";
                }
            }

            private static bool SameKey(Entry entry, List<KeyValuePair<string, object>> parts)
            {
                var own = entry.KeyParts;
                if (own == null || own.Count != parts.Count) return false;
                for (int i = 0; i < parts.Count; i++)
                {
                    var mine = parts[i].Key == null || own[i].Key == null ? own[i] : own.FirstOrDefault(o => o.Key == parts[i].Key);
                    if (!ODataExpression.Equal(mine.Value, parts[i].Value)) return false;
                }
                return true;
            }

            /// <summary>
            /// Finds the entry a key predicate names: by the key the stand-in gave it; else, for named keys, by those
            /// properties (and learns them as the set's keys); else by the property that best looks like a key.
            /// </summary>
            public Entry FindByKey(SetInfo set, List<Entry> items, string key)
            {
                var parts = ODataExpression.ParseKey(key);
                var found = items.FirstOrDefault(e => SameKey(e, parts));
                if (found != null) return found;
                if (parts.All(p => p.Key != null))
                {
                    found = items.FirstOrDefault(e => parts.All(p => ODataExpression.Equal(Value(e.Prop(p.Key)), p.Value)));
                    if (set.Keys == null && set.Items.Count > 0) set.Keys = parts.Select(p => p.Key).ToArray();
                    return found;
                }
                if (parts.Count != 1) return null;
                object wanted = parts[0].Value;
                int best = 4;
                foreach (var entry in items)
                    foreach (var prop in entry.Props.Where(p => !p.HasElements && ODataExpression.Equal(Value(p), wanted)))
                    {
                        string n = prop.Name.LocalName;
                        int rank = set.Keys != null && set.Keys.Length == 1 && set.Keys[0] == n ? 0
                            : n.Equals("Id", IgnoreCase) ? 1 : n.EndsWith("Id", IgnoreCase) ? 2 : wanted is long ? 4 : 3;
                        if (rank < best) { best = rank; found = entry; }
                    }
                return found;
            }
        }
    }
}
