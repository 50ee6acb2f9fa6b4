/*
 * Runs a task dispatcher end to end against in-memory doubles for its task store and resource
 * manager. The dispatcher runs either in-process or behind a WCF host on a free loopback port.
 * Each test submits an UpperCaseTask and lets an agent, a fetcher or a load-balanced client pull
 * it. It then waits on a BlockingCollection fed by the dispatcher's TaskCompleted event, or on
 * reset events set by the doubles. Waits for completion, connection and reports are bounded to 30
 * seconds, so a hang fails the test instead of blocking the run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using WellaNor.Common.Tasks;
using Xunit;

// Mono 6.8 (arm64) can crash (SIGSEGV while loading types or references) when the test classes,
// all started at once on their own threads, load them at the same moment: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.Common.Tests
{
    public class TaskDispatcherTests
    {
        /// <summary>
        /// Serializable, so the task can cross the WCF channel between dispatcher and agent.
        /// </summary>
        [Serializable]
        public class UpperCaseTask : Task
        {
            public string Input;
            public string Output;

            /// <summary>
            /// All work happens here: Output is set before an already-completed async result is
            /// returned, so EndExecute has nothing left to collect.
            /// </summary>
            public override IAsyncResult BeginExecute(IServiceProvider serviceProvider, AsyncCallback asyncCallback, object asyncState)
            {
                // Input must be set first: a null Input makes ToUpperInvariant throw
                // NullReferenceException.
                Output = Input.ToUpperInvariant();
                return AsyncResult.CompleteSynchronously(asyncCallback, asyncState);
            }

            public override void EndExecute(IAsyncResult asyncResult)
            {
            }
        }

        /// <summary>
        /// One binding instance is used by every host endpoint and every client, so both ends of
        /// each channel use the same BasicHttpBinding settings.
        /// </summary>
        private static readonly BasicHttpBinding Binding = new BasicHttpBinding();

        [Fact]
        public void AgentFetchesTaskOverWcfAndReportsItComplete()
        {
            var dispatcher = NewDispatcher(out var reports);
            var host = OpenHost(dispatcher, out var address);
            // Mono's WCF proxy pairs Begin/End calls through one event per channel, so calls that
            // overlap on one channel can hang: the fetcher gets a channel of its own.
            var agentClient = new TaskDispatcherClient(Binding, address);
            var fetchClient = new TaskDispatcherClient(Binding, address);
            var agent = new TaskExecutionAgent(agentClient,
                new TaskFetcher(fetchClient, TimerService.Default),
                new RunningTaskReporter(agentClient, TimerService.Default));
            try
            {
                var task = new UpperCaseTask { Input = "hello" };
                dispatcher.SubmitTask(task);
                agent.Start();

                // Id ties the report to the submitted task, and Output HELLO shows that
                // BeginExecute ran on the reported task.
                Assert.True(reports.TryTake(out var report, TimeSpan.FromSeconds(30)), "no completion was reported");
                Assert.Null(report.Exception);
                var done = Assert.IsType<UpperCaseTask>(report.Task);
                Assert.Equal(task.Id, done.Id);
                Assert.Equal("HELLO", done.Output);
            }
            finally
            {
                agent.Stop();
                fetchClient.Abort();
                agentClient.Abort();
                host.Abort();
            }
        }

        [Fact]
        public void AgentStopsWhenTheCompletionReportFails()
        {
            // One FailingReportDispatcher stands in for the agent, fetcher and reporter channels,
            // with no WCF host; the reports collection is discarded.
            var reporting = new FailingReportDispatcher(NewDispatcher(out _));
            var agent = new TaskExecutionAgent(reporting,
                new TaskFetcher(reporting, TimerService.Default),
                new RunningTaskReporter(reporting, TimerService.Default));
            ((TaskDispatcher)reporting.Inner).SubmitTask(new UpperCaseTask { Input = "hello" });
            agent.Start();

            // Reported is set just before BeginReportTaskComplete throws, so passing this wait
            // means the agent reached the completion report.
            Assert.True(reporting.Reported.Wait(TimeSpan.FromSeconds(30)), "no completion was reported");
            // Stop runs on a pool thread with 30 seconds, so a Stop that blocks after the faulted
            // report fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => agent.Stop()).Wait(TimeSpan.FromSeconds(30)), "Stop did not return");
        }

        [Fact]
        public void FetcherStartedAgainAfterAStopFetchesAgain()
        {
            // The 200 ms GetTaskTimeoutInterval is five times shorter than the one-second sleep
            // after each Stop below.
            var dispatcher = new TaskDispatcher(new InMemoryTaskDatabase(), new InMemoryResourceManager())
            {
                GetTaskTimeoutInterval = TimeSpan.FromMilliseconds(200)
            };
            var fetcher = new TaskFetcher(dispatcher, TimerService.Default) { AgentId = dispatcher.RegisterAgent(new Resource[0]) };
            var fetched = new BlockingCollection<ITask>();
            fetcher.TaskAvailable += (sender, e) => fetched.Add(e.Task);
            // Round 0 is a first start; round 1 submits a new task and restarts the same fetcher
            // after Stop, and must get that new task's Id.
            for (var round = 0; round < 2; round++)
            {
                var task = new UpperCaseTask();
                dispatcher.SubmitTask(task);
                fetcher.Start();

                Assert.True(fetched.TryTake(out var got, TimeSpan.FromSeconds(30)), "no task was fetched in round " + round);
                Assert.Equal(task.Id, got.Id);

                fetcher.Stop();
                // Lets the fetch still waiting at the dispatcher run out, so the loop has ended.
                Thread.Sleep(1000);
            }
        }

        [Fact]
        public void LoadBalancedClientConnectsToTheDispatcherThatAnswersAndRunsATaskThroughIt()
        {
            var dispatcher = NewDispatcher(out var reports);
            var host = OpenHost(dispatcher, out var address);
            // dead targets a port just freed, with nothing listening, and is listed before live.
            var dead = new TaskDispatcherClient(Binding, new EndpointAddress("http://127.0.0.1:" + FreePort() + "/TaskDispatcher"));
            var live = new TaskDispatcherClient(Binding, address);
            var client = new LoadBalancedTaskDispatcherClient(TimerService.Default, dead, live);
            try
            {
                var agentId = client.RegisterAgent(new Resource[0]);
                ITaskDispatcherClient connected = null;
                var waiting = client.BeginWaitForConnection(null, null);
                // EndWaitForConnection blocks, so it runs on a pool thread bounded to 30 seconds;
                // connected receives the client that answered.
                Assert.True(System.Threading.Tasks.Task.Run(() => client.EndWaitForConnection(waiting, out connected, out _))
                    .Wait(TimeSpan.FromSeconds(30)), "no connection was made");
                Assert.Same(live, connected);

                var task = new UpperCaseTask { Input = "balanced" };
                dispatcher.SubmitTask(task);
                // Each Begin result is passed straight to End, so fetch and report run
                // synchronously through the load-balanced client.
                var fetched = client.EndGetTask(client.BeginGetTask(agentId, null, null));
                Assert.Equal(task.Id, fetched.Id);
                // The fetched task is reported complete unexecuted and with a null exception; only
                // its Id is checked below.
                client.EndReportTaskComplete(client.BeginReportTaskComplete(fetched, null, null, null));

                Assert.True(reports.TryTake(out var report, TimeSpan.FromSeconds(30)), "no completion was reported");
                Assert.Equal(task.Id, report.Task.Id);
                client.Dispose();
            }
            finally
            {
                dead.Abort();
                live.Abort();
                host.Abort();
            }
        }

        [Fact]
        public void LoadBalancedClientStaysDisposedWhenAFetchFailsAfterDispose()
        {
            var remote = new PendingFetchDispatcher();
            var client = new LoadBalancedTaskDispatcherClient(TimerService.Default, remote);
            var agentId = client.RegisterAgent(new Resource[0]);
            ITaskDispatcherClient connected = null;
            var waiting = client.BeginWaitForConnection(null, null);
            Assert.True(System.Threading.Tasks.Task.Run(() => client.EndWaitForConnection(waiting, out connected, out _))
                .Wait(TimeSpan.FromSeconds(30)), "no connection was made");
            Assert.Same(remote, connected);
            // The fetch stays pending at the remote until Fail is set; Asked confirms it started
            // before Dispose.
            var fetching = client.BeginGetTask(agentId, null, null);
            Assert.True(remote.Asked.Wait(TimeSpan.FromSeconds(30)), "the fetch did not reach the dispatcher");

            // The order matters: dispose while the fetch is in flight, then make it fail, so the
            // failure lands on an already disposed client.
            client.Dispose();
            remote.Fail.Set();
            // EndGetTask must return without throwing here, since an exception would fail the
            // test.
            client.EndGetTask(fetching);

            // The late fetch failure must not bring the client back into use: registering still
            // reports disposal.
            Assert.Throws<ObjectDisposedException>(() => client.RegisterAgent(new Resource[0]));
        }

        /// <summary>
        /// Builds a dispatcher over fresh in-memory doubles with a one-second
        /// GetTaskTimeoutInterval, plus a collection that receives each TaskCompleted event.
        /// </summary>
        private static TaskDispatcher NewDispatcher(out BlockingCollection<TaskCompletedEventArgs> reports)
        {
            var dispatcher = new TaskDispatcher(new InMemoryTaskDatabase(), new InMemoryResourceManager())
            {
                GetTaskTimeoutInterval = TimeSpan.FromSeconds(1)
            };
            // The local copy is needed because a lambda cannot capture an out parameter.
            var completed = reports = new BlockingCollection<TaskCompletedEventArgs>();
            dispatcher.TaskCompleted += (sender, e) => completed.Add(e);
            return dispatcher;
        }

        private static TaskDispatcherServiceHost OpenHost(TaskDispatcher dispatcher, out EndpointAddress address)
        {
            // The free port is released before the host binds it, so another process can take it
            // in between: then the host is opened again on another one.
            for (var attempt = 0; ; attempt++)
            {
                // Each attempt takes a new port and a new host; a host that failed to open is
                // aborted and not reused.
                var uri = new Uri("http://127.0.0.1:" + FreePort() + "/TaskDispatcher");
                var host = new TaskDispatcherServiceHost(dispatcher, uri);
                host.AddServiceEndpoint(typeof(ITaskDispatcher), Binding, "");
                try
                {
                    host.Open();
                }
                catch (Exception e) when (attempt < 5 && (e is SocketException || e is AddressAlreadyInUseException))
                {
                    // Attempts 0 to 4 retry on a socket or address-in-use failure; at attempt 5
                    // the filter is false, so a sixth failure, or any other exception, leaves
                    // OpenHost.
                    host.Abort();
                    continue;
                }
                address = new EndpointAddress(uri);
                return host;
            }
        }

        /// <summary>
        /// Binds loopback port 0 so the OS picks an unused port, reads it back and releases it; the
        /// port is known to be free only at that moment.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The dispatcher behind a channel that faults when the completion is reported.</summary>
        private class FailingReportDispatcher : ITaskDispatcher
        {
            public readonly ITaskDispatcher Inner;
            public readonly ManualResetEventSlim Reported = new ManualResetEventSlim();

            public FailingReportDispatcher(ITaskDispatcher inner) { Inner = inner; }

            /// <summary>
            /// Every member except the two completion-report calls forwards to Inner unchanged.
            /// </summary>
            public Guid RegisterAgent(Resource[] resources) { return Inner.RegisterAgent(resources); }
            public void UnregisterAgent(Guid agentId) { Inner.UnregisterAgent(agentId); }
            public IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, object asyncState) { return Inner.BeginGetTask(agentId, asyncCallback, asyncState); }
            public ITask EndGetTask(IAsyncResult asyncResult) { return Inner.EndGetTask(asyncResult); }
            public void ReportRunningTasks(Guid agentId, Guid[] taskIds) { Inner.ReportRunningTasks(agentId, taskIds); }
            public void EndReportTaskComplete(IAsyncResult asyncResult) { }

            public IAsyncResult BeginReportTaskComplete(ITask task, Exception exception, AsyncCallback asyncCallback, object asyncState)
            {
                // Reported is set before throwing, so the test's wait is released even though the
                // call fails synchronously.
                Reported.Set();
                throw new CommunicationObjectFaultedException();
            }
        }

        /// <summary>A remote dispatcher that registers at once and fails a fetch once told to.</summary>
        private class PendingFetchDispatcher : ITaskDispatcherClient
        {
            /// <summary>
            /// Asked is set when a fetch starts; Fail is never reset, so once set every pending and
            /// later fetch throws.
            /// </summary>
            public readonly ManualResetEventSlim Asked = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Fail = new ManualResetEventSlim();

            /// <summary>
            /// Registration completes at once: each call returns a fresh Guid, and
            /// BeginRegisterAgent completes synchronously.
            /// </summary>
            public Guid RegisterAgent(Resource[] resources) { return Guid.NewGuid(); }
            public IAsyncResult BeginRegisterAgent(Resource[] resources, AsyncCallback asyncCallback, object asyncState) { return AsyncResult.CompleteSynchronously(asyncCallback, asyncState); }
            public Guid EndRegisterAgent(IAsyncResult asyncResult) { return Guid.NewGuid(); }
            public void UnregisterAgent(Guid agentId) { }
            /// <summary>
            /// The IAsyncResult is the Task&lt;ITask&gt; from BeginGetTask; reading Result after
            /// the fetch faults rethrows its CommunicationException inside an AggregateException.
            /// </summary>
            public ITask EndGetTask(IAsyncResult asyncResult) { return ((System.Threading.Tasks.Task<ITask>)asyncResult).Result; }
            public void ReportRunningTasks(Guid agentId, Guid[] taskIds) { }
            public IAsyncResult BeginReportRunningTasks(Guid agentId, Guid[] taskIds, AsyncCallback asyncCallback, object asyncState) { return AsyncResult.CompleteSynchronously(asyncCallback, asyncState); }
            public void EndReportRunningTasks(IAsyncResult asyncResult) { }
            public IAsyncResult BeginReportTaskComplete(ITask task, Exception exception, AsyncCallback asyncCallback, object asyncState) { return AsyncResult.CompleteSynchronously(asyncCallback, asyncState); }
            public void EndReportTaskComplete(IAsyncResult asyncResult) { }

            public IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, object asyncState)
            {
                Asked.Set();
                // Blocks a pool thread until Fail is set, then faults; asyncState is passed to
                // StartNew, so the returned task reports it as AsyncState.
                var fetch = System.Threading.Tasks.Task.Factory.StartNew<ITask>(state =>
                {
                    Fail.Wait();
                    throw new CommunicationException("connection lost");
                }, asyncState);
                // The callback receives the finished task, which is also the IAsyncResult that
                // EndGetTask casts.
                fetch.ContinueWith(t => asyncCallback(t));
                return fetch;
            }
        }

        /// <summary>Test double for the SQL Server task store (SqlTaskDatabase).</summary>
        private class InMemoryTaskDatabase : ITaskDatabase
        {
            private readonly Dictionary<Guid, ITask> _tasks = new Dictionary<Guid, ITask>();
            private readonly Dictionary<Guid, DateTime> _agents = new Dictionary<Guid, DateTime>();

            /// <summary>
            /// No agent expires and no task expires (GetExpiredTasks below is empty as well), so
            /// nothing times out during a test.
            /// </summary>
            public IEnumerable<Guid> ExpireTaskExecutionAgents(DateTime currentDateTimeUtc) { return new Guid[0]; }

            /// <summary>
            /// Returns the previous expiration, or default(DateTime) for an agent seen the first
            /// time, then stores the new one.
            /// </summary>
            public DateTime UpdateTaskExecutionAgentExpiration(Guid taskExecutionAgentId, DateTime expirationDateTimeUtc)
            {
                lock (_agents)
                {
                    DateTime previous;
                    _agents.TryGetValue(taskExecutionAgentId, out previous);
                    _agents[taskExecutionAgentId] = expirationDateTimeUtc;
                    return previous;
                }
            }

            public Dictionary<Guid, TaskExecutionStatus> GetExpiredTasks(DateTime currentDateTimeUtc) { return new Dictionary<Guid, TaskExecutionStatus>(); }

            /// <summary>
            /// Only the task is kept: both timeouts are ignored, and a repeated id overwrites the
            /// earlier task.
            /// </summary>
            public void AddTask(ITask task, Guid taskId, DateTime? idleTimeout, DateTime? nonexistentResourcesTimeout)
            {
                lock (_tasks) _tasks[taskId] = task;
            }

            public bool RemoveTask(Guid taskId)
            {
                lock (_tasks) return _tasks.Remove(taskId);
            }

            public void UpdateTaskNonExistentResourcesTimeout(Guid taskId, DateTime? nonexistentResourcesTimeout) { }
            public void UpdateTaskExecutionTimeout(Guid taskId, DateTime? executionTimeout) { }
            public void UpdateTaskStatusUpdateTimeout(Guid taskId, DateTime? statusUpdateTimeout) { }
            public void UpdateTaskStatus(Guid taskId, TaskExecutionStatus status) { }

            public ITask GetTask(Guid taskId)
            {
                // Returns null for an unknown id.
                lock (_tasks) return _tasks.TryGetValue(taskId, out var task) ? task : null;
            }
        }

        /// <summary>Test double for SqlResourceManager: hands out waiting requests in order.</summary>
        private class InMemoryResourceManager : IResourceManager
        {
            /// <summary>
            /// Request ids in arrival order; the list is also the monitor that BeginSatisfyRequest
            /// waits on.
            /// </summary>
            private readonly List<Guid> _waiting = new List<Guid>();

            public void RegisterHandler(Guid requestHandlerId, Resource[] resources) { }
            /// <summary>
            /// Wakes any satisfy call waiting on an empty queue; that call then finds the queue
            /// still empty and returns null early.
            /// </summary>
            public void UnregisterHandler(Guid requestHandlerId) { PulseAll(); }

            /// <summary>
            /// Appends the id and wakes all waiters; each woken waiter takes the head under the
            /// lock, so one request goes to only one caller.
            /// </summary>
            public void AddRequest(Guid requestId, ResourceRequest[] resources)
            {
                lock (_waiting) { _waiting.Add(requestId); Monitor.PulseAll(_waiting); }
            }

            public void RemoveRequest(Guid requestId)
            {
                lock (_waiting) _waiting.Remove(requestId);
            }

            /// <summary>
            /// The handler id is ignored: any handler gets the oldest waiting request.
            /// </summary>
            public IAsyncResult BeginSatisfyRequest(Guid requestHandlerId, TimeSpan timeoutInterval, AsyncCallback asyncCallback, object asyncState)
            {
                var satisfy = System.Threading.Tasks.Task.Factory.StartNew(state =>
                {
                    lock (_waiting)
                    {
                        // Waits at most once: a pulse or the timeout ends the wait, and a queue
                        // still empty afterwards yields null. For example, with a 1 s timeout and
                        // no request added, the result is null after about one second.
                        if (_waiting.Count == 0) Monitor.Wait(_waiting, timeoutInterval);
                        if (_waiting.Count == 0) return (Guid?)null;
                        var requestId = _waiting[0];
                        _waiting.RemoveAt(0);
                        return requestId;
                    }
                }, asyncState);
                // With a null callback no continuation is added; otherwise the callback receives
                // the finished task.
                if (asyncCallback != null) satisfy.ContinueWith(t => asyncCallback(t));
                return satisfy;
            }

            public Guid? EndSatisfyRequest(IAsyncResult asyncResult)
            {
                // The IAsyncResult must be the Task<Guid?> from BeginSatisfyRequest; Result blocks
                // until that task is done.
                return ((System.Threading.Tasks.Task<Guid?>)asyncResult).Result;
            }

            public bool DoRequestResourcesExist(Guid requestId) { return true; }

            public void PulseAll()
            {
                lock (_waiting) Monitor.PulseAll(_waiting);
            }
        }
    }
}
