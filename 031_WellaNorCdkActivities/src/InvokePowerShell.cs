/*
 * Forwards its arguments to the same-named Repository InvokePowerShell activity, which it builds
 * as its implementation. Typed arguments are passed through lambdas that read this activity's
 * arguments at run time. The designer-edited Parameters and PowerShellVariables dictionaries are
 * turned into reference arguments, which CacheMetadata writes into the childParameters and
 * childPowerShellVariables dictionaries handed to the child.
 */
using System.Activities;
using System;
using System.Activities.Presentation.PropertyEditing;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.Repository.Activities;
using Activity = System.Activities.Activity;
using Argument = System.Activities.Argument;

namespace WellaNor.Cdk.Activities
{
    /// <summary>
    /// Wrapper that forwards its arguments to the InvokePowerShell activity in
    /// WellaNor.Repository.Activities, which has the same name.
    /// </summary>
    [ToolboxBitmap(typeof(InvokePowerShell), "Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(InvokePowerShellDesigner))]
    public sealed class InvokePowerShell : Activity
    {
        #region Fields

        /// <summary>
        /// Backing store for Parameters. It is created on first access by the property getter.
        /// </summary>
        private Dictionary<string, InArgument> namedParameters;
        private Dictionary<string, Argument> powerShellVariables;

        //Arguments to be submitted from the designer
        private readonly Dictionary<string, InArgument> childParameters = new Dictionary<string, InArgument>();

        /// <summary>
        /// Keyed like PowerShellVariables. Each value is a reference argument that CacheMetadata
        /// builds from the matching outer entry.
        /// </summary>
        private readonly Dictionary<string, Argument> childPowerShellVariables = new Dictionary<string, Argument>();

        #endregion

        public InvokePowerShell()
        {
            // The runtime invokes this delegate to build the child. IsScript is copied as a plain
            // bool at that moment, whereas the other arguments are read per execution through
            // their lambdas.
            Implementation = () => new WellaNor.Repository.Activities.InvokePowerShell
            {
                CommandText = new InArgument<string>(c => CommandText.Get(c)),
                Arguments = new InArgument<IEnumerable<string>>(c => Arguments.Get(c)),
                Input = new InArgument<IEnumerable>(c => Input.Get(c)),
                PSModules = new InArgument<IEnumerable<string>>(c => PSModules.Get(c)),
                Runspace = new InOutArgument<Runspace>(c => Runspace.Get(c)),
                Output = new OutArgument<Collection<PSObject>>(c => Output.Get(c)),
                Errors = new OutArgument<Collection<ErrorRecord>>(c => Errors.Get(c)),
                IsScript = IsScript,
                Parameters = childParameters,
                PowerShellVariables = childPowerShellVariables
            };
        }

        #region Properties
        [RequiredArgument]
        public InArgument<string> CommandText
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public InArgument<IEnumerable<string>> Arguments
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public InArgument<IEnumerable> Input
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public InArgument<IEnumerable<string>> PSModules
        {
            get;
            set;
        }

        [DefaultValue(null)]
        [CLSCompliant(false)]
        public InOutArgument<Runspace> Runspace
        {
            get;
            set;
        }

        [DefaultValue(null)]
        [CLSCompliant(false)]
        public OutArgument<Collection<PSObject>> Output
        {
            get;
            set;
        }

        [CLSCompliant(false)]
        [DefaultValue(null)]
        public OutArgument<Collection<ErrorRecord>> Errors
        {
            get;
            set;
        }

        /// <summary>
        /// Has no setter, so callers and the ArgumentDictionaryEditor change its entries in place;
        /// it is never null.
        /// </summary>
        [Browsable(true)]
        [Editor(typeof(ArgumentDictionaryEditor), typeof(PropertyValueEditor))]
        public IDictionary<string, InArgument> Parameters
        {
            get
            {
                return namedParameters ?? (namedParameters = new Dictionary<string, InArgument>());
            }
        }

        [Browsable(true)]
        [Editor(typeof(ArgumentDictionaryEditor), typeof(PropertyValueEditor))]
        public IDictionary<string, Argument> PowerShellVariables
        {
            get
            {
                return powerShellVariables ?? (powerShellVariables = new Dictionary<string, Argument>());
            }
        }

        [DefaultValue(false)]
        public bool IsScript
        {
            get;
            set;
        }
        #endregion

        #region Metadata Cache

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The dictionary is cleared first because Dictionary.Add throws on a duplicate key,
            // and metadata can be cached more than once for the same instance.
            childPowerShellVariables.Clear();

            foreach (var keyValuePair in PowerShellVariables)
            {
                var key = keyValuePair.Key;
                var value = keyValuePair.Value;
                Argument.Create(value.ArgumentType, value.Direction);
                // CreateReference yields an argument of the same type and direction that refers to
                // the wrapper's argument named by key, so the child reads and writes through the
                // wrapper.
                childPowerShellVariables.Add(key,
                   Argument.CreateReference(value, key));
            }

            childParameters.Clear();

            foreach (var keyValuePair in Parameters)
            {
                var key = keyValuePair.Key;
                var value = keyValuePair.Value;
                Argument.Create(value.ArgumentType, value.Direction);
                // The Parameters values are InArguments, so the reference keeps the In direction.
                // The "as" cast only narrows CreateReference's Argument return type to fit
                // childParameters.
                childParameters.Add(key, Argument.CreateReference(value, key) as InArgument);
            }
        }
        #endregion
    }
}
