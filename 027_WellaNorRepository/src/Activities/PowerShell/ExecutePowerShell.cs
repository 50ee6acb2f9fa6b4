/*
 * Workflow activity that runs a PowerShell command or script off the workflow thread. BeginExecute
 * builds a Work object: it picks or creates a runspace, sets the incoming variables and adds the
 * command, arguments and parameters. It then starts Invoke on a task and stores the Work in the
 * context's UserState. EndExecute and Cancel read that Work back. EndExecute rethrows any failure,
 * sets the outputs and reads back outgoing variables, and then cleans up in a finally block.
 */
using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using PowerShellPipeline = System.Management.Automation.PowerShell;

namespace WellaNor.Repository.Activities.PowerShell
{
    /// <summary>
    /// Runs a PowerShell command (or script) with its arguments, named parameters and input, in the
    /// given runspace or in one of its own with the given modules. Variables are set in the runspace
    /// before the run and read back after it; the pipeline output and errors are returned, and the
    /// finished event, if any, is signalled at the end.
    /// </summary>
    [CdkVisible(false)]
    public sealed class ExecutePowerShell : AsyncCodeActivity
    {
        public ExecutePowerShell()
        {
            // Both dictionaries start empty, so CacheMetadata and BeginExecute can loop over them
            // without null checks.
            Parameters = new Dictionary<string, InArgument>();
            PowerShellVariables = new Dictionary<string, Argument>();
        }

        public InArgument<IEnumerable<string>> PSModules { get; set; }

        public InOutArgument<Runspace> Runspace { get; set; }

        [RequiredArgument]
        public InArgument<string> CommandText { get; set; }

        public InArgument<IEnumerable<string>> Arguments { get; set; }

        public InArgument<IEnumerable> Input { get; set; }

        public Dictionary<string, InArgument> Parameters { get; set; }

        public Dictionary<string, Argument> PowerShellVariables { get; set; }

        /// <summary>
        /// When true, CommandText is added as script text; when false, it is added as the name of a
        /// single command.
        /// </summary>
        public bool IsScript { get; set; }

        public InArgument<ManualResetEvent> PowerShellFinishedEvent { get; set; }

        public OutArgument<Collection<PSObject>> PipelineOutput { get; set; }

