/*
 * Exposes a PowerShell command or script as a composite workflow activity that does no work itself
 * and instead hands each run to an ExecutePowerShell child. Designer-visible properties declare
 * the inputs and outputs, and CacheMetadata registers each one as a runtime argument under a fixed
 * name. The child built by ExecutePowerShellIfValid reads those arguments back through name-based
 * ArgumentValue and ArgumentReference expressions, so the two sets of names must stay identical.
 * User-defined parameters and variables are mirrored into child dictionaries whose entries
 * reference the parent's arguments by key. Those child dictionaries are shared by reference with
 * the child.
 */
using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;
using System.Windows.Media;
using WellaNor.Repository.Activities.Internal;
using WellaNor.Repository.Activities.PowerShell;
using Drawing = System.Drawing;


namespace WellaNor.Repository.Activities
{
    /// <summary>
    /// An activity that invokes a PowerShell Command or Script
    /// </summary>
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.InvokePowerShellDesigner))]
    [Drawing.ToolboxBitmap(typeof(InvokePowerShell), "Presentation.Repo_Toolbox.bmp")]
    [CdkVisible(false)]
    public sealed class InvokePowerShell : Activity
    {
        /// <summary>
        /// Back the Parameters and PowerShellVariables properties; they stay null until first read
        /// or set.
        /// </summary>
        Dictionary<string, InArgument> namedParameters;
        Dictionary<string, Argument> powerShellVariables;
        /// <summary>
        /// Created once per instance and handed by reference to the child activity, so later
        /// refills by CacheMetadata reach the child without reassigning anything.
        /// </summary>
        Dictionary<string, InArgument> childParameters;
        Dictionary<string, Argument> childPowerShellVariables;

        public InvokePowerShell()
            : base()
        {
            childParameters = new Dictionary<string, InArgument>();
            childPowerShellVariables = new Dictionary<string, Argument>();
            // The workflow runtime calls this delegate to obtain the child activity tree that
            // actually performs the run.
            Implementation = ExecutePowerShellIfValid;
        }

        [Editor(typeof(ArgumentDictionaryEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
        [Browsable(true)]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IDictionary<string, InArgument> Parameters
        {
            // Created lazily, so callers and the loops in CacheMetadata never receive null.
            get
            {
                if (namedParameters == null)
                {
                    namedParameters = new Dictionary<string, InArgument>();
                }
                return namedParameters;
            }
            set
            {
                // Copies the entries into a new dictionary, so later edits to the caller's
                // dictionary are not seen here; a null value makes the Dictionary constructor
                // throw ArgumentNullException.
                namedParameters = new Dictionary<string, InArgument>(value);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        [Editor(typeof(ArgumentDictionaryEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))]
        [Browsable(true)]
        public IDictionary<string, Argument> PowerShellVariables
        {
            get
            {
                if (powerShellVariables == null)
                {
                    powerShellVariables = new Dictionary<string, Argument>();
                }
                return powerShellVariables;
            }
            set
            {
                // Same copy-on-set rule as Parameters, including the exception on null.
                powerShellVariables = new Dictionary<string, Argument>(value);
            }
        }

        /// <summary>
        /// Passed to the child as a plain value rather than an argument, so it is fixed when the
        /// child is built and cannot vary per run.
        /// </summary>
        [DefaultValue(false)]
        public bool IsScript { get; set; }

        /// <summary>
        /// InOut so a caller-supplied runspace can be used and whatever value ends up in the
        /// argument flows back to the caller.
        /// </summary>
        [DefaultValue(null)]
        [CLSCompliant(false)]
        public InOutArgument<System.Management.Automation.Runspaces.Runspace> Runspace { get; set; }

        [DefaultValue(null)]
        public InArgument<IEnumerable<string>> PSModules { get; set; }

        /// <summary>
        /// The only argument marked required, so workflow validation reports it when left unbound.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> CommandText { get; set; }

        [DefaultValue(null)]
        public InArgument<IEnumerable<string>> Arguments { get; set; }

        [DefaultValue(null)]
        public InArgument<ManualResetEvent> PowerShellFinished { get; set; }

        [DefaultValue(null)]
        public InArgument<IEnumerable> Input { get; set; }

        [DefaultValue(null)]
        [CLSCompliant(false)]
        public OutArgument<Collection<PSObject>> Output { get; set; }

        [DefaultValue(null)]
        [CLSCompliant(false)]
        public OutArgument<Collection<ErrorRecord>> Errors { get; set; }

        /// <summary>
        /// Each name given to a RuntimeArgument here is the ArgumentName the child's expressions
        /// look up; renaming one without the other breaks that lookup.
        /// </summary>
        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            RuntimeArgument psm = new RuntimeArgument("PSModules", typeof(IEnumerable<string>), ArgumentDirection.In);
            metadata.Bind(PSModules, psm);
            metadata.AddArgument(psm);

            RuntimeArgument runspace = new RuntimeArgument("Runspace", typeof(System.Management.Automation.Runspaces.Runspace), ArgumentDirection.InOut);
            metadata.Bind(Runspace, runspace);
            metadata.AddArgument(runspace);

            RuntimeArgument commandText = new RuntimeArgument("CommandText", typeof(string), ArgumentDirection.In);
            metadata.Bind(CommandText, commandText);
            metadata.AddArgument(commandText);

            RuntimeArgument arguments = new RuntimeArgument("Arguments", typeof(IEnumerable<string>), ArgumentDirection.In);
            metadata.Bind(Arguments, arguments);
            metadata.AddArgument(arguments);

            RuntimeArgument psFinished = new RuntimeArgument("PowerShellFinished", typeof(ManualResetEvent), ArgumentDirection.In);
            metadata.Bind(PowerShellFinished, psFinished);
            metadata.AddArgument(psFinished);

            RuntimeArgument input = new RuntimeArgument("Input", typeof(IEnumerable), ArgumentDirection.In);
            metadata.Bind(Input, input);
            metadata.AddArgument(input);

            // The trailing false is isRequired, so Output and Errors may be left unbound.
            RuntimeArgument output = new RuntimeArgument("Output", typeof(Collection<PSObject>), ArgumentDirection.Out, false);
            metadata.Bind(Output, output);
            metadata.AddArgument(output);

            RuntimeArgument errors = new RuntimeArgument("Errors", typeof(Collection<ErrorRecord>), ArgumentDirection.Out, false);
            metadata.Bind(Errors, errors);
            metadata.AddArgument(errors);

            // Reusing ChildParameters between calls to CacheMetadata
            // The Arguments are bound to the ChildParameters in the lambda for errors and output.
            // A new dictionary can't be created between time because it must have the same references
            // Clear the dictionary and add the arguments to make sure runtimeargs match up
            childPowerShellVariables.Clear();
            // Each variable becomes a runtime argument named by its dictionary key, with that
            // argument's own type and direction; for example key "path" holding an
            // InArgument<string> yields an In string argument named "path".
            foreach (KeyValuePair<string, Argument> kvp in PowerShellVariables)
            {
                string key = kvp.Key;
                Argument psVarInArgument = kvp.Value;

                // It is no longer possible to mark RuntimeArguments as optional.
                // That should be ok, because we know these Arguments in the collection
                // have been properly validated.
                RuntimeArgument runtimeArg = new RuntimeArgument(key, psVarInArgument.ArgumentType, psVarInArgument.Direction, true);
                // Binding connects the user's argument to the runtime argument, so its expression
                // is evaluated into that slot at execution.
                metadata.Bind(psVarInArgument, runtimeArg);
                metadata.AddArgument(runtimeArg);

                var childArg = Argument.Create(psVarInArgument.ArgumentType, psVarInArgument.Direction);
                // CreateReference yields an argument of the same direction that, inside the child,
                // resolves to the runtime argument just registered under key, so the child reads
                // and writes the parent's value.
                childPowerShellVariables.Add(key, Argument.CreateReference(psVarInArgument, key));
            }

            // Emptied and refilled the same way as the variables, keeping the child dictionary's
            // identity across metadata passes.
            childParameters.Clear();
            foreach (KeyValuePair<string, InArgument> kvp in Parameters)
            {
                string key = kvp.Key;
                InArgument parameterInArgument = kvp.Value;

                RuntimeArgument runtimeArg;
                // Boolean parameters are registered as not required and every other type as
                // required; a bool left unbound passes validation, while an unbound string
                // parameter does not.
                if( parameterInArgument.ArgumentType == typeof(bool) )
                {
                    runtimeArg = new RuntimeArgument(key, parameterInArgument.ArgumentType, parameterInArgument.Direction, false);
                }
                else
                {
                    runtimeArg = new RuntimeArgument(key, parameterInArgument.ArgumentType, parameterInArgument.Direction, true);
                }
                metadata.Bind(parameterInArgument, runtimeArg);
                metadata.AddArgument(runtimeArg);

                var childArg = Argument.Create(parameterInArgument.ArgumentType, parameterInArgument.Direction);
                // Each parameter reaches the child through a reference to the runtime argument
                // registered just above, under the same key.
                childParameters.Add(key, Argument.CreateReference(parameterInArgument, key) as InArgument );
            }
        }

        /// <summary>
        /// An activity that will invoke a PowerShell command or script
        /// </summary>
        /// <returns>Activity InvokePowerShell</returns>
        private System.Activities.Activity ExecutePowerShellIfValid()
        {
            // The Extra InArgument and InOutArgument casts are to get around a problem with the workflow designer. It is
            // seeing an expression and switching the generic type of the InArgument<> or InOutArgument<>  for some odd reason

            return new ExecutePowerShell
            {
                PSModules = new System.Activities.Expressions.ArgumentValue<IEnumerable<string>> { ArgumentName = "PSModules" },
                Runspace = new InOutArgument<System.Management.Automation.Runspaces.Runspace>(new System.Activities.Expressions.ArgumentReference<System.Management.Automation.Runspaces.Runspace> { ArgumentName = "Runspace" }),
                CommandText = new InArgument<string>(context => this.CommandText.Get(context)),
                Arguments = new System.Activities.Expressions.ArgumentValue<IEnumerable<string>> { ArgumentName = "Arguments" },
                Input = new System.Activities.Expressions.ArgumentValue<IEnumerable> { ArgumentName = "Input" },
                Parameters = childParameters,
                PowerShellVariables = childPowerShellVariables,
                IsScript = this.IsScript,
                PowerShellFinishedEvent = new System.Activities.Expressions.ArgumentValue<ManualResetEvent> { ArgumentName = "PowerShellFinished" },
                PipelineOutput = new System.Activities.Expressions.ArgumentReference<Collection<System.Management.Automation.PSObject>>() { ArgumentName = "Output" },
                Errors = new System.Activities.Expressions.ArgumentReference<Collection<ErrorRecord>>() { ArgumentName = "Errors" }
            };
        }
    }
}
