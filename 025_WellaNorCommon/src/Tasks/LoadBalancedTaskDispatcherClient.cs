/*
 * Presents several remote task dispatchers as one ITaskDispatcher, keeping a single registration
 * with whichever remote accepted it and trying the others when calls fail. Registering stores the
 * resources and a local id, then drops into a disconnected state whose background loop registers
 * with each remote in turn, retrying every ReconnectInterval until one accepts. Task fetches and
 * reports run as iterator-based asynchronous blocks on the timer service; an error disconnects the
 * client, which restarts that loop and raises TaskDispatcherException. A small state object,
 * swapped under _lock, decides what registering and unregistering do, and each swap completes any
 * pending connection waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WellaNor.Common.Tasks
{
	public class LoadBalancedTaskDispatcherClient : ITaskDispatcher, IDisposable
	{
		private readonly ITimerService _timerService;

		/// <summary>
		/// The dispatcher array is copied, so later changes to the caller's array do not change
		/// which remotes are tried. The client starts unregistered and contacts no remote until
		/// RegisterAgent is called.
		/// </summary>
		public LoadBalancedTaskDispatcherClient(ITimerService timerService, params ITaskDispatcherClient[] remoteTaskDispatchers)
		{
			_state = new UnregisteredState(this);
			_remoteTaskDispatchers = new List<ITaskDispatcherClient>(remoteTaskDispatchers).ToArray();
			_timerService = timerService;
		}

		/// <summary>
		/// How quickly to attempt to reconnect after connection problems or bad registration
		/// </summary>
		public TimeSpan ReconnectInterval
		{
			get { return _reconnectInterval; }
			set { _reconnectInterval = value; }
		}

		/// <summary>
		/// Builds one TaskDispatcherClient per URL, all sharing the same endpoint configuration
		/// name and kept in the order given; that order only matters when ScrambleOrder is off.
		/// </summary>
		public static LoadBalancedTaskDispatcherClient CreateFromWcfUrlList(ITimerService timerService, string endpointConfigurationName, params string[] endpointUrls)
		{
			var remoteTaskDispatchers = new List<ITaskDispatcherClient>();

			foreach (var endpointUrl in endpointUrls)
			{
				var remoteTaskDispatcher = new TaskDispatcherClient(endpointConfigurationName, endpointUrl);
				remoteTaskDispatchers.Add(remoteTaskDispatcher);
			}

			return new LoadBalancedTaskDispatcherClient(timerService, remoteTaskDispatchers.ToArray());
		}

		#region ITaskDispatcher Members

		public Guid RegisterAgent(Resource[] resources)
		{
			// Only the unregistered state accepts this; it returns a locally generated id rather
			// than one from a remote, and starts the background connect loop.
			lock (_lock) { return _state.RegisterAgent(resources); }
		}

		public void UnregisterAgent(Guid agentId)
		{
			// The argument is not forwarded: the state receives the remote agent id from the last
			// successful connect, which is Guid.Empty while disconnected.
			lock (_lock) { _state.UnregisterAgent(_remoteAgentId); }
		}

		private void HandleException(Exception e)
		{
			try
			{
				// Handler exceptions are swallowed so that reporting an error cannot break the
				// disconnect path or the asynchronous block that called it.
				TaskDispatcherException.FireEvent(this, new ThreadExceptionEventArgs(e));
			}
			catch
			{
			}
		}

		public event EventHandler<ThreadExceptionEventArgs> TaskDispatcherException;

		public IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, object asyncState)
		{
			// The fetch is tried on each remote in turn; if all fail, the client disconnects and
			// the failure is reported through TaskDispatcherException instead of being rethrown by
			// this block.
			return _timerService.BeginExecute(DisconnectOnError(TryOnEachDispatcher((remoteTaskDispatcher, remoteAgentId) => GetTask(remoteTaskDispatcher, remoteAgentId))),
				asyncCallback, asyncState);
		}

		public ITask EndGetTask(IAsyncResult asyncResult)
		{
			return Asynchronous.EndExecute<ITask>(asyncResult);
		}

		private IEnumerable<IAsyncResult> GetTask(ITaskDispatcherClient remoteTaskDispatcher, Guid remoteAgentId)
		{
			// While not connected, one ReconnectInterval is waited first, giving the connect loop
			// a chance to finish; the request is sent afterwards whether or not it did.
			if (!CurrentState.IsConnected)
			{
				// wait for reconnect
				IAsyncResult asyncResult;
				yield return asyncResult = _timerService.BeginTimer(_timerService.UtcNow + ReconnectInterval, Asynchronous.Callback, Asynchronous.State);
				_timerService.EndTimer(asyncResult);
			}

			IAsyncResult asyncResult1;
			yield return asyncResult1 = remoteTaskDispatcher.BeginGetTask(remoteAgentId, Asynchronous.Callback, Asynchronous.State);
			// Setting Asynchronous.Result is how the fetched task travels up through
			// TryOnEachDispatcher and DisconnectOnError, which each copy it, to EndGetTask.
			Asynchronous.Result = remoteTaskDispatcher.EndGetTask(asyncResult1);
		}

		public void ReportRunningTasks(Guid agentId, Guid[] taskIds)
		{
			// Fire and forget: nothing is returned, and failures surface only as a disconnect plus
			// TaskDispatcherException.
			Asynchronous.ExecuteAsynchronously(_timerService,
				DisconnectOnError(TryOnEachDispatcher((remoteTaskDispatcher, remoteAgentId) => DoReportRunningTasks(remoteTaskDispatcher, remoteAgentId, taskIds))));
		}

		private IEnumerable<IAsyncResult> DoReportRunningTasks(ITaskDispatcherClient remoteTaskDispatcher, Guid remoteAgentId, Guid[] taskIds)
		{
			IAsyncResult asyncResult;
			yield return asyncResult = remoteTaskDispatcher.BeginReportRunningTasks(remoteAgentId, taskIds, Asynchronous.Callback, Asynchronous.State);
			remoteTaskDispatcher.EndReportRunningTasks(asyncResult);
		}

		public IAsyncResult BeginReportTaskComplete(ITask task, Exception exception, AsyncCallback asyncCallback, object asyncState)
		{
			// Unlike fetching, completion reports are retried: if every remote fails, the client
			// disconnects and the report is tried again after each ReconnectInterval for as long
			// as the client stays disconnected. The remote agent id is not used by this report.
			return _timerService.BeginExecute(
				RetryAtLeastOnceOnEveryRemoteTaskDispatcher((remoteTaskDispatcher, remoteAgentId) => DoReportTaskComplete(remoteTaskDispatcher, task, exception)), asyncCallback,
				asyncState);
		}

		public void EndReportTaskComplete(IAsyncResult asyncResult)
		{
			Asynchronous.EndExecute(asyncResult);
		}

		private IEnumerable<IAsyncResult> DoReportTaskComplete(ITaskDispatcherClient remoteTaskDispatcher, ITask task, Exception exception)
		{
			IAsyncResult asyncResult;
			yield return asyncResult = remoteTaskDispatcher.BeginReportTaskComplete(task, exception, Asynchronous.Callback, Asynchronous.State);
			remoteTaskDispatcher.EndReportTaskComplete(asyncResult);
		}

		private bool DisconnectOnError(Action action)
		{
			return DisconnectOnError(action, HandleException);
		}

		private bool DisconnectOnError(Action action, Action<Exception> errorAction)
		{
			lock (_lock)
			{
				try
				{
					action();
					return true;
				}
				catch (Exception e)
				{
					Disconnect();
					errorAction(e);
					return false;
				}
			}
		}

		public bool ScrambleOrder
		{
			get { return _scrambleOrder; }
			set { _scrambleOrder = value; }
		}
		#endregion

		private ITaskDispatcherClient[] GetRemoteTaskDispatchers()
		{
			// With scrambling off, every call tries remotes in constructor order, so the first
			// remote takes all the load while it works.
			if (!ScrambleOrder) return _remoteTaskDispatchers;

			// Each remote is keyed by a fresh random Guid and the keys are sorted, giving a new
			// random permutation on every call; with remotes A, B, C the order might be C, A, B
			// once and B, C, A the next time.
			var scrambledResultOrder = new SortedDictionary<Guid, ITaskDispatcherClient>(
				_remoteTaskDispatchers.ToDictionary(remoteTaskDispatcher => Guid.NewGuid()));

			return scrambledResultOrder.Values.ToArray();
		}

		/// <summary>
		/// Runs the block as a child and turns a failure at start or at completion into a
		/// disconnect plus an event; the child's result is passed up only on success.
		/// </summary>
		private IEnumerable<IAsyncResult> DisconnectOnError(IEnumerable<IAsyncResult> asynchronousCodeBlock)
		{
			IAsyncResult asyncResult;
			try
			{
				asyncResult = _timerService.BeginExecute(asynchronousCodeBlock, Asynchronous.Callback, Asynchronous.State);
			}
			catch (Exception e)
			{
				Disconnect();
				HandleException(e);
				yield break;
			}
			yield return asyncResult;

			try
			{
				Asynchronous.Result = Asynchronous.EndExecute(asyncResult);
			}
			catch (Exception e)
			{
				Disconnect();
				HandleException(e);
			}
		}

		/// <summary>
		/// Tries the block on each remote, all with the same current remote agent id, stopping at
		/// the first success. With remotes A, B, C where A fails to start and B fails on
		/// completion, C's result is used; if C also fails, C's exception is the one rethrown.
		/// </summary>
		private IEnumerable<IAsyncResult> TryOnEachDispatcher(Func<ITaskDispatcherClient, Guid, IEnumerable<IAsyncResult>> actionToRetry)
		{
			Exception exception = null;

			foreach (var remoteTaskDispatcher in GetRemoteTaskDispatchers())
			{
				var asynchronousCodeBlock = actionToRetry(remoteTaskDispatcher, _remoteAgentId);
				IAsyncResult asyncResult;
				try
				{
					asyncResult = _timerService.BeginExecute(asynchronousCodeBlock, Asynchronous.Callback, Asynchronous.State);
				}
				catch (Exception e)
				{
					exception = e;
					continue;
				}
				yield return asyncResult;
				try
				{
					Asynchronous.Result = Asynchronous.EndExecute(asyncResult);
				}
				catch (Exception e)
				{
					exception = e;
					continue;
				}
				yield break;
			}

			AsyncResult.RethrowException(exception);
		}

		private IEnumerable<IAsyncResult> RetryAtLeastOnceOnEveryRemoteTaskDispatcher(Func<ITaskDispatcherClient, Guid, IEnumerable<IAsyncResult>> actionToRetry)
		{
			var first = true;

			// The first pass always runs; later passes run only while the state is Disconnected,
			// the one state wanting a connection, so the loop ends once connected, unregistered or
			// disposed.
			while (first || CurrentState.WantToBeConnected)
			{
				// Try to connect
				var oldFirst = first;
				first = false;

				// Passes after the first wait one ReconnectInterval, 30 seconds by default, so
				// failed passes are spaced apart.
				if (!oldFirst)
				{
					IAsyncResult asyncResult1;
					yield return asyncResult1 = _timerService.BeginTimer(_timerService.UtcNow + ReconnectInterval, Asynchronous.Callback, Asynchronous.State);
					_timerService.EndTimer(asyncResult1);
				}

				IAsyncResult asyncResult2 = null;
				// A failure starting or finishing the pass disconnects the client and raises the
				// event, which also moves a connected client to Disconnected so the loop keeps
				// going; both continue and a false result lead back to the while check.
				if (!DisconnectOnError(() => asyncResult2 = _timerService.BeginExecute(TryOnEachDispatcher(actionToRetry), Asynchronous.Callback, Asynchronous.State))) continue;
				yield return asyncResult2;
				if (DisconnectOnError(() => Asynchronous.Result = Asynchronous.EndExecute(asyncResult2))) break;
			}
		}

		private void Disconnect()
		{
			lock (_lock)
			{
				_remoteTaskDispatcher = null;
				// The fields are cleared before the state check, so even an already disconnected
				// or disposed client loses its remote dispatcher and agent id here.
				_remoteAgentId = Guid.Empty;

				// Return early so that repeated errors while already disconnected do not start a
				// second reconnect loop, and so that a disposed client stays disposed.
				if (CurrentState is DisconnectedState || CurrentState is DisposedState) return;

				// Only the first error after a connect or registration reaches this point, so a
				// single background connect loop runs at a time.
				CurrentState = new DisconnectedState(this);
				_timerService.ExecuteAsynchronously(RetryAtLeastOnceOnEveryRemoteTaskDispatcher((remoteTaskDispatcher, remoteAgentId) => TryToConnect(remoteTaskDispatcher)));
			}
		}

		private IEnumerable<IAsyncResult> TryToConnect(ITaskDispatcherClient remoteTaskDispatcher)
		{
			IAsyncResult asyncResult;
			// Uses the resources saved by RegisterAgent; if registering throws, Connect is skipped
			// and TryOnEachDispatcher moves on to the next remote.
			yield return asyncResult = remoteTaskDispatcher.BeginRegisterAgent(_resources, Asynchronous.Callback, Asynchronous.State);
			var remoteAgentId = remoteTaskDispatcher.EndRegisterAgent(asyncResult);
			Connect(remoteTaskDispatcher, remoteAgentId);
		}

		private void Connect(ITaskDispatcherClient remoteTaskDispatcher, Guid remoteAgentId)
		{
			lock (_lock)
			{
				_remoteTaskDispatcher = remoteTaskDispatcher;
				_remoteAgentId = remoteAgentId;
				// The state change ends the reconnect loop and releases everyone waiting for a
				// connection.
				CurrentState = new ConnectedState(this);
			}
		}

		public IAsyncResult BeginWaitForConnection(AsyncCallback asyncCallback, object asyncState)
		{
			lock (_lock)
			{
				var asyncResult = new WaitForConnectionAsyncResult(asyncCallback, asyncState);

				// Already connected means the wait completes at once; otherwise it completes on
				// the next state change of any kind, not only a connect.
				if (CurrentState.IsConnected) asyncResult.CompleteAsynchronously(_timerService);
				_waitForConnectionAsyncResults.Add(asyncResult);

				return asyncResult;
			}
		}

		public void EndWaitForConnection(IAsyncResult asyncResult, out ITaskDispatcherClient remoteTaskDispatcher, out Guid remoteAgentId)
		{
			((WaitForConnectionAsyncResult) asyncResult).WaitForResultAndCheckForException();

			lock (_lock)
			{
				// Read after the wait, so the values reflect the state at that moment; after a
				// disconnect they are null and Guid.Empty, because Disconnect clears them before
				// changing state.
				remoteTaskDispatcher = _remoteTaskDispatcher;
				remoteAgentId = _remoteAgentId;
			}
		}

		private void PulseAllWaitForConnectionCalls()
		{
			List<WaitForConnectionAsyncResult> thoseWaiting;

			lock (_lock)
			{
				// The pending list is replaced, so waiters added later wait for the next state
				// change rather than this one.
				thoseWaiting = _waitForConnectionAsyncResults;
				_waitForConnectionAsyncResults = new List<WaitForConnectionAsyncResult>();
				foreach (var waitingAsyncResult in thoseWaiting) waitingAsyncResult.CompleteAsynchronously(_timerService);
			}
		}

		/// <summary>
		/// Re-exposes completion and waiting from AsyncResult under the same names so the outer
		/// class can call them.
		/// </summary>
		private class WaitForConnectionAsyncResult : AsyncResult
		{
			public WaitForConnectionAsyncResult(AsyncCallback asyncCallback, object asyncState) : base(asyncCallback, asyncState) {}

			public new void CompleteAsynchronously(IThreadPool threadPool)
			{
				base.CompleteAsynchronously(threadPool);
			}

			public new void WaitForResultAndCheckForException()
			{
				base.WaitForResultAndCheckForException();
			}
		}

		/// <summary>
		/// Each state decides whether retry loops keep running, whether fetches wait first, and
		/// what registering and unregistering do; by default registering throws
		/// InvalidOperationException, so only the unregistered state can register.
		/// </summary>
		private abstract class State
		{
			protected readonly LoadBalancedTaskDispatcherClient TaskDispatcherClient;

			protected State(LoadBalancedTaskDispatcherClient taskDispatcherClient)
			{
				TaskDispatcherClient = taskDispatcherClient;
			}

			public abstract bool WantToBeConnected { get; }
			public abstract bool IsConnected { get; }

			public virtual Guid RegisterAgent(Resource[] resources)
			{
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Clears the local id and resources and returns to Unregistered, which also stops a
			/// running reconnect loop at its next check.
			/// </summary>
			public virtual void UnregisterAgent(Guid agentId)
			{
				TaskDispatcherClient._localAgentId = Guid.Empty;
				TaskDispatcherClient._resources = null;
				TaskDispatcherClient.CurrentState = new UnregisteredState(TaskDispatcherClient);
			}
		}

		private class UnregisteredState : State
		{
			public UnregisteredState(LoadBalancedTaskDispatcherClient taskDispatcherClient) : base(taskDispatcherClient)
			{
			}

			public override Guid RegisterAgent(Resource[] resources)
			{
				try
				{
					TaskDispatcherClient._localAgentId = Guid.NewGuid();
					TaskDispatcherClient._resources = resources;
					return TaskDispatcherClient._localAgentId;
				}
				finally
				{
					// Runs after the id and resources are stored, moving to Disconnected and
					// starting the connect loop; the caller gets the local id without waiting for
					// any remote.
					TaskDispatcherClient.Disconnect();
				}
			}

			public override bool WantToBeConnected
			{
				get { return false; }
			}

			public override bool IsConnected
			{
				get { return false; }
			}
		}

		/// <summary>
		/// The only state whose WantToBeConnected is true, so it alone keeps the retry loops going.
		/// </summary>
		private class DisconnectedState : State
		{
			public DisconnectedState(LoadBalancedTaskDispatcherClient taskDispatcherClient) : base(taskDispatcherClient)
			{
			}

			public override bool WantToBeConnected
			{
				get { return true; }
			}

			public override bool IsConnected
			{
				get { return false; }
			}
		}

		private class ConnectedState : State
		{
			public ConnectedState(LoadBalancedTaskDispatcherClient taskDispatcherClient) : base(taskDispatcherClient)
			{
			}

			public override bool WantToBeConnected
			{
				get { return false; }
			}

			public override bool IsConnected
			{
				get { return true; }
			}

			public override void UnregisterAgent(Guid agentId)
			{
				try
				{
					// The remote is told first with errors ignored, so local unregistration
					// proceeds even when that remote is unreachable.
					TaskDispatcherClient._remoteTaskDispatcher.UnregisterAgent(agentId);
				}
				catch
				{
				}

				base.UnregisterAgent(agentId);
			}
		}

		/// <summary>
		/// Registration calls throw ObjectDisposedException, both retry loops stop at their next
		/// check, and Disconnect returns early here so no new connect loop starts.
		/// </summary>
		private class DisposedState : State
		{
			public DisposedState(LoadBalancedTaskDispatcherClient taskDispatcherClient) : base(taskDispatcherClient)
			{
			}

			public override bool WantToBeConnected
			{
				get { return false; }
			}

			public override bool IsConnected
			{
				get { return false; }
			}

			public override Guid RegisterAgent(Resource[] resources)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}

			public override void UnregisterAgent(Guid agentId)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
		}

		/// <summary>
		/// Guards the state, the connection fields and the waiter list; Monitor locks are
		/// reentrant, which the nested locking from Disconnect, Connect and the state setter relies
		/// on.
		/// </summary>
		private readonly object _lock = new object();

		private ITaskDispatcherClient[] _remoteTaskDispatchers;
		/// <summary>
		/// The remote that accepted the last registration, paired with the id it returned below;
		/// both are cleared on disconnect.
		/// </summary>
		private ITaskDispatcherClient _remoteTaskDispatcher;
		private Guid _remoteAgentId;
		private TimeSpan _reconnectInterval = TimeSpan.FromSeconds(30);
		private Resource[] _resources;
		private Guid _localAgentId;
		private State _state;
		private bool _scrambleOrder = true;
		private List<WaitForConnectionAsyncResult> _waitForConnectionAsyncResults = new List<WaitForConnectionAsyncResult>();

		private State CurrentState
		{
			get { return _state; }
			// Every assignment, even to the same kind of state, completes all pending connection
			// waits.
			set
			{
				_state = value;
				PulseAllWaitForConnectionCalls();
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Only switches the state, which also releases pending connection waits; the remote
		/// dispatchers are left as they are.
		/// </summary>
		public void Dispose()
		{
			CurrentState = new DisposedState(this);
		}

		#endregion
	}
}
