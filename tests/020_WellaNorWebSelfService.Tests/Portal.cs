/*
 * Hosts the portal in its own ASP.NET application domain and lets tests drive it as a browser
 * would. On first use, Portal starts a repository, loads portal-data.xml into it, copies the web
 * folder and the test assemblies into a fresh portal folder, rewrites web.config to point at that
 * repository, and creates a PortalHost there. Browser sends each request across the domain
 * boundary to PortalHost.Process and keeps the cookies each response sets, so later requests carry
 * the forms sign-in. PortalHost wraps every call in a SimpleWorkerRequest that feeds the method,
 * form and cookies to HttpRuntime, and captures the status, headers and body into a serializable
 * PortalResponse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using WellaNor.Repository.StandIn;

// Mono 6.8 on arm64 crashes now and then when test classes run side by side (a SIGSEGV in mono_metadata_type_hash).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.Web.SelfService.Tests
{
    /// <summary>
    /// The portal as its users run it: a copy of the web folder (Global.asax, web.config, Views, Content, App_Themes,
    /// Web.sitemap, bin) hosted by ASP.NET in its own application domain, web.config pointing at one repository
    /// stand-in that holds portal-data.xml. Requests go through the whole pipeline (routes, forms sign-in, roles,
    /// profile, views), as a browser sends them.
    /// </summary>
    internal static class Portal
    {
        public const string Alice = @"CORP\alice";
        /// <summary>
        /// Lazy runs Start exactly once, on the first access to Host or the first Browser request;
        /// every later session shares that repository and application domain.
        /// </summary>
        private static readonly Lazy<PortalHost> host = new Lazy<PortalHost>(Start);

        /// <summary>
        /// Set inside Start, so it stays null until something has forced the lazy start.
        /// </summary>
        public static RepositoryStandIn Repository { get; private set; }

        private static PortalHost Start()
        {
            // The repository is started before web.config is rewritten, because its BaseAddress
            // goes into the repositoryAddress setting.
            Repository = new RepositoryStandIn();
            Repository.Start();
            var tests = AppDomain.CurrentDomain.BaseDirectory;
            DataFile.Load(Repository, Path.Combine(tests, "portal-data.xml"));

            var source = Path.Combine(tests, "web");
            var web = Path.Combine(tests, "portal");
            // The portal folder left by an earlier run is deleted first, so files no longer in web
            // do not linger.
            if (Directory.Exists(web)) Directory.Delete(web, true);
            // file.Substring(source.Length + 1) keeps the path relative to web and drops the
            // separator; for example <tests>/web/Views/a.txt becomes <portal>/Views/a.txt.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                Copy(file, Path.Combine(web, file.Substring(source.Length + 1)));
            // The copied web.config is replaced by a rewrite of the source one. Whatever
            // repositoryAddress held becomes the repository's base address plus repository/, and
            // the inventory key, if its value is empty, is pointed at vcloud-inventory.xml beside
            // the tests. Text that does not match either pattern is left unchanged.
            File.WriteAllText(Path.Combine(web, "web.config"), Regex.Replace(File.ReadAllText(Path.Combine(source, "web.config")),
                "key=\"repositoryAddress\" value=\"[^\"]*\"", "key=\"repositoryAddress\" value=\"" + new Uri(Repository.BaseAddress, "repository/") + "\"")
                .Replace("key=\"com.evteto.vcloud.sdk.Inventory\" value=\"\"", "key=\"com.evteto.vcloud.sdk.Inventory\" value=\"" + Path.Combine(tests, "vcloud-inventory.xml") + "\""));
            // bin: the portal's assemblies as built beside these tests, and this one (the host), without the test runner's.
            foreach (var file in Directory.GetFiles(tests, "*.dll").Where(f => !Regex.IsMatch(Path.GetFileName(f), "^(xunit|Microsoft\\.TestPlatform|Microsoft\\.VisualStudio|testhost)")))
                Copy(file, Path.Combine(web, "bin", Path.GetFileName(file)));
            // CreateApplicationHost loads PortalHost from the portal's bin in a new domain rooted
            // at the portal folder and returns a proxy to it; that is why this assembly is copied
            // into bin above.
            return (PortalHost)ApplicationHost.CreateApplicationHost(typeof(PortalHost), "/", web);
        }

        private static void Copy(string from, string to)
        {
            // The target folder is created first because File.Copy does not create directories; an
            // existing file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(from, to, true);
        }

        public static PortalHost Host
        {
            get { return host.Value; }
        }

        /// <summary>A browser session: keeps the cookies the portal sets.</summary>
        public sealed class Browser
        {
            /// <summary>
            /// Maps cookie name to value. A later Set-Cookie with the same name replaces the
            /// earlier value, and attributes such as path are not kept.
            /// </summary>
            private readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

            public PortalResponse Get(string pathAndQuery)
            {
                return Send("GET", pathAndQuery, null);
            }

            public PortalResponse Post(string path, string form)
            {
                return Send("POST", path, form);
            }

            private PortalResponse Send(string method, string pathAndQuery, string form)
            {
                // Builds the Cookie header as name=value pairs joined by "; ". It is an empty
                // string before any cookie has been set.
                var cookie = string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value));
                var response = host.Value.Process(method, pathAndQuery, form, cookie);
                foreach (var set in response.SetCookies)
                {
                    // Only the text before the first ';' is used, and it is split at the first '='
                    // only, so values containing '=' survive. For example, "a=b=c; path=/" stores
                    // a -> "b=c", and a name without '=' stores an empty value.
                    var pair = set.Split(';')[0].Split(new[] { '=' }, 2);
                    cookies[pair[0].Trim()] = pair.Length > 1 ? pair[1] : string.Empty;
                }

                return response;
            }
        }

        /// <summary>A browser session of a user signed in on the log-on page.</summary>
        public static Browser SignIn(string user)
        {
            var browser = new Browser();
            // Selects the custom-user option and sends the URL-encoded account name, so the
            // backslash goes over as %5C.
            var response = browser.Post("/Account/LogOn", "UserName=__CUSTOM_USER__&CustomUserName=" + HttpUtility.UrlEncode(user));
            // A successful log-on redirects. Any other status means the session would stay
            // anonymous, so the call fails here instead of letting later page checks fail.
            if (response.Status != 302) throw new InvalidOperationException("Log-on gave " + response.Status + ": " + response.Body);
            return browser;
        }
    }

    [Serializable]
    public sealed class PortalResponse
    {
        /// <summary>
        /// Serializable, so a copy crosses back from the portal's domain to the test's domain when
        /// Process returns.
        /// </summary>
        public int Status;
        public string Body;
        public string ContentType, Location, Disposition;
        public List<string> SetCookies = new List<string>();
    }

    /// <summary>Runs in the portal's application domain: hands each request to ASP.NET.</summary>
    public sealed class PortalHost : MarshalByRefObject
    {
        /// <summary>
        /// A null lease never expires, so the proxy that Portal holds stays usable however long the
        /// test run takes.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public PortalResponse Process(string method, string pathAndQuery, string form, string cookie)
        {
            // Splits at the first '?' only. "/Home/About" gives page "Home/About" and an empty
            // query; the leading '/' is trimmed because SimpleWorkerRequest takes the page
            // relative to the application root.
            var parts = pathAndQuery.Split(new[] { '?' }, 2);
            var body = new MemoryStream();
            var request = new Request(parts[0].TrimStart('/'), parts.Length > 1 ? parts[1] : string.Empty, method, form, cookie, body);
            // The response is complete only once EndOfRequest has set Done, so Process waits for
            // it, for at most two minutes.
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromMinutes(2));
            // Decoded as UTF-8 to match the writer without a byte-order mark that was handed to
            // the request.
            request.Response.Body = Encoding.UTF8.GetString(body.ToArray());
            return request.Response;
        }

        private sealed class Request : SimpleWorkerRequest
        {
            private readonly string method, cookie;
            /// <summary>
            /// UTF-8 bytes of the urlencoded form, or null when the request has no body (GET).
            /// </summary>
            private readonly byte[] form;

            public Request(string page, string query, string method, string form, string cookie, Stream output)
                : base(page, query, new StreamWriter(output, new UTF8Encoding(false)) { AutoFlush = true })
            {
                this.method = method;
                this.cookie = cookie;
                this.form = form == null ? null : Encoding.UTF8.GetBytes(form);
            }

            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public readonly PortalResponse Response = new PortalResponse();

            public override string GetHttpVerbName() { return method; }

            public override string GetKnownRequestHeader(int index)
            {
                // Supplies the headers the pipeline relies on. The cookie string carries the
                // sign-in. For a form body it also gives the urlencoded content type and the byte
                // length, which let Request.Form parse the body.
                switch (index)
                {
                    case HeaderCookie: return cookie;
                    case HeaderContentType: return form == null ? null : "application/x-www-form-urlencoded";
                    case HeaderContentLength: return form == null ? null : form.Length.ToString();
                    case HeaderHost: return "localhost";
                }

                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody() { return form; }

            /// <summary>
            /// Declares the whole body preloaded, so ASP.NET does not try to read more of it from a
            /// connection.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return form != null; }

            public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }

            /// <summary>
            /// Keeps only the content type, Location and every Set-Cookie; other known headers are
            /// dropped.
            /// </summary>
            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderContentType) Response.ContentType = value;
                if (index == HeaderLocation) Response.Location = value;
                if (index == HeaderSetCookie) Response.SetCookies.Add(value);
            }

            /// <summary>
            /// Catches the same headers when ASP.NET sends them by name. Content-Disposition, which
            /// the RDP download uses, arrives only here.
            /// </summary>
            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) Response.SetCookies.Add(value);
                if (name.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase)) Response.Disposition = value;
                if (name.Equals("Location", StringComparison.OrdinalIgnoreCase)) Response.Location = value;
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) Response.ContentType = value;
            }

            public override void EndOfRequest()
            {
                // Done is set after base.EndOfRequest, so the waiting Process reads everything
                // that was written.
                base.EndOfRequest();
                Done.Set();
            }
        }
    }
}
