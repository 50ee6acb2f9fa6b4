using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Timers;
using System.Xml.Linq;
using WellaNor.Common.Tasks;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Utils;
using WellaNor.Vrm.Agent.Core.Configuration;

namespace WellaNor.Vrm.Agent.Core
{
    /// <summary>
    /// The agent host service: creates the configured agent, takes its work items from the
    /// manager's task dispatcher (vrmUrl) and, for a proxy agent, writes its ping and state reports
    /// on their timers.
    /// </summary>
    public class VRMAgentService : ServiceBase
    {
        private readonly string[] _args;
        private readonly List<AgentPollingService> _pollingServices = new List<AgentPollingService>();
        private TaskExecutionAgent _taskExecutionAgent;

        public VRMAgentService(string[] args)
        {
            _args = args ?? new string[0];
        }

        public IVRMAgent Agent { get; private set; }

        protected override void OnStart(string[] args)
        {
            StartAgent(args != null && args.Length > 0 ? args : _args);
        }

        protected override void OnStop()
        {
            StopAgent();
        }

        public void StartAgent(string[] args)
        {
            Logs.Initialize(0);
            var core = CommonSettings.Core;

            // The agent's own section is named after its assembly; the factory finds the agent type by that name.
            var parameters = new object[] { ParseArguments(args) };
            Agent = core.IsGuestAgent
                ? (IVRMAgent)VRMAgentFactory<IVRMGuestAgent>.GetAgent(GetAgentSectionName(), parameters)
                : VRMAgentFactory<IVRMProxyAgent>.GetAgent(GetAgentSectionName(), parameters);

            var configuration = new AgentConfiguration();
            foreach (PropertyInformation property in core.ElementInformation.Properties)
            {
                configuration.Properties[property.Name] = property.Value;
            }
            Agent.ReceiveConfiguration(configuration.Properties);
            if (!Agent.CheckConfigurationSanity())
            {
                throw new ConfigurationErrorsException(string.Format("The configuration of agent {0} is not usable.", core.AgentName));
            }

            if (core.ExecuteWorkitemRetrieval)
            {
                StartTaskExecutionAgent(core.VRMUrl);
            }

            var proxyAgent = Agent as IVRMProxyAgent;
            if (proxyAgent != null && core.ExecutePing)
            {
                StartPolling(VRMAgentServices.PingService, core.PingTimerInterval, () => WritePingReport(proxyAgent));
            }
            if (proxyAgent != null && core.ExecuteState)
            {
                StartPolling(VRMAgentServices.HostStateReportService, core.StateTimerInterval, () => WriteStateReports(proxyAgent));
            }
            Logs.WriteInfo(string.Format("Agent {0} started", Agent.AgentId));
        }

        public void StopAgent()
        {
            foreach (var pollingService in _pollingServices)
            {
                pollingService.Status = AgentServiceStatus.Stopped;
                pollingService.Timer.Dispose();
            }
            _pollingServices.Clear();
            if (_taskExecutionAgent != null)
            {
                _taskExecutionAgent.Stop();
                _taskExecutionAgent = null;
            }
        }

        private void StartTaskExecutionAgent(string vrmUrl)
        {
            var address = new EndpointAddress(vrmUrl);
            var binding = new BasicHttpBinding(address.Uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            _taskExecutionAgent = new TaskExecutionAgent(new TaskDispatcherChannels(binding, address));
            var resources = new List<Resource>();
            Agent.AddResources(resources);
            resources.ForEach(_taskExecutionAgent.AddResource);
            _taskExecutionAgent.AddService(typeof(IWorkItemProcessor), new WorkItemProcessor(Agent));
            _taskExecutionAgent.Start();
        }

        private void StartPolling(VRMAgentServices agentType, TimeSpan interval, Action report)
        {
            var pollingService = new AgentPollingService
            {
                AgentType = agentType,
                TotalMilliseconds = (int)interval.TotalMilliseconds,
                Status = AgentServiceStatus.Started,
                Timer = new Timer(interval.TotalMilliseconds)
            };
            pollingService.Timer.Elapsed += (sender, e) =>
            {
                if (pollingService.Status != AgentServiceStatus.Started)
                {
                    return;
                }
                try
                {
                    report();
                }
                catch (Exception ex)
                {
                    Logs.WriteException(string.Format("{0} failed", agentType), ex);
                }
            };
            _pollingServices.Add(pollingService);
            pollingService.Timer.Start();
        }

        private static void WritePingReport(IVRMProxyAgent agent)
        {
            PingReport report;
            try
            {
                report = agent.ProcessPingReport(agent.GetHostClusterList());
            }
            catch (Exception e)
            {
                Logs.WriteException("Ping report failed", e);
                report = agent.ProcessPingReportOnFailure();
            }
            Logs.WriteInfo(PingReportSerializer.Serialize(report));
        }

        private static void WriteStateReports(IVRMProxyAgent agent)
        {
            foreach (var node in agent.GetHostClusterList())
            {
                var report = agent.ValidateStateReport(new StateReport { HostOrClusterName = node.Name, VirtualMachineStateReportList = GetMachineStates(agent, node) });
                Logs.WriteInfo(StateReportSerializer.Serialize(report));
            }
        }

        /// <summary>
        /// The machines of the host or cluster as the agent's state work item for that node reads them.
        /// </summary>
        private static List<StateReportInstance> GetMachineStates(IVRMProxyAgent agent, PhysicalNode node)
        {
            var workItem = new WorkItem { WorkItemID = Guid.NewGuid(), TaskType = DataCollectionTaskNames.State };
            workItem.Properties[PropertyBagKeys.ManagementEndpointName] = agent.GetEndpointName();
            workItem.Properties[PropertyBagKeys.ManagementEndpointIdentity] = node.Identity;
            var response = agent.ProcessWorkitem(workItem);
            if (!response.Succeeded)
            {
                throw new InvalidOperationException(string.Format("State of {0} failed: {1}", node.Name, response.Message));
            }
            return DataCollection.Deserialize(response.Message).Children.Where(o => o.Type == CollectedObjectType.VirtualMachine)
                .Select(o => new StateReportInstance
                {
                    VirtualMachineName = o[PropertyNames.Name],
                    VirtualMachineUUID = new Guid(o.ID),
                    PowerState = o[PropertyNames.State] == "On" ? PowerState.poweredOn : o[PropertyNames.State] == "Off" ? PowerState.poweredOff : PowerState.unknown,
                    PhysicalMachineLocation = node.Name,
                    SetPhysicalMachineSpecified = true
                }).ToList();
        }

        /// <summary>
        /// name=value pairs.
        /// </summary>
        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            return args.Select(a => a.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0].TrimStart('-', '/'), p => p[1]);
        }

        /// <summary>
        /// The section of the configuration file whose type lives in an assembly of its own name
        /// (WellaNor.Vrm.Agent.Xen, ...vSphere, ...HyperV).
        /// </summary>
        private static string GetAgentSectionName()
        {
            var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            var name = XDocument.Load(file).Root.Elements("configSections").Elements("section")
                .Where(s => ((string)s.Attribute("type") ?? string.Empty).Split(',').Skip(1).Select(a => a.Trim()).FirstOrDefault() == (string)s.Attribute("name"))
                .Select(s => (string)s.Attribute("name")).FirstOrDefault();
            if (name == null)
            {
                throw new ConfigurationErrorsException("The configuration declares no agent section.", file, 0);
            }
            return name;
        }
    }
}
