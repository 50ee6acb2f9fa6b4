// Stands in for the manager service, which hands work items to the agents and takes their
// responses (a server that commands other machines, not rebuilt here). It serves 025's
// ITaskDispatcher through 025's own TaskDispatcher on a loopback port, over an in-memory task
// store and resource manager (InMemoryTaskStore.cs) in place of SQL Server. The work items are the
// ones a user gives it, in 017's work-item message form; each response is printed as it comes.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using WellaNor.Common.BaseModel;
using WellaNor.Common.Tasks;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Serializers;
using WellaNor.Vrm.Agent.Common.Utils;

namespace WellaNor.Manager.StandIn
{
    public sealed class ManagerServiceStandIn : IDisposable
    {
        private readonly TaskDispatcher dispatcher;
        private readonly string agentName;
        private TaskDispatcherServiceHost host;

        /// <summary>
        /// Work items go to the agent registered under this name.
        /// </summary>
        public ManagerServiceStandIn(string agentName)
        {
            this.agentName = agentName;
            var store = new InMemoryTaskStore();
            // A fetch finding no task returns after a second (the manager waits 30 s): Mono's WCF
            // server takes one call at a time, so a waiting fetch holds back the agent's reports.
            dispatcher = new TaskDispatcher(store, store) { GetTaskTimeoutInterval = TimeSpan.FromSeconds(1) };
            dispatcher.TaskCompleted += (sender, e) =>
            {
                var response = ((WorkItemTask)e.Task).WorkItemResponse;
                var text = e.Exception != null || response == null
                    ? string.Format("{0}: {1}", ((WorkItemTask)e.Task).WorkItem.WorkItemID, e.Exception)
                    : WorkItemResponseSerializer.Serialize(response);
                ResponseReported?.Invoke(this, text);
            };
        }

        /// <summary>Each response in 017's response form, or the work item's id and its exception.</summary>
        public event EventHandler<string> ResponseReported;

        /// <summary>The dispatcher's address, for the agent's vrmUrl.</summary>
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
                manager.ResponseReported += (sender, text) => Console.WriteLine(text);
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
                Address = new Uri("http://127.0.0.1:" + port + "/TaskDispatcher");
                host = new TaskDispatcherServiceHost(dispatcher, Address);
                host.AddServiceEndpoint(typeof(ITaskDispatcher), new BasicHttpBinding(), "");
                try
                {
                    host.Open();
                    return;
                }
                catch (Exception e) when (requestedPort == 0 && attempt < 5 && (e is SocketException || e is AddressAlreadyInUseException))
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
                WorkItem workItem = null;
                WorkItemMessageSerializer.Deserialize(ref workItem, message.ToString());
                workItem.AgentID = agentName;
                dispatcher.SubmitTask(new WorkItemTask
                {
                    WorkItem = workItem,
                    RequestedResources = new[] { new ResourceRequest(ResourceNames.AgentName, agentName, 0, 0, true) }
                });
            }
            return messages.Length;
        }

        public void Dispose()
        {
            host?.Abort();
        }
    }
}
