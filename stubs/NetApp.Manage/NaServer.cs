// Stand-in for the storage filer SDK (NetApp.Manage) and the filer behind it: NaServer sends API
// calls to an in-memory filer (NaFiler) registered under its host name, which keeps files by path,
// NFS exports, licences and its release; it reads, writes and clones files. The filers come from
// the user's inventory file (InventoryFile.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace NetApp.Manage
{
    public class NaServer
    {
        public enum TRANSPORT_TYPE { HTTP, HTTPS }

        private readonly string host;
        private readonly int majorVersion;
        private readonly int minorVersion;
        private string user;
        private string password;

        public NaServer(string host, int majorVersion, int minorVersion)
        {
            this.host = host;
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
            Port = 80;
        }

        /// <summary>
        /// Port and TransportType are stored but never used in this stub, whereas the SDK's
        /// NaServer uses them to reach the filer over HTTP or HTTPS.
        /// </summary>
        public int Port { get; set; }

        public TRANSPORT_TYPE TransportType { get; set; }

        public void SetAdminUser(string user, string password)
        {
            this.user = user;
            this.password = password;
        }

        public NaElement InvokeElem(NaElement request)
        {
            var filer = NaFiler.Find(host);
            if (filer == null)
            {
                throw new NaApiFailedException(string.Format(CultureInfo.InvariantCulture, "Unable to connect to {0}", host), 13001);
            }
            return filer.Invoke(user, password, majorVersion, minorVersion, request);
        }
    }

    public partial class NaFiler
    {
        private static readonly Dictionary<string, NaFiler> Filers = new Dictionary<string, NaFiler>(StringComparer.OrdinalIgnoreCase);

        private readonly string user;
        private readonly string password;
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, string> exports = new Dictionary<string, string>();
        private readonly HashSet<string> licensedServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int nextCloneId = 1;

        private NaFiler(string user, string password, string release, int ontapiMajor, int ontapiMinor)
        {
            this.user = user;
            this.password = password;
            Release = release;
            OntapiMajor = ontapiMajor;
            OntapiMinor = ontapiMinor;
        }

        public string Release { get; private set; }

        public int OntapiMajor { get; private set; }

        public int OntapiMinor { get; private set; }

        /// <summary>Serves a filer at the host name, e.g. release "NetApp Release 8.2", API 1.19.</summary>
        public static NaFiler Register(string host, string user, string password, string release, int ontapiMajor, int ontapiMinor)
        {
            var filer = new NaFiler(user, password, release, ontapiMajor, ontapiMinor);
            lock (Filers)
            {
                Filers[host] = filer;
            }
            return filer;
        }

        internal static NaFiler Find(string host)
        {
            LoadInventoryFile();
            lock (Filers)
            {
                NaFiler filer;
                Filers.TryGetValue(host, out filer);
                return filer;
            }
        }

        /// <summary>
        /// The content of a file below an NFS export of the filer at the host (the export's mount
        /// point and the path below it), as a datastore mounted from that export shows it; null
        /// when there is none.
        /// </summary>
        public static string ReadExportedFile(string host, string mountPoint, string relativePath)
        {
            var filer = Find(host);
            string physicalPath;
            if (filer == null || !filer.exports.TryGetValue(mountPoint, out physicalPath))
            {
                return null;
            }
            lock (filer.files)
            {
                byte[] data;
                return filer.files.TryGetValue(physicalPath.TrimEnd('/') + "/" + relativePath, out data) ? Encoding.UTF8.GetString(data) : null;
            }
        }

        public void License(string service)
        {
            licensedServices.Add(service);
        }

        /// <summary>Exports a volume path (e.g. /vol/vol1) as an NFS mount point.</summary>
        public void Export(string mountPoint, string physicalPath)
        {
            exports[mountPoint] = physicalPath;
        }

        public void PutFile(string path, string content)
        {
            lock (files)
            {
                files[path] = Encoding.UTF8.GetBytes(content);
            }
        }

        private static NaApiFailedException Failed(string reason, int errno)
        {
            return new NaApiFailedException(reason, errno);
        }

        internal NaElement Invoke(string callerUser, string callerPassword, int majorVersion, int minorVersion, NaElement request)
        {
            if (callerUser != user || callerPassword != password)
            {
                throw Failed("Authorization failed", 13002);
            }
            if (majorVersion > OntapiMajor || (majorVersion == OntapiMajor && minorVersion > OntapiMinor))
            {
                throw Failed("Version mismatch", 13003);
            }
            var reply = new NaElement("results");
            lock (files)
            {
                switch (request.Name)
                {
                    case "system-get-ontapi-version":
                        reply.AddNewChild("major-version", OntapiMajor.ToString(CultureInfo.InvariantCulture));
                        reply.AddNewChild("minor-version", OntapiMinor.ToString(CultureInfo.InvariantCulture));
                        break;
                    case "system-get-version":
                        reply.AddNewChild("version", Release);
                        break;
                    case "license-list-info":
                        var licenses = new NaElement("licenses");
                        // Only these four services are listed, each marked licensed when License
                        // was called for it, whereas a filer lists every service it knows.
                        foreach (var service in new[] { "flex_clone", "a_sis", "nfs", "cifs" })
                        {
                            var info = new NaElement("license-info");
                            info.AddNewChild("service", service);
                            info.AddNewChild("is-licensed", licensedServices.Contains(service) ? "true" : "false");
                            licenses.AddChildElement(info);
                        }
                        reply.AddChildElement(licenses);
                        break;
                    case "nfs-exportfs-storage-path":
                        string physical;
                        if (!exports.TryGetValue(request.GetChildContent("pathname") ?? string.Empty, out physical))
                        {
                            throw Failed("No export matches the path", 13040);
                        }
                        reply.AddNewChild("actual-pathname", physical);
                        break;
                    case "file-read-file":
                        byte[] data;
                        if (!files.TryGetValue(request.GetChildContent("path") ?? string.Empty, out data))
                        {
                            throw Failed("No such file or directory", 2);
                        }
                        var offset = request.GetChildIntValue("offset", 0);
                        var length = Math.Max(0, Math.Min(request.GetChildIntValue("length", 0), data.Length - offset));
                        reply.AddNewChild("data", BitConverter.ToString(data, Math.Min(offset, data.Length), length).Replace("-", string.Empty));
                        reply.AddNewChild("length", length.ToString(CultureInfo.InvariantCulture));
                        break;
                    case "file-write-file":
                        var path = request.GetChildContent("path");
                        var hex = request.GetChildContent("data") ?? string.Empty;
                        var bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
                        if (request.GetChildContent("overwrite") == "false" && files.ContainsKey(path))
                        {
                            throw Failed("File exists", 17);
                        }
                        files[path] = bytes;
                        reply.AddNewChild("length", bytes.Length.ToString(CultureInfo.InvariantCulture));
                        break;
                    case "clone-start":
                        if (!licensedServices.Contains("flex_clone"))
                        {
                            throw Failed("FlexClone is not licensed", 13001);
                        }
                        byte[] source;
                        if (!files.TryGetValue(request.GetChildContent("source-path") ?? string.Empty, out source))
                        {
                            throw Failed("No such file or directory", 2);
                        }
                        files[request.GetChildContent("destination-path")] = (byte[])source.Clone();
                        var cloneId = new NaElement("clone-id");
                        var cloneIdInfo = new NaElement("clone-id-info");
                        cloneIdInfo.AddNewChild("clone-op-id", (nextCloneId++).ToString(CultureInfo.InvariantCulture));
                        cloneId.AddChildElement(cloneIdInfo);
                        reply.AddChildElement(cloneId);
                        break;
                    // Always reports one completed operation, whatever clone is asked about, since
                    // clone-start here copies the file at once, whereas a filer reports each clone
                    // operation's actual state.
                    case "clone-list-status":
                        var status = new NaElement("status");
                        var opsInfo = new NaElement("ops-info");
                        opsInfo.AddNewChild("clone-state", "completed");
                        status.AddChildElement(opsInfo);
                        reply.AddChildElement(status);
                        break;
                    // Accepted and ignored, as no clone status is kept here.
                    case "clone-clear":
                        break;
                    default:
                        throw Failed(string.Format(CultureInfo.InvariantCulture, "Unable to find API: {0}", request.Name), 13005);
                }
            }
            return reply;
        }
    }
}