        public OutArgument<Collection<ErrorRecord>> Errors { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            Add(metadata, "PSModules", PSModules, typeof(IEnumerable<string>), ArgumentDirection.In);
            Add(metadata, "Runspace", Runspace, typeof(Runspace), ArgumentDirection.InOut);
            Add(metadata, "CommandText", CommandText, typeof(string), ArgumentDirection.In);
            Add(metadata, "Arguments", Arguments, typeof(IEnumerable<string>), ArgumentDirection.In);
            Add(metadata, "Input", Input, typeof(IEnumerable), ArgumentDirection.In);
            Add(metadata, "PowerShellFinishedEvent", PowerShellFinishedEvent, typeof(ManualResetEvent), ArgumentDirection.In);
            Add(metadata, "PipelineOutput", PipelineOutput, typeof(Collection<PSObject>), ArgumentDirection.Out);
            Add(metadata, "Errors", Errors, typeof(Collection<ErrorRecord>), ArgumentDirection.Out);
            // Each dictionary key becomes the runtime argument's name, next to the fixed names
            // above. The argument's type and direction are taken from the argument itself.
            foreach (var parameter in Parameters)
            {
                Add(metadata, parameter.Key, parameter.Value, parameter.Value.ArgumentType, parameter.Value.Direction);
            }
            foreach (var variable in PowerShellVariables)
            {
                Add(metadata, variable.Key, variable.Value, variable.Value.ArgumentType, variable.Value.Direction);
            }
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var work = new Work { Runspace = Runspace.Get(context), FinishedEvent = PowerShellFinishedEvent.Get(context) };
            if (work.Runspace == null)
            {
                // A runspace is created only when none was given; it uses the default session
                // state plus the requested modules. OwnsRunspace marks it for disposal in
                // EndExecute.
                var sessionState = InitialSessionState.CreateDefault();
                var modules = PSModules.Get(context);
                if (modules != null)
                {
                    sessionState.ImportPSModule(modules.ToArray());
                }
                work.Runspace = RunspaceFactory.CreateRunspace(sessionState);
                work.OwnsRunspace = true;
            }
            // A supplied runspace that is already open is used as it is; only one that has never
            // been opened is opened here.
            if (work.Runspace.RunspaceStateInfo.State == RunspaceState.BeforeOpen)
            {
                work.Runspace.Open();
            }

            // In and InOut variables are set before the run; EndExecute reads Out and InOut ones
            // after it.
            foreach (var variable in PowerShellVariables.Where(v => v.Value.Direction != ArgumentDirection.Out))
            {
                work.Runspace.SessionStateProxy.SetVariable(variable.Key, variable.Value.Get(context));
            }

            work.Pipeline = PowerShellPipeline.Create();
            work.Pipeline.Runspace = work.Runspace;
            if (IsScript)
            {
                work.Pipeline.AddScript(CommandText.Get(context));
            }
            else
            {
                work.Pipeline.AddCommand(CommandText.Get(context));
            }
            // A null argument list adds no arguments.
            foreach (var argument in Arguments.Get(context) ?? Enumerable.Empty<string>())
            {
                work.Pipeline.AddArgument(argument);
            }
            foreach (var parameter in Parameters)
            {
                work.Pipeline.AddParameter(parameter.Key, parameter.Value.Get(context));
            }

            var input = Input.Get(context);
            // Stored before the task starts, so Cancel can find the pipeline while it is running.
            context.UserState = work;
            // Passing state makes it the task's AsyncState, as the IAsyncResult handed back to the
            // workflow runtime requires. With no input, Invoke runs without pipeline input.
            var task = Task.Factory.StartNew(s => work.Output = input == null ? work.Pipeline.Invoke() : work.Pipeline.Invoke(input), state);
            // The callback receives the finished task itself, which EndExecute casts back to Task.
            task.ContinueWith(t => callback(t));
            return task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var work = (Work)context.UserState;
            try
            {
                var task = (Task)result;
                if (task.IsFaulted)
                {
                    // Rethrows the original exception with its stack trace, instead of the
                    // AggregateException that wraps it.
                    ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
                }

                PipelineOutput.Set(context, work.Output);
                Errors.Set(context, new Collection<ErrorRecord>(work.Pipeline.Streams.Error.ToList()));
                foreach (var variable in PowerShellVariables.Where(v => v.Value.Direction != ArgumentDirection.In))
                {
                    var value = work.Runspace.SessionStateProxy.GetVariable(variable.Key);
                    // Each value is converted to the argument's declared type; a variable that is
                    // missing or null sets null.
                    variable.Value.Set(context, value == null ? null : LanguagePrimitives.ConvertTo(value, variable.Value.ArgumentType));
                }
            }
            finally
            {
                work.Pipeline.Dispose();
                if (work.OwnsRunspace)
                {
                    work.Runspace.Dispose();
                }
                if (work.FinishedEvent != null)
                {
                    work.FinishedEvent.Set();
                }
            }
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            var work = context.UserState as Work;
            if (work != null && work.Pipeline != null)
            {
                // Stops the running pipeline so that the Invoke on the task returns.
                work.Pipeline.Stop();
            }
            base.Cancel(context);
        }

        private static void Add(CodeActivityMetadata metadata, string name, Argument argument, Type type, ArgumentDirection direction)
        {
            // The new runtime argument has the given name, type and direction, and is bound to the
            // activity's argument.
            var runtimeArgument = new RuntimeArgument(name, type, direction);
            metadata.Bind(argument, runtimeArgument);
            metadata.AddArgument(runtimeArgument);
        }

        /// <summary>
        /// Per-run state passed from BeginExecute to EndExecute and Cancel through UserState.
        /// </summary>
        private sealed class Work
        {
            public Runspace Runspace;
            public bool OwnsRunspace;
            public ManualResetEvent FinishedEvent;
            public PowerShellPipeline Pipeline;
            public Collection<PSObject> Output;
        }
    }
}
