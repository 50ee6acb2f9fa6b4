// Stand-in for Microsoft.Web.Administration (the IIS 7+ management API). There is no IIS on this
// machine. As IIS keeps its sites in applicationHost.config, this one keeps its sites (with their
// applications, virtual directories, bindings and log folder) and application pools, each with its
// state (Started or Stopped as the user writes it; Stopped when absent), in one file in that file's
// form, at the path the environment variable APPLICATIONHOST_CONFIG names. The user writes the sites
// there; nothing is built in. Each ServerManager reads the file when it is made and CommitChanges
// writes it back, so separate managers share what was committed; as in IIS, a site's Start and Stop
// take effect at once, writing its state to the file without CommitChanges. With no variable set,
// a ServerManager starts empty and CommitChanges writes nothing. Configuration sections live in that
// instance only.
namespace Microsoft.Web.Administration
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Xml.Linq;

    public enum ObjectState { Starting = 0, Started = 1, Stopping = 2, Stopped = 3, Unknown = 4 }

    public enum OverrideMode { Unknown = 0, Inherit = 1, Allow = 2, Deny = 3 }

    public enum ManagedPipelineMode { Integrated = 0, Classic = 1 }

    public enum ProcessModelIdentityType { LocalSystem = 0, LocalService = 1, NetworkService = 2, SpecificUser = 3, ApplicationPoolIdentity = 4 }

    public class ServerManagerException : Exception
    {
        public ServerManagerException() { }

        public ServerManagerException(string message) : base(message) { }

        public ServerManagerException(string message, Exception innerException) : base(message, innerException) { }
    }

    public sealed class ServerManager : IDisposable
    {
        private readonly Configuration applicationHost = new Configuration();
        private readonly Dictionary<string, Configuration> webConfigurations = new Dictionary<string, Configuration>(StringComparer.OrdinalIgnoreCase);

        public ServerManager()
        {
            this.Sites = new SiteCollection();
            this.ApplicationPools = new ApplicationPoolCollection();
            string path = ConfigurationFilePath;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                this.Load(XDocument.Load(path).Root.Element("system.applicationHost"));
            }
        }

        /// <summary>The file that holds the sites and pools: the APPLICATIONHOST_CONFIG variable.</summary>
        public static string ConfigurationFilePath
        {
            get { return Environment.GetEnvironmentVariable("APPLICATIONHOST_CONFIG"); }
        }

        public SiteCollection Sites { get; private set; }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        /// <summary>
        /// Only an empty name is refused. The name is then ignored, and the manager reads the same
        /// local file, whereas the library's OpenRemote manages the named server.
        /// </summary>
        public static ServerManager OpenRemote(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("serverName");
            }

            return new ServerManager();
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return this.applicationHost;
        }

        public Configuration GetWebConfiguration(string siteName)
        {
            if (this.Sites[siteName] == null)
            {
                throw new System.IO.FileNotFoundException(siteName);
            }

            Configuration configuration;
            if (!this.webConfigurations.TryGetValue(siteName, out configuration))
            {
                configuration = new Configuration();
                this.webConfigurations[siteName] = configuration;
            }

            return configuration;
        }

        /// <summary>
        /// Rebuilds the whole file from only the pools and sites held here, so any other content of
        /// the file, and any site or pool attribute not written below, is dropped. The library
        /// writes changes back into the existing applicationHost.config and keeps the rest of it.
        /// </summary>
        public void CommitChanges()
        {
            string path = ConfigurationFilePath;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            var pools = new XElement("applicationPools", this.ApplicationPools.Select(p => new XElement("add",
                new XAttribute("name", p.Name ?? string.Empty),
                Attribute("managedRuntimeVersion", p.ManagedRuntimeVersion),
                new XAttribute("managedPipelineMode", p.ManagedPipelineMode),
                new XAttribute("autoStart", p.AutoStart),
                new XAttribute("state", p.State),
                new XElement("processModel", new XAttribute("identityType", p.ProcessModel.IdentityType),
                    Attribute("userName", p.ProcessModel.UserName), Attribute("password", p.ProcessModel.Password)))));
            // Site ids are renumbered by position on every commit, so removing a site shifts the
            // ids of every site after it, whereas in IIS each site keeps its own id.
            var sites = new XElement("sites", this.Sites.Select((site, index) => new XElement("site",
                new XAttribute("name", site.Name ?? string.Empty),
                new XAttribute("id", index + 1),
                new XAttribute("state", site.State),
                site.Applications.Select(a => new XElement("application",
                    new XAttribute("path", a.Path ?? string.Empty),
                    Attribute("applicationPool", a.ApplicationPoolName),
                    a.VirtualDirectories.Select(v => new XElement("virtualDirectory", new XAttribute("path", v.Path ?? string.Empty), Attribute("physicalPath", v.PhysicalPath))))),
                new XElement("bindings", site.Bindings.Select(b => new XElement("binding",
                    Attribute("protocol", b.Protocol),
                    Attribute("bindingInformation", b.BindingInformation),
                    Attribute("certificateHash", b.CertificateHash == null ? null : string.Concat(b.CertificateHash.Select(x => x.ToString("X2", CultureInfo.InvariantCulture)))),
                    Attribute("certificateStoreName", b.CertificateStoreName)))),
                site.LogFile == null ? null : new XElement("logFile", Attribute("directory", site.LogFile.Directory)))));
            new XDocument(new XElement("configuration", new XElement("system.applicationHost", pools, sites))).Save(path);
        }

        /// <summary>
        /// Does nothing in this stub, whereas the library's Dispose releases what the manager
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>Writes a site's state into the file, leaving the rest of the file as it is.</summary>
        internal static void SaveSiteState(string name, ObjectState state)
        {
            string path = ConfigurationFilePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }

            var document = XDocument.Load(path);
            foreach (var site in document.Root.Elements("system.applicationHost").Elements("sites").Elements("site").Where(s => string.Equals(Value(s, "name"), name, StringComparison.OrdinalIgnoreCase)))
            {
                site.SetAttributeValue("state", state);
            }

            document.Save(path);
        }

        private static ObjectState State(XElement element)
        {
            return (ObjectState)Enum.Parse(typeof(ObjectState), Value(element, "state") ?? "Stopped", true);
        }

        private static XAttribute Attribute(string name, string value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        private static string Value(XElement element, string name)
        {
            return (string)element.Attribute(name);
        }

        private void Load(XElement host)
        {
            if (host == null)
            {
                return;
            }

            foreach (var add in host.Elements("applicationPools").Elements("add"))
            {
                var pool = this.ApplicationPools.Add(Value(add, "name"));
                pool.ManagedRuntimeVersion = Value(add, "managedRuntimeVersion");
                pool.ManagedPipelineMode = (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), Value(add, "managedPipelineMode") ?? "Integrated", true);
                pool.AutoStart = !"false".Equals(Value(add, "autoStart"), StringComparison.OrdinalIgnoreCase);
                pool.State = State(add);
                var processModel = add.Element("processModel");
                if (processModel != null)
                {
                    pool.ProcessModel.IdentityType = (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), Value(processModel, "identityType") ?? "ApplicationPoolIdentity", true);
                    pool.ProcessModel.UserName = Value(processModel, "userName");
                    pool.ProcessModel.Password = Value(processModel, "password");
                }
            }

            foreach (var element in host.Elements("sites").Elements("site"))
            {
                var site = this.Sites.AddItem(new Site { Name = Value(element, "name"), State = State(element) });
                foreach (var app in element.Elements("application"))
                {
                    var application = site.Applications.AddItem(new Application { Path = Value(app, "path"), ApplicationPoolName = Value(app, "applicationPool") });
                    foreach (var directory in app.Elements("virtualDirectory"))
                    {
                        application.VirtualDirectories.Add(Value(directory, "path"), Value(directory, "physicalPath"));
                    }
                }

                foreach (var binding in element.Elements("bindings").Elements("binding"))
                {
                    string hash = Value(binding, "certificateHash");
                    site.Bindings.AddItem(new Binding
                    {
                        Protocol = Value(binding, "protocol"),
                        BindingInformation = Value(binding, "bindingInformation"),
                        CertificateHash = hash == null ? null : Enumerable.Range(0, hash.Length / 2).Select(i => Convert.ToByte(hash.Substring(i * 2, 2), 16)).ToArray(),
                        CertificateStoreName = Value(binding, "certificateStoreName")
                    });
                }

                var logFile = element.Element("logFile");
                if (logFile != null)
                {
                    site.LogFile = new SiteLogFile { Directory = Value(logFile, "directory") };
                }
            }
        }
    }

    public abstract class ConfigurationElementCollectionBase<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { return this.items.Count; }
        }

        public T this[int index]
        {
            get { return this.items[index]; }
        }

        public int IndexOf(T element)
        {
            return this.items.IndexOf(element);
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        public void Remove(T element)
        {
            this.items.Remove(element);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        protected internal T AddItem(T element)
        {
            this.items.Add(element);
            return element;
        }
    }

    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        public Site this[string name]
        {
            get { return this.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public sealed class Site
    {
        public Site()
        {
            this.Bindings = new BindingCollection();
            this.Applications = new ApplicationCollection();
            this.State = ObjectState.Stopped;
        }

        public string Name { get; set; }

        public ObjectState State { get; internal set; }

        public BindingCollection Bindings { get; private set; }

        public ApplicationCollection Applications { get; private set; }

        public SiteLogFile LogFile { get; set; }

        public ObjectState Start()
        {
            ServerManager.SaveSiteState(this.Name, this.State = ObjectState.Started);
            return this.State;
        }

        public ObjectState Stop()
        {
            ServerManager.SaveSiteState(this.Name, this.State = ObjectState.Stopped);
            return this.State;
        }
    }

    public sealed class SiteLogFile
    {
        public string Directory { get; set; }
    }

    public sealed class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            return this.AddItem(new Binding
            {
                BindingInformation = bindingInformation,
                Protocol = "https",
                CertificateHash = certificateHash,
                CertificateStoreName = certificateStoreName
            });
        }
    }

    public sealed class Binding
    {
        public string BindingInformation { get; set; }

        public string Protocol { get; set; }

        public byte[] CertificateHash { get; set; }

        public string CertificateStoreName { get; set; }

        /// <summary>Parsed from "address:port:host"; "*" is any address. Null when it does not parse.</summary>
        public IPEndPoint EndPoint
        {
            get
            {
                var parts = (this.BindingInformation ?? string.Empty).Split(':');
                int port;
                IPAddress address;
                if (parts.Length < 2 || !int.TryParse(parts[parts.Length - 2], out port))
                {
                    return null;
                }

                var host = string.Join(":", parts, 0, parts.Length - 2);
                if (host == "*" || host.Length == 0)
                {
                    address = IPAddress.Any;
                }
                else if (!IPAddress.TryParse(host.Trim('[', ']'), out address))
                {
                    return null;
                }

                return new IPEndPoint(address, port);
            }
        }
    }

    public sealed class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        public Application this[string path]
        {
            get { return this.FirstOrDefault(a => string.Equals(a.Path, path, StringComparison.OrdinalIgnoreCase)); }
        }

        public Application Add(string path, string physicalPath)
        {
            var application = new Application { Path = path };
            application.VirtualDirectories.Add("/", physicalPath);
            return this.AddItem(application);
        }
    }

    public sealed class Application
    {
        public Application()
        {
            this.VirtualDirectories = new VirtualDirectoryCollection();
        }

        public string Path { get; set; }

        public string ApplicationPoolName { get; set; }

        public VirtualDirectoryCollection VirtualDirectories { get; private set; }
    }

    public sealed class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
        public VirtualDirectory this[string path]
        {
            get { return this.FirstOrDefault(v => string.Equals(v.Path, path, StringComparison.OrdinalIgnoreCase)); }
        }

        public VirtualDirectory Add(string path, string physicalPath)
        {
            return this.AddItem(new VirtualDirectory { Path = path, PhysicalPath = physicalPath });
        }
    }

    public sealed class VirtualDirectory
    {
        public string Path { get; set; }

        public string PhysicalPath { get; set; }
    }

    public sealed class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        public ApplicationPool this[string name]
        {
            get { return this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public ApplicationPool Add(string name)
        {
            return this.AddItem(new ApplicationPool { Name = name });
        }
    }

    public sealed class ApplicationPool
    {
        public ApplicationPool()
        {
            this.ProcessModel = new ApplicationPoolProcessModel();
            // The collection always stays empty in this stub, whereas the library lists the worker
            // processes running for the pool.
            this.WorkerProcesses = new WorkerProcessCollection();
            this.State = ObjectState.Stopped;
        }

        public string Name { get; set; }

        public ObjectState State { get; internal set; }

        public string ManagedRuntimeVersion { get; set; }

        public ManagedPipelineMode ManagedPipelineMode { get; set; }

        public bool AutoStart { get; set; }

        public ApplicationPoolProcessModel ProcessModel { get; private set; }

        public WorkerProcessCollection WorkerProcesses { get; private set; }
    }

    public sealed class ApplicationPoolProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    public sealed class WorkerProcessCollection : ConfigurationElementCollectionBase<WorkerProcess>
    {
    }

    public sealed class WorkerProcess
    {
        public int ProcessId { get; set; }
    }

    /// <summary>A configuration file: its sections, by path and location.</summary>
    public sealed class Configuration
    {
        private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);

        public ConfigurationSection GetSection(string sectionPath)
        {
            return this.GetSection(sectionPath, string.Empty);
        }

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
            {
                throw new ArgumentNullException("sectionPath");
            }

            ConfigurationSection section;
            var key = locationPath + "|" + sectionPath;
            if (!this.sections.TryGetValue(key, out section))
            {
                section = new ConfigurationSection(sectionPath.Substring(sectionPath.LastIndexOf('/') + 1));
                this.sections[key] = section;
            }

            return section;
        }
    }

    public sealed class ConfigurationElementSchema
    {
        public string Name { get; set; }
    }

    public sealed class ConfigurationAttribute
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>An element holds the attributes, child elements and collections that were set on it.</summary>
    public class ConfigurationElement
    {
        private readonly Dictionary<string, ConfigurationAttribute> attributes = new Dictionary<string, ConfigurationAttribute>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ConfigurationElement> children = new Dictionary<string, ConfigurationElement>(StringComparer.OrdinalIgnoreCase);

        public ConfigurationElement(string elementName)
        {
            this.Schema = new ConfigurationElementSchema { Name = elementName };
        }

        public ConfigurationElementSchema Schema { get; private set; }

        public object this[string attributeName]
        {
            get { return this.GetAttributeValue(attributeName); }
            set { this.SetAttributeValue(attributeName, value); }
        }

        public ConfigurationAttribute GetAttribute(string attributeName)
        {
            ConfigurationAttribute attribute;
            if (!this.attributes.TryGetValue(attributeName, out attribute))
            {
                attribute = new ConfigurationAttribute { Name = attributeName };
                this.attributes[attributeName] = attribute;
            }

            return attribute;
        }

        public object GetAttributeValue(string attributeName)
        {
            ConfigurationAttribute attribute;
            return this.attributes.TryGetValue(attributeName, out attribute) ? attribute.Value : null;
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            this.GetAttribute(attributeName).Value = value;
        }

        public ConfigurationElement GetChildElement(string elementName)
        {
            return this.GetChild(elementName, () => new ConfigurationElement(elementName));
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return (ConfigurationElementCollection)this.GetChild(collectionName, () => new ConfigurationElementCollection(collectionName));
        }

        private ConfigurationElement GetChild(string name, Func<ConfigurationElement> create)
        {
            ConfigurationElement child;
            if (!this.children.TryGetValue(name, out child))
            {
                child = create();
                this.children[name] = child;
            }

            return child;
        }
    }

    public sealed class ConfigurationSection : ConfigurationElement
    {
        public ConfigurationSection(string sectionName) : base(sectionName)
        {
            // Fixed at Inherit and never changed in this stub, whereas the library reports the
            // override mode that actually applies to the section.
            this.OverrideModeEffective = OverrideMode.Inherit;
        }

        public OverrideMode OverrideModeEffective { get; private set; }
    }

    public sealed class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        private readonly List<ConfigurationElement> elements = new List<ConfigurationElement>();

        public ConfigurationElementCollection(string collectionName) : base(collectionName)
        {
        }

        public ConfigurationElement CreateElement(string elementTagName)
        {
            return new ConfigurationElement(elementTagName);
        }

        public ConfigurationElement Add(ConfigurationElement element)
        {
            this.elements.Add(element);
            return element;
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return this.elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
