using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel.Web;
using System.Transactions;
using System.Web;
using WellaNor.Common.Base;
using WellaNor.Common.Entity;
using WellaNor.Common.Tracking;
using WellaNor.Common.Utils;

namespace WellaNor.Repository.Runtime.RepositoryModel
{
	public static class RepositoryModelOperations
	{
		private const int FixedCurrentActiveOrchestratorId = 1;

		/// <summary>
		///  This method imitates a Select For Update with No Wait method. It fetches workflow instances that are unclaimed and updates them
		///  to Claimed status.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[WebGet]
		public static void DEMClaimInstances(RepositoryModelEntities dataContext, int demId, Guid sessionId, int requiredCount, string workflowDefinitions)
		{
			// Every exception is logged and swallowed, including lock timeouts from contention, so
			// a failed claim is just an empty poll for the caller.
			try
			{
				List<WorkflowInstance> claimed;
				// RepeatableRead in a new transaction keeps the rows locked by
				// GetAvailableInstances until Complete, so two DEMs cannot claim the same
				// instance.
				using (
					var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
						new TransactionOptions { IsolationLevel = IsolationLevel.RepeatableRead }))
				{
					// First throws when the DEM id is unknown; the catch below then only logs, and
					// the caller gets no claims and no error.
					var dem = dataContext.DEMs.Include(x=>x.Skills).First(x => x.Id == demId);
					// A null or blank definition list means no definition filter; otherwise names
					// are split on commas as given, without trimming.
					claimed = ClaimInstances(dataContext, dem, sessionId, requiredCount, string.IsNullOrWhiteSpace(workflowDefinitions)? Enumerable.Empty<string>() : workflowDefinitions.Split(','));
					scope.Complete();
				}
				if(claimed.Count>0)
					Logs.WriteDebugFormatted("DEM Claim Instances: DEM Id: {0} Session Id: {1} Claimed instances: {2}", demId, sessionId, claimed.Count);
			}
			catch (Exception ex)
			{
				Logs.WriteErrorFormatted("DEM Claim Instances exception. DEM Id: {0} Session Id: {1} Message: {2}", demId, sessionId, ex.Message + (ex.InnerException != null ? "Inner Exception: " + ex.InnerException.Message : string.Empty));
			}
		}

		/// <summary>
		///  Call by a DEM at startup to unclaim instance that the DEM somehow still thinks it claims.
		/// </summary>
		[WebGet]
		public static bool DEMUnclaimAllInstances(RepositoryModelEntities dataContext, Guid sessionId, string resultText)
		{
			//Try unclaiming once
			if (TryUnclaimAllInstances(dataContext, sessionId, resultText, "RepositoryModelOperations.DEMUnclaimAllInstances: Error raised when unclaiming instances. Trying again. Error Message: {0}"))
				return true;

			//If try Unclaim failed; we need to refresh the context for entities as it now contains instances that may have been non-unique.
			//Then try once more and send an error.
			dataContext.Refresh(RefreshMode.StoreWins, dataContext.WorkflowInstances);
			// The second attempt runs after the refresh; its result is returned and there is no
			// further retry.
			return TryUnclaimAllInstances(dataContext, sessionId, resultText, "RepositoryModelOperations.DEMUnclaimAllInstances: Error raised when unclaiming instances. Error Message: {0}");
		}

