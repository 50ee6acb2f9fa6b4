using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Linq;
using WellaNor.Common.WorkItems;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Contracts;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.Common.Utils;
using WellaNor.Vrm.Agent.Core.Configuration;

namespace WellaNor.Vrm.Agent.Core
{
    /// <summary>
    /// The agent host service: creates the configured agent and, each job on its own timer, takes
    /// its work items from the manager's proxy-agent service (vrmUrl) and sends back their
    /// responses and, for a proxy agent, its ping and state reports.
    /// </summary>
    public class VRMAgentService : ServiceBase
    {
        private readonly string[] _args;
        private readonly List<AgentPollingService> _pollingServices = new List<AgentPollingService>();
        private readonly IWorkitemCache _cache = new WorkitemSerializer();
        private IVRMCommunication _communication;
        private SemaphoreSlim _workitemThreads;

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

            _communication = new VRMCommunication(core.VRMUrl);
            if (core.ExecuteWorkitemRetrieval)
            {
                // A work item still in the cache was not answered before the service stopped: it runs again.
                _workitemThreads = new SemaphoreSlim(core.WorkitemThreadCount);
                if (File.Exists(core.WorkItemCacheFile))
                {
                    _cache.GetWorkitems(core.WorkItemCacheFile).ForEach(RunWorkitem);
                }
                StartPolling(VRMAgentServices.WorkItemService, core.WorkItemTimerInterval, RetrieveWorkitems);
            }

            var proxyAgent = Agent as IVRMProxyAgent;
            if (proxyAgent != null && core.ExecutePing)
            {
                StartPolling(VRMAgentServices.PingService, core.PingTimerInterval, () => SendPingReport(proxyAgent));
            }
            if (proxyAgent != null && core.ExecuteState)
            {
                StartPolling(VRMAgentServices.HostStateReportService, core.StateTimerInterval, () => SendStateReports(proxyAgent));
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
        }

        /// <summary>
        /// Takes up to workitemRetrievalCount work items, while fewer than activeQueueSize are unanswered.
        /// </summary>
        private void RetrieveWorkitems()
        {
            var core = CommonSettings.Core;
            WorkItem workItem;
            for (var i = 0; i < core.WorkitemRetrievalCount && _cache.Count() < core.ActiveQueueSize && (workItem = _communication.GetWorkitem(Agent.AgentId)) != null; i++)
            {
                _cache.AddWorkitem(workItem, core.WorkItemCacheFile);
                RunWorkitem(workItem);
            }
        }

        /// <summary>
        /// Runs the work item on one of workitemThreadCount threads; it leaves the cache once its
        /// response is sent.
        /// </summary>
        private void RunWorkitem(WorkItem workItem)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                _workitemThreads.Wait();
                try
                {
                    Logs.WriteInfo(string.Format("Processing work item {0} [{1}]", workItem.WorkItemID, workItem.TaskType));
                    var response = Agent.ProcessWorkitem(workItem);
                    _communication.SendWorkitemResponse(response);
                    _cache.RemoveWorkitem(workItem.WorkItemID, CommonSettings.Core.WorkItemCacheFile);
                    Logs.WriteInfo(string.Format("Work item {0} [{1}] done, succeeded: {2}", workItem.WorkItemID, workItem.TaskType, response.Succeeded));
                }
                catch (Exception ex)
                {
                    Logs.WriteException(string.Format("Work item {0} [{1}] failed", workItem.WorkItemID, workItem.TaskType), ex);
                }
                finally
                {
                    _workitemThreads.Release();
                }
            });
        }

        private void StartPolling(VRMAgentServices agentType, TimeSpan interval, Action report)
        {
            var pollingService = new AgentPollingService
            {
                AgentType = agentType,
                TotalMilliseconds = (int)interval.TotalMilliseconds,
                Status = AgentServiceStatus.Started,
                Timer = new System.Timers.Timer(interval.TotalMilliseconds) { AutoReset = false }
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
                // The next round starts an interval after this one ends: rounds of a slow manager do
                // not pile up on the thread pool.
                if (pollingService.Status == AgentServiceStatus.Started)
                {
                    pollingService.Timer.Start();
                }
            };
            _pollingServices.Add(pollingService);
            pollingService.Timer.Start();
        }

        private void SendPingReport(IVRMProxyAgent agent)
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
            _communication.SendPingResponse(report);
        }

        /// <summary>
        /// For each host or cluster, the manager's view (none at first) checked against the hypervisor
        /// and sent back.
        /// </summary>
        private void SendStateReports(IVRMProxyAgent agent)
        {
            foreach (var node in agent.GetHostClusterList())
            {
                var report = agent.ValidateStateReport(_communication.GetStateReport(node.Name)
                    ?? new StateReport { HostOrClusterName = node.Name, VirtualMachineStateReportList = new List<StateReportInstance>() });
                Logs.WriteInfo(StateReportSerializer.Serialize(report));
                _communication.SendStateReport(report);
            }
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
