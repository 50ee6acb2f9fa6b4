// Stand-in for a XenServer pool behind the XenAPI SDK: an in-memory inventory of hosts, pools,
// storage repositories, disks, networks and machines that the SDK calls read and change. It is
// filled from the inventory file of InventoryFile.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace XenAPI
{
    public partial class InMemoryServer
    {
        private static readonly Dictionary<string, InMemoryServer> Servers =
            new Dictionary<string, InMemoryServer>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<Type, Dictionary<string, object>> _objects = new Dictionary<Type, Dictionary<string, object>>();
        private readonly string _username;
        private readonly string _password;
        private int _nextMac;

        private InMemoryServer(string username, string password)
        {
            _username = username;
            _password = password;
        }

        /// <summary>
        /// A new, empty server answering at the address with the one account given.
        /// </summary>
        public static InMemoryServer Register(string address, string username, string password)
        {
            var server = new InMemoryServer(username, password);
            lock (Servers)
            {
                Servers[address] = server;
            }
            return server;
        }

        internal static InMemoryServer Find(string address)
        {
            LoadInventoryFile();
            lock (Servers)
            {
                InMemoryServer server;
                return Servers.TryGetValue(address, out server) ? server : null;
            }
        }

        internal bool Authenticate(string username, string password)
        {
            return username == _username && password == _password;
        }

        #region Inventory set-up

        /// <summary>
        /// A host reachable at the address, with its processors and memory.
        /// </summary>
        public XenRef<Host> AddHost(string name, string address, int cpus, long memoryTotal, long memoryFree)
        {
            var metrics = Add(new Host_metrics { memory_total = memoryTotal, memory_free = memoryFree });
            var hostCpus = new List<XenRef<Host_cpu>>();
            for (var i = 0; i < cpus; i++)
            {
                hostCpus.Add(Add(new Host_cpu { number = i }));
            }
            lock (Servers)
            {
                Servers[address] = this;
            }
            return Add(new Host { name_label = name, name_description = name, address = address, host_CPUs = hostCpus, metrics = metrics });
        }

        public XenRef<Pool> AddPool(string name, XenRef<Host> master)
        {
            return Add(new Pool { name_label = name, name_description = name, master = master });
        }

        /// <summary>
        /// A storage repository plugged into the host; a shared one is reported for the pool.
        /// </summary>
        public XenRef<SR> AddStorageRepository(string name, string description, string type, long physicalSize, bool shared, XenRef<Host> host)
        {
            var sr = Add(new SR { name_label = name, name_description = description, type = type, physical_size = physicalSize, shared = shared });
            var pbd = Add(new PBD { host = host, SR = sr });
            Stored<SR>(sr).PBDs.Add(pbd);
            return sr;
        }

        /// <summary>
        /// A network bridged to the host's physical device (eth0...).
        /// </summary>
        public XenRef<Network> AddNetwork(string name, XenRef<Host> host, string device)
        {
            var network = Add(new Network { name_label = name, name_description = name });
            var pif = Add(new PIF { device = device, MAC = NextMac(), MTU = 1500, host = host, network = network });
            Stored<Network>(network).PIFs.Add(pif);
            return network;
        }

        #endregion

        #region Store

        private Dictionary<string, object> Table<T>()
        {
            Dictionary<string, object> table;
            if (!_objects.TryGetValue(typeof(T), out table))
            {
                table = new Dictionary<string, object>();
                _objects[typeof(T)] = table;
            }
            return table;
        }

        internal XenRef<T> Add<T>(T record) where T : XenObject<T>
        {
            lock (this)
            {
                var stored = record.Copy();
                if (string.IsNullOrEmpty(stored.uuid))
                {
                    stored.uuid = Guid.NewGuid().ToString();
                }
                var opaqueRef = "OpaqueRef:" + Guid.NewGuid();
                Table<T>()[opaqueRef] = stored;
                return new XenRef<T>(opaqueRef);
            }
        }

        /// <summary>
        /// The live record, for the server's own changes.
        /// </summary>
        internal T Stored<T>(string opaqueRef) where T : XenObject<T>
        {
            lock (this)
            {
                object record;
                if (opaqueRef == null || !Table<T>().TryGetValue(opaqueRef, out record))
                {
                    throw new Failure("HANDLE_INVALID", typeof(T).Name, opaqueRef);
                }
                return (T)record;
            }
        }

        internal T Get<T>(string opaqueRef) where T : XenObject<T>
        {
            lock (this)
            {
                return Stored<T>(opaqueRef).Copy();
            }
        }

        internal bool Exists<T>(string opaqueRef) where T : XenObject<T>
        {
            lock (this)
            {
                return opaqueRef != null && Table<T>().ContainsKey(opaqueRef);
            }
        }

        internal XenRef<T> ByUuid<T>(string uuid) where T : XenObject<T>
        {
            lock (this)
            {
                foreach (var entry in Table<T>())
                {
                    if (((T)entry.Value).uuid == uuid)
                    {
                        return new XenRef<T>(entry.Key);
                    }
                }
                throw new Failure("UUID_INVALID", typeof(T).Name, uuid);
            }
        }

        internal Dictionary<XenRef<T>, T> All<T>() where T : XenObject<T>
        {
            lock (this)
            {
                return Table<T>().ToDictionary(e => new XenRef<T>(e.Key), e => ((T)e.Value).Copy());
            }
        }

        internal void Remove<T>(string opaqueRef) where T : XenObject<T>
        {
            lock (this)
            {
                Stored<T>(opaqueRef);
                Table<T>().Remove(opaqueRef);
            }
        }

        internal string NextMac()
        {
            lock (this)
            {
                _nextMac++;
                // MAC addresses come from a counter that is raised before use, so the third one
                // handed out is a2:00:00:00:00:03. A real XenServer reports each PIF with its
                // physical device's own address.
                return string.Format("a2:00:00:{0:x2}:{1:x2}:{2:x2}", (_nextMac >> 16) & 0xff, (_nextMac >> 8) & 0xff, _nextMac & 0xff);
            }
        }

        #endregion
    }
}