		/// <summary>
		/// This method does the following:
		///     1.Writes a Successful History item based on historyResultId - ResultCode = 1
		///     2.Updates the WorkflowSchedule lastSuccessComputedDate and LastRun
		///     3.Deletes this Instance in all cases, in its own transaction
		/// </summary>
		[WebGet]
		public static bool DEMInstanceCompletedSuccess(RepositoryModelEntities dataContext, Guid sessionId, int instanceId, int historyResultId, string resultText)
		{
			var success = true;
			resultText = resultText.Truncate(250);
			try
			{
				using (
					var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
						new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
				{
					// WriteHistoryCompleted returns null when the history result is missing, and
					// the next line dereferences it, so a missing history row raises here and
					// leaves only the delete in finally.
					var hist = WriteHistoryCompleted(dataContext, historyResultId, 1, HttpUtility.UrlDecode(resultText), -1);

					// Only the definition named vSphereSnapshotInventory loads its arguments so
					// they can be copied into history.
					bool isInventoryWorkflow = !string.IsNullOrEmpty(hist.WorkflowHistoryInstance.WorkflowDefinitionName) && hist.WorkflowHistoryInstance.WorkflowDefinitionName == "vSphereSnapshotInventory";
					WorkflowInstance instance;
					if (isInventoryWorkflow == true)
					{
						instance = dataContext.WorkflowInstances.Include(i => i.WorkflowSchedule).Include(i => i.WorkflowInstanceArguments).FirstOrDefault(i => i.Id == instanceId);
					}
					else
					{
						instance = dataContext.WorkflowInstances.Include(i => i.WorkflowSchedule).FirstOrDefault(i => i.Id == instanceId);
					}
					if (instance != null)
					{
						if (instance.WorkflowSchedule != null)
						{
							// The schedule dates come from the claim time, not from completion
							// time. The link to the schedule is cleared so deleting the instance
							// afterwards does not touch the schedule row.
							instance.WorkflowSchedule.LastSuccessfulRunDatetime = instance.ClaimedDatetime;
							instance.WorkflowSchedule.LastRunDatetime = instance.ClaimedDatetime;
							instance.WorkflowSchedule = null;
						}

						//A special case for our special inventory workflow: the instance arguments are written into the history where they can be read via console or report
						if (isInventoryWorkflow == true)
						{
							WriteHistoryXamlAndArguments(dataContext, hist, instance, false);
						}

						dataContext.SaveChanges();
					}
					scope.Complete();
				}
			}
			finally
			{
				// The delete runs in finally, in its own transaction, so the instance is removed
				// even when the history write threw; the original exception still propagates after
				// the delete, and the return value is only reached when nothing threw.
				success = TryDeleteInstance(dataContext, instanceId, historyResultId, sessionId);
			}
			return success;
		}

		/// <summary>
		/// This method does the following:
		///     1.Writes a Failed History item based on historyResultId - ResultCode = 2
		///     2.Deletes this Instance in all cases, in its own transaction
		/// </summary>
		[WebGet]
		public static bool DEMInstanceCompletedFailed(RepositoryModelEntities dataContext, Guid sessionId, int instanceId, int historyResultId, string resultText, int exceptionLogItemId, bool copyWorkflowDef)
		{
			var success = true;
			resultText = resultText.Truncate(250);
			try
			{
				using (
					var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
						new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
				{
					var hist = WriteHistoryCompleted(dataContext, historyResultId, 2,
						HttpUtility.UrlDecode(resultText), exceptionLogItemId);
					bool isInventoryWorkflow = !string.IsNullOrEmpty(hist.WorkflowHistoryInstance.WorkflowDefinitionName) && hist.WorkflowHistoryInstance.WorkflowDefinitionName == "vSphereSnapshotInventory";
					//For some special workflow instances we want to kee a copy of our workflow definition (xaml) forever. However these instances get rescheduled and, after a while, they are replaced with a new workflow instance. The HistoryWorkflowInstance follows a single WorkflowInstance.
					//What this means is that if we copyWorkflowDef but don't actually copy it (see next if statement), we will be about to throw away our workflow definition because we just failed that instance
					//	OR
					//if we are working with our Inventory Workflow we need to write instance parameters into the history instance.
					//So we pull the workflow and arguments from the original instance.
					WorkflowInstance instance;
					if(copyWorkflowDef)
						instance = dataContext.WorkflowInstances.Include(i => i.WorkflowSchedule).
								Include(i => i.WorkflowDefinition).Include(i => i.WorkflowInstanceArguments).
								FirstOrDefault(i => i.Id == instanceId);
					else if (isInventoryWorkflow)
						instance = dataContext.WorkflowInstances.Include(i => i.WorkflowSchedule).
								Include(i => i.WorkflowInstanceArguments).
								FirstOrDefault(i => i.Id == instanceId);
					else
						instance = dataContext.WorkflowInstances.Include(i => i.WorkflowSchedule).
								FirstOrDefault(i => i.Id == instanceId);

					if (instance != null)
					{
						if (instance.WorkflowSchedule != null)
						{
							instance.WorkflowSchedule.LastRunDatetime = instance.ClaimedDatetime;
							instance.WorkflowSchedule = null;
						}
						// The XAML is copied only once per history instance; when it is already
						// present, only the inventory case writes arguments, so a copyWorkflowDef
						// call on a non-inventory instance with existing XAML adds nothing.
						if (copyWorkflowDef && string.IsNullOrEmpty(hist.WorkflowHistoryInstance.WorkflowDefinitionXAML))
						{
							WriteHistoryXamlAndArguments(dataContext, hist, instance, true);
						}
						else if(isInventoryWorkflow)
						{
							WriteHistoryXamlAndArguments(dataContext, hist, instance, false);
						}
						dataContext.SaveChanges();
					}
					scope.Complete();
				}
			}
			finally
			{
				// Same as the success path: the delete always runs, and success is only returned
				// when no exception escaped.
				success = TryDeleteInstance(dataContext, instanceId, historyResultId, sessionId);
			}
			return success;
		}

		[WebGet]
		public static bool DEMSetPingDate(RepositoryModelEntities dataContext, int demId, double minutesSinceLastCompletedWorkflow)
		{
			// The database clock is used so LastPing compares consistently across DEMs on
			// different machines.
			var utcNow = dataContext.CreateQuery<DateTime>("CurrentUtcDateTime() ").AsEnumerable().First();

			var success = false;
			using (
				var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
					new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
			{
				var dem = dataContext.DEMs.Where(d => d.Id == demId).FirstOrDefault();
				// An unknown DEM id returns false and the scope is disposed without committing.
				if (dem != null)
				{
					dem.LastPing = utcNow;
					dem.IsOnline = true;
					// Zero or negative minutes leaves LastCompletedWorkflowDatetime unchanged.
					// Example: 30 minutes at 12:00 stores 11:30.
					if (minutesSinceLastCompletedWorkflow > 0)
					{
						dem.LastCompletedWorkflowDatetime = utcNow.Subtract(TimeSpan.FromMinutes(minutesSinceLastCompletedWorkflow));
					}
					dataContext.SaveChanges();
					scope.Complete();
					success = true;
				}
			}
			return success;
		}

		[WebGet]
		public static bool CheckActiveOrchestrator(RepositoryModelEntities dataContext, int demId, bool forceSetStartTime, int assumeDEMOfflineSeconds)
		{
			var options = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
			var scope = new TransactionScope(TransactionScopeOption.RequiresNew, options);
			try
			{
				var lockActiveOrchestrator = dataContext.DEMActiveOrchestrators.Where(active => active.Id == FixedCurrentActiveOrchestratorId);
				var serverLock = new ServerLock<DEMActiveOrchestrator>(dataContext, lockActiveOrchestrator);
				// The lock on row 1 serializes concurrent elections; the scope is disposed in
				// finally, so every path that does not call Complete rolls back and releases it.
				serverLock.Execute();

				var activeOrchestrator = dataContext.DEMActiveOrchestrators.Include(o=>o.DEM).Where(active => active.Id == FixedCurrentActiveOrchestratorId).FirstOrDefault();
				var newActiveDem = dataContext.DEMs.Where(d => d.Id == demId).FirstOrDefault();
				if (newActiveDem == null)
				{
					Logs.WriteDebugFormatted("DemOrchestrator with demId {0} not found", demId);
					return false;
				}
				if (activeOrchestrator == null)
				{
					// The first DEM to call when no row exists becomes the active orchestrator.
					activeOrchestrator = new DEMActiveOrchestrator
					{
						Id = FixedCurrentActiveOrchestratorId,
						DEM = newActiveDem,
						StartedProcessingTasksDatetime = DateTime.UtcNow
					};
					dataContext.DEMActiveOrchestrators.AddObject(activeOrchestrator);
					dataContext.SaveChanges();
					scope.Complete();
					Logs.WriteInfoFormatted("DEM Orchestrator [{0}:{1}] is now set to active.", newActiveDem, newActiveDem.InstanceName);
					return true;
				}
				if (activeOrchestrator.DEM.Id == demId)
				{
					if (forceSetStartTime)
					{
						activeOrchestrator.StartedProcessingTasksDatetime = DateTime.UtcNow;
						dataContext.SaveChanges();
					}
					scope.Complete();
					return true;
				}
				// Takeover happens when the current DEM is marked offline or its last ping is
				// older than assumeDEMOfflineSeconds; a null LastPing counts as just pinged, so it
				// blocks takeover unless IsOnline is false. This compares DateTime.UtcNow on this
				// server with LastPing taken from the database clock.
				if (activeOrchestrator.DEM.IsOnline == false || DateTime.UtcNow.Subtract(activeOrchestrator.DEM.LastPing ?? DateTime.UtcNow) > new TimeSpan(0, 0, assumeDEMOfflineSeconds))
				{
					activeOrchestrator.DEM = newActiveDem;
					activeOrchestrator.StartedProcessingTasksDatetime = DateTime.UtcNow;
					dataContext.SaveChanges();
					scope.Complete();
					Logs.WriteInfoFormatted("DEM Orchestrator [{0}:{1}] is now set to active.", newActiveDem, newActiveDem.InstanceName);
					return true;
				}
			}
			finally
			{
				scope.Dispose();
			}
			// Reached when another DEM is active and considered alive; nothing is committed.
			return false;
		}

		private static WorkflowHistoryResult WriteHistoryCompleted(RepositoryModelEntities dataContext, int historyResultId, short resultCode, string resultText, int exceptionLogItemId)
		{
			var hist = dataContext.WorkflowHistoryResults.Include(i => i.WorkflowHistoryInstance).Where(i => i.Id == historyResultId).FirstOrDefault();
			if (hist == null)
			{
				Logs.WriteErrorFormatted("WriteHistoryCompleted failed to find WorkflowHistoryResultId: {0} : ResultCode : {1} : ResultText {2}", historyResultId, resultCode, resultText);
			}
			else
			{
				hist.CompletedDatetime = DateTime.UtcNow;
				hist.ResultCode = resultCode;
				hist.ResultText = HttpUtility.UrlDecode(resultText);
				// Zero or negative means no exception log item, so an existing link is kept.
				if (exceptionLogItemId > 0)
				{
					hist.TrackingLogItemId = exceptionLogItemId;
				}
				dataContext.SaveChanges();
			}
			return hist;
		}

		private static void WriteHistoryXamlAndArguments(RepositoryModelEntities dataContext, WorkflowHistoryResult hist, WorkflowInstance instance, bool writeXaml) {
			if (writeXaml)
				hist.WorkflowHistoryInstance.WorkflowDefinitionXAML = instance.WorkflowDefinition.XamlDefinition;
			
			// Arguments are appended, so calling this twice for one history instance duplicates
			// them.
			foreach (var wia in instance.WorkflowInstanceArguments)
			{
				var wha = new WorkflowHistoryArgument {Name = wia.Name, Value = wia.Value};
				dataContext.AddToWorkflowHistoryArguments(wha);
				hist.WorkflowHistoryInstance.WorkflowHistoryArguments.Add(wha);
			}
			dataContext.SaveChanges();
		}

		private static bool TryUnclaimAllInstances(RepositoryModelEntities dataContext, Guid sessionId, string resultText, string errorMessage)
		{
			try
			{
				using (
					var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
						new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
				{
					// Only instances still Claimed by this session are reset; the state 3 written
					// below takes them out of that set, so a repeat call finds nothing new.
					var claimedInstances = dataContext.WorkflowInstances.Include("WorkflowHistoryResult").Include("WorkflowSchedule").
											Where(i => i.ExecutionState == (int)WorkflowExecutionState.Claimed && i.DEMSessionId == sessionId).ToList();

					foreach (var instance in claimedInstances)
					{
						var hr = instance.WorkflowHistoryResult;

						hr.CompletedDatetime = DateTime.UtcNow;
						// Each claimed instance must have a history result, otherwise setting
						// these fields throws and the whole unclaim rolls back.
						hr.ResultCode = 3; //3 means left incomplete at end of DEM's session
						hr.ResultText = resultText;

						instance.DEM = null;
						instance.WorkflowSchedule = null;
						instance.ClaimedDatetime = null;
						instance.WorkflowHistoryResult = null;
						instance.DEMSessionId = null;
						// The instance is detached from DEM, schedule and history so it can be
						// claimed again later.
						instance.ExecutionState = 3;
					}
					dataContext.SaveChanges();
					scope.Complete();
					return true;
				}
			}
			catch (Exception ex)
			{
				// Failures are logged at debug level only; the caller decides whether to retry.
				Logs.WriteDebugFormatted(errorMessage, ex.Message + (ex.InnerException != null ? "Inner Exception: " + ex.InnerException.Message : string.Empty));
				return false;
			}
		}

		private static bool TryDeleteInstance(RepositoryModelEntities dataContext, int instanceId, int historyResultId, Guid sessionId)
		{
			using (
			var scope = new TransactionScope(TransactionScopeOption.RequiresNew,
				new TransactionOptions {IsolationLevel = IsolationLevel.ReadCommitted}))
			{
				try
				{
					WorkflowInstance instance = null;
					// An empty session id matches only instances without a session, and the
					// history result id must also match, so a stale report cannot delete an
					// instance claimed again by another session.
					if (sessionId != Guid.Empty)
					{
						instance =
						dataContext.WorkflowInstances.Where(
							i => i.Id == instanceId && i.DEMSessionId == sessionId && i.WorkflowHistoryResult.Id == historyResultId).FirstOrDefault();
					}
					else
					{
						instance =
						dataContext.WorkflowInstances.Where(
							i => i.Id == instanceId && i.DEMSessionId == null && i.WorkflowHistoryResult.Id == historyResultId).FirstOrDefault();
					}
					if (instance != null)
					{
						dataContext.DeleteObject(instance);
						dataContext.SaveChanges();
					}
					else
					{
						// A missing instance still counts as success, so a repeated completion
						// report returns true.
						Logs.WriteDebugFormatted("RepositoryModelOperations.TryDeleteInstance:  Workflow Instance for this DEM not found in database. InstanceId: {0}  SessionId: {1} HistoryResultId: {2}", instanceId, sessionId, historyResultId);
					}
					scope.Complete();
					return true;
				}
				catch (Exception ex)
				{
					Logs.WriteDebugFormatted("RepositoryModelOperations.TryDeleteInstance: Update exception raised while deleting an instance. InstanceId: {0}  Error Message: {1}", instanceId, ex.Message + (ex.InnerException != null ? "Inner Exception: " + ex.InnerException.Message : string.Empty));
					return false;
				}
			}
		}

		/// <summary>
		/// Marks the instances available to the DEM as claimed by it and its session and records the claim in their history results.
		/// </summary>
		private static List<WorkflowInstance> ClaimInstances(RepositoryModelEntities dataContext, DEM dem, Guid sessionId, int requiredCount, IEnumerable<string> workflowDefinitions)
		{
			var claimed = new List<WorkflowInstance>();
			// All instances claimed in one call share one timestamp, which later becomes the
			// schedule's LastRunDatetime on completion.
			var claimTime = DateTime.UtcNow;
			var availableInstances = GetAvailableInstances(dataContext, dem.Skills.ToList(), requiredCount, workflowDefinitions);
			if (availableInstances.Count() > 0)
			{
				foreach (var instance in availableInstances)
				{
					instance.ClaimedDatetime = claimTime;
					instance.ExecutionState = (int)WorkflowExecutionState.Claimed;
					instance.DEM = dem;
					instance.DEMSessionId = sessionId;

					// Every unclaimed instance is expected to carry a WorkflowHistoryResult; the
					// claim time, DEM id and name are copied there so history reflects who ran it.
					instance.WorkflowHistoryResult.ClaimedDatetime = claimTime;
					instance.WorkflowHistoryResult.DEMId = dem.Id;
					instance.WorkflowHistoryResult.DEMName = dem.FriendlyName;
					claimed.Add(instance);
					// Each claim is saved inside the caller's RepeatableRead scope, so nothing is
					// visible to other sessions until that scope completes; any failure rolls back
					// every claim of this call.
					dataContext.SaveChanges();
				}
			}
			return claimed;
		}


		/// <summary>
		/// Locks the unclaimed instances and returns, oldest first, at most the given amount of them that either require no skills
		/// or whose instance and workflow definition skills are all held by the DEM.
		/// </summary>
		private static List<WorkflowInstance> GetAvailableInstances(RepositoryModelEntities dataContext, List<Skill> demSkills, int amount, IEnumerable<string> workflowDefinitions)
		{
			// Only ExecutionState 1 instances are locked and claimed; the lock query projects each
			// row to a constant because only the row lock matters, not the data returned.
			var q = dataContext.WorkflowInstances.Where(wi => wi.ExecutionState == 1);
			var query = q.Select(wi => 1);
			var serverLock = new ServerLock<WorkflowInstance>(dataContext, query);
			serverLock.Execute();
			
			IQueryable<WorkflowInstance> instances = dataContext.WorkflowInstances.Include(i => i.WorkflowDefinition.Skills).Include(i => i.Skills).Include(i => i.WorkflowHistoryResult)
				.Where(i => i.ExecutionState == 1);

			//Filter by WorkflowDefinition
			if (workflowDefinitions.Any())
			{
				var defs = workflowDefinitions.ToArray();
				instances = instances.Where(i => defs.Contains(i.WorkflowDefinition.Name));
			}
			//Pull all instances into memory for further processing to determine which instances this DEM can claim
			var instanceRS = instances.ToList();

			var queue = new List<WorkflowInstance>();
			foreach (var i in instanceRS)
			{
				// An instance is claimable when neither it nor its definition requires any skill,
				// or when every skill in the union of both sets is held by the DEM. Example:
				// instance needs {A}, definition needs {B}, DEM has {A,B,C}: union has 2 items,
				// intersection has 2, so it qualifies; a DEM with only {A} gets an intersection of
				// 1 and is skipped.
				var instanceCount = i.Skills.Count == 0 && i.WorkflowDefinition.Skills.Count == 0;
				var unionCoreColls = i.Skills.Union(i.WorkflowDefinition.Skills).ToList();
				var intersect = unionCoreColls.Intersect(demSkills);
				var selection = intersect.Count() == unionCoreColls.Count;
				if (instanceCount || selection)
				{
					queue.Add(i);
				}
			}

			// Ordering and Take run in memory after the skill filter, so requiredCount limits only
			// the final list; all matching unclaimed rows are still loaded. A requiredCount of
			// zero or less yields an empty list.
			return queue.OrderBy(x => x.CreatedDatetime).Take(amount).ToList();
		}
	}
}
