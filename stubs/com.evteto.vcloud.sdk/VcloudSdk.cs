// Stand-in for the vCloud Director SDK and the director behind it, which cannot be had here. The
// director is an in-memory inventory (VcloudInventory): per server address its organisation users,
// vApps and their VMs, filled from the inventory file of InventoryFile.cs. The client logs in against it, finds a vApp by id, lists its VMs, reads their
// power state and acquires a console ticket (a new one each time).
namespace com.evteto.vcloud.sdk.constants
{
    public enum Version
    {
        V1_5,
        V5_1,
    }
}

namespace com.evteto.vcloud.api.rest.schema
{
    public class ReferenceType
    {
        public string id { get; set; }

        public string name { get; set; }
    }

    public class ScreenTicketType
    {
        public string Value { get; set; }
    }
}

namespace com.evteto.vcloud.sdk.utility
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The directors the client can reach, by server address.
    /// </summary>
    public static partial class VcloudInventory
    {
        private static readonly Dictionary<string, Director> directors = new Dictionary<string, Director>(StringComparer.OrdinalIgnoreCase);

        public static Director GetDirector(string server)
        {
            lock (directors)
            {
                Director director;
                if (!directors.TryGetValue(server, out director))
                {
                    director = new Director();
                    directors.Add(server, director);
                }
                return director;
            }
        }

        internal static Director Find(string server)
        {
            LoadInventoryFile();
            lock (directors)
            {
                Director director;
                return directors.TryGetValue(server, out director) ? director : null;
            }
        }
    }

    public class Director
    {
        public Director()
        {
            this.Users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            this.Vapps = new Dictionary<string, List<VmEntry>>();
        }

        /// <summary>Password by "user@organization".</summary>
        public IDictionary<string, string> Users { get; private set; }

        /// <summary>The VMs of each vApp, by vApp id.</summary>
        public IDictionary<string, List<VmEntry>> Vapps { get; private set; }
    }

    public class VmEntry
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool PoweredOn { get; set; }
    }
}

namespace com.evteto.vcloud.sdk
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using com.evteto.vcloud.api.rest.schema;
    using com.evteto.vcloud.sdk.utility;

    public class VCloudException : Exception
    {
        public VCloudException(string message)
            : base(message)
        {
        }
    }

    public class vCloudClient
    {
        public vCloudClient(string vcloudClientUrl, constants.Version version)
        {
            Uri uri;
            if (!Uri.TryCreate(vcloudClientUrl, UriKind.Absolute, out uri) && !Uri.TryCreate("https://" + vcloudClientUrl, UriKind.Absolute, out uri))
            {
                throw new VCloudException("Invalid vCloud Director address: " + vcloudClientUrl);
            }
            this.Server = uri.Host;
        }

        internal string Server { get; private set; }

        internal Director Director { get; private set; }

        public string VcloudToken { get; private set; }

        public void Login(string userName, string password)
        {
            // This stub's Login only checks the password against the in-memory Director for the
            // server and sends nothing over the network, unlike the SDK, which logs in to the
            // director's REST API.
            var director = VcloudInventory.Find(this.Server);
            string expected;
            if (director == null)
            {
                throw new VCloudException("Cannot connect to " + this.Server + ".");
            }
            if (!director.Users.TryGetValue(userName, out expected) || expected != password)
            {
                throw new VCloudException("Login failed for " + userName + ".");
            }
            this.Director = director;
            this.VcloudToken = Guid.NewGuid().ToString("N");
        }

        public void Logout()
        {
            this.VcloudToken = null;
            this.Director = null;
        }

        internal Director Session()
        {
            if (this.Director == null || string.IsNullOrEmpty(this.VcloudToken))
            {
                throw new VCloudException("Not logged in.");
            }
            return this.Director;
        }
    }

    public class Vapp
    {
        private readonly vCloudClient client;
        private readonly List<VmEntry> vms;

        private Vapp(vCloudClient client, List<VmEntry> vms)
        {
            this.client = client;
            this.vms = vms;
        }

        public static Vapp GetVappById(vCloudClient client, string vappId)
        {
            List<VmEntry> vms;
            if (!client.Session().Vapps.TryGetValue(vappId, out vms))
            {
                throw new VCloudException("vApp " + vappId + " not found.");
            }
            return new Vapp(client, vms);
        }

        public List<VM> GetChildrenVms()
        {
            return this.vms.Select(v => new VM(this.client, v)).ToList();
        }
    }

    public class VM
    {
        private readonly vCloudClient client;
        private readonly VmEntry entry;

        internal VM(vCloudClient client, VmEntry entry)
        {
            this.client = client;
            this.entry = entry;
            this.Reference = new ReferenceType { id = entry.Id, name = entry.Name };
        }

        public ReferenceType Reference { get; private set; }

        public VMStatus GetVMStatus()
        {
            this.client.Session();
            // Only two states are reported here, so a VM that is not powered on is always
            // POWERED_OFF, whereas the SDK's VMStatus also has other states, such as suspended.
            return this.entry.PoweredOn ? VMStatus.POWERED_ON : VMStatus.POWERED_OFF;
        }

        public ScreenTicketType AcquireTicket()
        {
            this.client.Session();
            if (!this.entry.PoweredOn)
            {
                throw new VCloudException("The VM is not powered on.");
            }
            // The ticket is built locally from the server, the VM id and a fresh random value
            // instead of being requested from the director as the SDK does.
            return new ScreenTicketType { Value = string.Format("mks://{0}/{1}/{2}", this.client.Server, this.entry.Id, Guid.NewGuid().ToString("N")) };
        }
    }

    public sealed class VMStatus
    {
        public static readonly VMStatus POWERED_OFF = new VMStatus(8);
        public static readonly VMStatus POWERED_ON = new VMStatus(4);

        private readonly int value;

        private VMStatus(int value)
        {
            this.value = value;
        }

        public int Value()
        {
            return this.value;
        }
    }
}
