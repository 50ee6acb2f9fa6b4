/*
 * Runs vSphere requests that start a task and poll it until it finishes. ExecuteImpl picks the
 * path by taskType. CloneVM and CreateVM go through VSphereSdrsHelper.ExecuteWithRetry with
 * timeouts from CommonSettings, and any other type waits up to 60 minutes. The derived class
 * starts the task in ExecuteTask, and a non-null outcome is handed to PostTask.
 */
using System;
using System.Diagnostics;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
    using Evteto.VSphereInterface;

    using System.Threading;

    using WellaNor.Vrm.Agent.Common.Configuration;

    internal abstract class VSphereTaskRequest<TRequestData>
        : VSphereActionRequest<TRequestData>
        where TRequestData : ActionRequestData<VSphereVirtualMachine>
    {
        #region Fields (1)

        /// <summary>
        /// Read by ExecuteImpl and WaitForTaskToComplete. Only "CloneVM" and "CreateVM" change
        /// behaviour; null, empty or other values take the generic path.
        /// </summary>
        protected string taskType;

        #endregion Fields

        #region Abstract methods (1)

        /// <summary>
        /// Executes the oroigin task
        /// </summary>
        /// <remarks>
        /// Not all requests need to invoke tasks and not all tasks should always wait for
        /// them to finish. For example PowerOn. In this case implement ExecuteImpl in the
        /// derived class and do not call WaitForTaskToComplete.
        /// </remarks>
        protected abstract ManagedObjectReference ExecuteTask();

        #endregion Abstract methods

        #region Constructors (1)

        public VSphereTaskRequest(TRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        #endregion Constructors

        #region Methods (6)

        /// <summary>
        /// Delay between polls in WaitForTaskToComplete; derived classes may override it.
        /// </summary>
        protected virtual TimeSpan PollingInterval()
        {
            return TimeSpan.FromSeconds(15);
        }

        /// <summary>
        /// Elapsed time is checked before each poll and includes the time spent fetching task info.
        /// For example, a 60-minute timeout is 3,600,000 ms, about 240 polls at the default 15 s
        /// interval.
        /// </summary>
        protected object WaitForTaskToComplete(ManagedObjectReference taskMoRef, TimeSpan timeout)
        {
            // set the request's timeout to a number of minutes
            var taskTimeout = (long)timeout.TotalMilliseconds;

            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.ElapsedMilliseconds < taskTimeout)
            {
                // get some info about the task
                var taskInfo = GetManagedObjectReferenceProperty<TaskInfo>(taskMoRef, "info");

                // Cancellation is checked before the state, so a cancelled task throws even if its
                // state is also set.
                if (taskInfo.cancelled)
                {
                    var message = string.Format(Resource.TaskCancelledTemplate, taskInfo.name, VSphereServer.Endpoint);
                    throw new ApplicationException(message);
                }

                // States other than success and error, such as queued or running, fall through to
                // the sleep and poll again.
                switch (taskInfo.state)
                {
                    case TaskInfoState.success:
                        return taskInfo.result;
                    case TaskInfoState.error:
                        var errorMessage = string.Format("[{0}] - {1}", taskInfo.name, taskInfo.error.localizedMessage);
                        if (!string.IsNullOrEmpty(taskType))
                        {
                            // specific 'translation' of the error message in case of provisioning tasks
                            // basically this is the way to detect in certain cases (VMs clone, create) that cluster datastore IS full or vCenter reported a file operation error
                            if (taskType == "CloneVM" || taskType == "CreateVM")
                            {
                                // For provisioning tasks, a NoDiskSpace fault of that exact type,
                                // or the text "Insufficient disk space", returns the message with
                                // a " [NoDiskSpace]" suffix instead of throwing, so PostTask
                                // receives a string.
                                if ((taskInfo.error.fault != null && taskInfo.error.fault.GetType() == typeof(NoDiskSpace)) || (errorMessage.IndexOf("Insufficient disk space") >= 0))
                                {
                                    return errorMessage + " [NoDiskSpace]";
                                }

                                // The exact-type comparison means subclasses of InvalidArgument
                                // are not matched.
                                if ((taskInfo.error.fault != null) && (taskInfo.error.fault.GetType() == typeof(InvalidArgument)))
                                {
                                    var invalidArgument = (InvalidArgument)taskInfo.error.fault;
                                    if (String.Equals(invalidArgument.invalidProperty, "configSpec.guestId", StringComparison.InvariantCultureIgnoreCase))
                                        errorMessage = string.Format("[{0}] - {1}", taskInfo.name, Messages.GuestOSPropertyInvalid);
                                }
                            }
                        }

                        throw new ApplicationException(errorMessage);
                }

                Thread.Sleep(PollingInterval());
            }

            var timedOutMessage = string.Format(Resource.OperationTimedOutTemplate, timeout);
            throw new ApplicationException(timedOutMessage);
        }

        /// <summary>
        /// The delegate is invoked inside RetryRequestWrapper.Execute, so it may run more than
        /// once.
        /// </summary>
        protected ManagedObjectReference ExecuteTask(Func<VimService, ManagedObjectReference> function)
        {
            return RetryRequestWrapper.Execute(() => function.Invoke(VimService));
        }

        protected virtual void PostTask(object taskResult)
        {
        }

        protected override void ExecuteImpl()
        {
            // Provisioning tasks run inside ExecuteWithRetry, which repeats start and wait
            // together as one unit.
            if (!string.IsNullOrEmpty(taskType) && (taskType == "CloneVM" || taskType == "CreateVM"))
            {
                var result = VSphereSdrsHelper.ExecuteWithRetry(() => ExecuteProvisioningTask(this, taskType));
                // A null result, such as when ExecuteTask returned no task reference, skips
                // PostTask.
                if (result != null)
                {
                    this.PostTask(result);
                }
            }
            else
            {
                var taskMoRef = this.ExecuteTask();
                if (taskMoRef != null)
                {
                    this.PostTask(this.WaitForTaskToComplete(taskMoRef, TimeSpan.FromMinutes(60)));
                }
            }

        }

        /// <summary>
        /// Runs the given request's ExecuteTask, not necessarily this one's. Any tskType other than
        /// "CloneVM" uses CreateVMTimeout, and null is returned when no task was started.
        /// </summary>
        protected object ExecuteProvisioningTask(VSphereTaskRequest<TRequestData> req, string tskType)
        {
            object result = null;
            var taskMoRef = req.ExecuteTask();
            if (taskMoRef != null)
            {
                var timeout = tskType == "CloneVM" ? CommonSettings.Core.CloneVMTimeout : CommonSettings.Core.CreateVMTimeout;
                result = req.WaitForTaskToComplete(taskMoRef, timeout);
            }
            return result;
        }

        #endregion Methods
    }
}
