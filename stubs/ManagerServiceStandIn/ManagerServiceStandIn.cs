// Stands in for the manager service, which hands work items to the agents and takes their
// responses, pings and host updates (a server that commands other machines, not rebuilt here). It
// serves 015's IVMPSProxyAgent on a loopback port, in memory only: GetWorkItem hands out, once
// each, the work items a user gives it (017's work-item message form) to the agent they are for;
// each response, ping and host update is reported as it comes; GetHostStatus answers the last
// state a host sent and GetHostsManagedByAgent the nodes of that agent's last ping.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using WellaNor.VMPS.Contracts;

namespace WellaNor.Manager.StandIn
{
    // One instance takes calls side by side, so an agent's fetch does not hold back its reports.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class ManagerServiceStandIn : IVMPSProxyAgent, IDisposable
    {
        private readonly string agentName;
        private readonly ConcurrentQueue<string> workItems = new ConcurrentQueue<string>();
        private readonly ConcurrentDictionary<string, string> hostStates = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string[]> agentNodes = new ConcurrentDictionary<string, string[]>();
        private ServiceHost host;

        /// <summary>
        /// Work items go to the agent that asks under this name.
        /// </summary>
        public ManagerServiceStandIn(string agentName)
        {
            this.agentName = agentName;
        }

        /// <summary>Each WorkItemComplete message (017's response form).</summary>
        public event EventHandler<string> ResponseReported;

        /// <summary>Each SendPingResponse message (017's ping report form).</summary>
        public event EventHandler<string> PingReported;

        /// <summary>Each SendHostUpdate message (017's state report form).</summary>
        public event EventHandler<string> HostUpdateReported;

        /// <summary>The service's address, for the agent's vrmUrl.</summary>
        public Uri Address { get; private set; }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ManagerServiceStandIn.exe <agentName> <work-items file> [port]");
                Console.Error.WriteLine("       further work-item files: one path a line on standard input");
                return 1;
            }
            int port;
            using (var manager = new ManagerServiceStandIn(args[0]))
            {
                manager.ResponseReported += (sender, text) => Console.WriteLine("response: " + text);
                manager.PingReported += (sender, text) => Console.WriteLine("ping: " + text);
                manager.HostUpdateReported += (sender, text) => Console.WriteLine("host update: " + text);
                manager.Start(args.Length > 2 && int.TryParse(args[2], out port) ? port : 0);
                Console.WriteLine(manager.Address);
                Console.WriteLine("{0} work item(s) queued for {1}", manager.SubmitFile(args[1]), args[0]);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        Console.WriteLine("{0} work item(s) queued for {1}", manager.SubmitFile(line.Trim()), args[0]);
                    }
                }
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }

        public void Start(int requestedPort)
        {
            // A probed port is free only until it is released: another process may take it first.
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
                Address = new Uri("http://127.0.0.1:" + port + "/VMPSProxyAgent");
                host = new ServiceHost(this, Address);
                host.AddServiceEndpoint(typeof(IVMPSProxyAgent), new BasicHttpBinding(), "");
                try
                {
                    host.Open();
                    return;
                }
                catch (Exception e) when (requestedPort == 0 && attempt < 5 && (e is SocketException || e is AddressAlreadyInUseException || e is HttpListenerException))
                {
                    host.Abort();
                }
            }
        }

        /// <summary>
        /// Queues the work items of the file: one &lt;workItem&gt;, or several under a root element.
        /// </summary>
        public int SubmitFile(string file)
        {
            var root = XElement.Load(file);
            var messages = root.Name == "workItem" ? new[] { root } : root.Elements("workItem").ToArray();
            foreach (var message in messages)
            {
                workItems.Enqueue(message.ToString());
            }
            return messages.Length;
        }

        string IVMPSProxyAgent.GetWorkItem(string agentID)
        {
            string message;
            return agentID == agentName && workItems.TryDequeue(out message) ? message : null;
        }

        void IVMPSProxyAgent.WorkItemComplete(string response)
        {
            ResponseReported?.Invoke(this, response);
        }

        string IVMPSProxyAgent.GetHostStatus(string hostName)
        {
            string message;
            return hostStates.TryGetValue(hostName, out message) ? message : null;
        }

        void IVMPSProxyAgent.SendHostUpdate(string message)
        {
            HostUpdateReported?.Invoke(this, message);
            hostStates[(string)XDocument.Parse(message).Root.Attribute("host")] = message;
        }

        void IVMPSProxyAgent.SendPingResponse(string message)
        {
            PingReported?.Invoke(this, message);
            var report = XDocument.Parse(message).Root;
            agentNodes[(string)report.Attribute("agentName")] = report.Elements("Nodes").Elements("Node").Select(n => (string)n.Attribute("name")).ToArray();
        }

        void IVMPSProxyAgent.SendCustomResponse(Guid id, object customResponse)
        {
            Console.WriteLine("custom response {0}: {1}", id, customResponse);
        }

        string[] IVMPSProxyAgent.GetHostsManagedByAgent(string proxyAgentId)
        {
            string[] nodes;
            return agentNodes.TryGetValue(proxyAgentId, out nodes) ? nodes : new string[0];
        }

        public void Dispose()
        {
            host?.Abort();
        }
    }
}
