/*
 * Runs tasks on a worker. On start it registers its resources with the dispatcher, receives an
 * agent id, shares that id with the fetcher and the running-task reporter, and starts both. Each
 * task the fetcher delivers is kept in _runningTasks while it executes, then moved to
 * _completedTasks while its completion is reported to the dispatcher. When the report ends, the
 * task is dropped from the reporter and disposed. All of this bookkeeping happens under SyncRoot,
 * and removals pulse the monitor so that StopImpl, after interrupting running tasks, can wait
 * until both dictionaries are empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace WellaNor.Common.Tasks
{
	public class TaskExecutionAgent : BaseTaskService, ITaskExecutionAgent
	{
		private readonly ITaskDispatcher _taskDispatcher;
		private readonly ITaskFetcher _taskFetcher;
		private readonly IRunningTaskReporter _runningTaskReporter;
		private Guid _agentId;
		/// <summary>
		/// Maps each task to its BeginExecute result. The value stays null from when the task is
		/// added until BeginExecute returns.
		/// </summary>
		private readonly Dictionary<ITask, IAsyncResult> _runningTasks = new Dictionary<ITask, IAsyncResult>();
		/// <summary>
		/// Holds tasks whose completion report is in flight, mapped to the dispatcher's
		/// IAsyncResult, which stays null until BeginReportTaskComplete returns.
		/// </summary>
		private readonly Dictionary<ITask, IAsyncResult> _completedTasks = new Dictionary<ITask, IAsyncResult>();
		/// <summary>
		/// Only StartImpl reads this list, sending it once to RegisterAgent, so resources added
		/// after starting are not registered.
		/// </summary>
		private readonly List<Resource> _resources = new List<Resource>();
		/// <summary>
		/// Handed to every task's BeginExecute; AddService fills it.
		/// </summary>
		private readonly ServiceContainer _serviceContainer = new ServiceContainer();
		
		#region Constructors

		public TaskExecutionAgent(ITaskDispatcher taskDispatcher)
			: this(
				taskDispatcher,
				new TaskFetcher(taskDispatcher, TimerService.Default),
				new RunningTaskReporter(taskDispatcher, TimerService.Default))
		{
		}

		public TaskExecutionAgent(ITaskDispatcher taskDispatcher, ITaskFetcher taskFetcher, IRunningTaskReporter runningTaskReporter)
		{
			_taskDispatcher = taskDispatcher;
			_taskFetcher = taskFetcher;
			_taskFetcher.TaskAvailable += ExecuteTask;
			_runningTaskReporter = runningTaskReporter;
		}

		#endregion

		#region Private Properties

		public ITaskFetcher TaskFetcher
		{
			get { return _taskFetcher; }
		}
		
		/// <summary>
		/// Private agent Id bookkeeping
		/// </summary>
		private Guid AgentId
		{
			get { return _agentId; }
			// Setting the id also pushes it to the fetcher and the reporter, so fetches and
			// heartbeats are made under this agent.
			set
			{
				_agentId = value;
				_taskFetcher.AgentId = value;
				_runningTaskReporter.AgentId = value;
			}
		}

		#endregion
		
		#region Start/Stop implementation
		
		protected override void StartImpl()
		{
			AgentId = _taskDispatcher.RegisterAgent(_resources.ToArray());

			_runningTaskReporter.Start();
			_taskFetcher.Start();
		}

		/// <summary>
		/// Fetching and heartbeats stop before unregistering, so no new task arrives while running
		/// tasks are interrupted and awaited.
		/// </summary>
		protected override void StopImpl()
		{
			_taskFetcher.Stop();
			_runningTaskReporter.Stop();

			_taskDispatcher.UnregisterAgent(_agentId);

			InterruptAllRunningTasks();
			
			WaitForAllTasksToComplete();
		}

		private void WaitForAllTasksToComplete()
		{
			// Monitor.Wait releases SyncRoot while waiting, which lets callbacks remove entries
			// and pulse; the loop then rechecks both counts.
			lock (SyncRoot)
				while (_completedTasks.Count > 0 || _runningTasks.Count > 0)
					System.Threading.Monitor.Wait(SyncRoot);
		}

		private void InterruptAllRunningTasks()
		{
			KeyValuePair<ITask, IAsyncResult>[] runningTasks;
			lock (SyncRoot)
				runningTasks = _runningTasks.ToArray();
			foreach (var runningTaskKeyValuePair in runningTasks)
				InterruptTask(runningTaskKeyValuePair.Key, runningTaskKeyValuePair.Value);
		}

		private void InterruptTask(ITask task, IAsyncResult beginExecuteAsyncResult)
		{
			lock (SyncRoot)
			{
				try
				{
					task.Interrupt(beginExecuteAsyncResult);
				}
				catch (Exception exception)
				{
					// An Interrupt that throws is treated as the task finishing with that
					// exception, so the task leaves the running set and its completion is
					// reported.
					_runningTasks.Remove(task);

					System.Threading.Monitor.Pulse(SyncRoot);

					BeginReportTaskComplete(task, exception);
				}
			}
		}
		
		#endregion

		#region Managing resources

		public void AddResource(Resource resource)
		{
			_resources.Add(resource);
		}

		#endregion
		
		#region Managing services

		public void AddService(Type serviceType, object serviceImplementation)
		{
			_serviceContainer.AddService(serviceType, serviceImplementation);
		}
		
		#endregion

		#region Executing tasks

		private void ExecuteTask(object sender, TaskEventArgs taskEventArgs)
		{
			var task = taskEventArgs.Task;

			lock (SyncRoot)
			{
				_runningTaskReporter.AddTaskId(task.Id);

				// Adding the task before BeginExecute lets a callback that runs synchronously find
				// the task and report it.
				_runningTasks[task] = null;
			}
			
			try
			{
				var result = task.BeginExecute(_serviceContainer, EndExecuteTask, task);

				lock (SyncRoot)
				{
					// The callback may already have removed the task, so the result is stored only
					// if the task is still running, which keeps a finished task from being
					// re-added.
					if (_runningTasks.ContainsKey(task))
						_runningTasks[task] = result;
				}
			}
			catch (Exception exception)
			{
				// A BeginExecute that throws counts as completion with that exception.
				lock (SyncRoot)
					_runningTasks.Remove(task);

				BeginReportTaskComplete(task, exception);
			}
		}

		private void EndExecuteTask(IAsyncResult asyncResult)
		{
			lock (SyncRoot)
			{
				var task = (ITask) asyncResult.AsyncState;

				Exception taskException = null;
				try
				{
					task.EndExecute(asyncResult);
				}
				catch (Exception exception)
				{
					taskException = exception;
				}

				// Remove returns false if InterruptTask already took the task out, which prevents
				// a second completion report.
				if (_runningTasks.Remove(task))
					BeginReportTaskComplete(task, taskException);

				System.Threading.Monitor.Pulse(SyncRoot);
			}
		}
		#endregion

		#region Reporting task completion

		private void BeginReportTaskComplete(ITask task, Exception exception)
		{
			IAsyncResult result;
			lock (SyncRoot)
			{
				// The entry is added before calling the dispatcher, so WaitForAllTasksToComplete
				// keeps waiting until the report ends.
				_completedTasks[task] = null;

				try
				{
					result = _taskDispatcher.BeginReportTaskComplete(task, exception, EndReportTaskComplete, task);
				}
				catch (Exception)
				{
					// On failure the entry is dropped and waiters are woken, so StopImpl does not
					// wait for it forever.
					_completedTasks.Remove(task);
					System.Threading.Monitor.Pulse(SyncRoot);
					return;
				}

				// If EndReportTaskComplete already ran and removed the entry, the check keeps it
				// from being re-added with its result.
				if (_completedTasks.ContainsKey(task))
					_completedTasks[task] = result;
			}
		}

		/// <summary>
		/// Ends a completion report: it removes the task from _completedTasks, wakes waiters, ends
		/// the dispatcher call, stops reporting the task id as running, and disposes the task.
		/// </summary>
		private void EndReportTaskComplete(IAsyncResult asyncResult)
		{
			lock (SyncRoot)
			{
				var task = (ITask) asyncResult.AsyncState;
			
				_completedTasks.Remove(task);
			
				System.Threading.Monitor.Pulse(SyncRoot);
			
				_taskDispatcher.EndReportTaskComplete(asyncResult);

				_runningTaskReporter.RemoveTaskId(task.Id);
				task.Dispose();
			}
		}

		#endregion
	}
}
