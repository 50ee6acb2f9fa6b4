using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.ManagementModel;
using WellaNor.Repository.Activities;

namespace WellaNor.Cdk.Activities
{
    /// <summary>
    /// Activity to execute a PowerShell script that is a member of an existing ScriptLibrary.
    /// </summary>
    [Designer(typeof(ExecutePowerShellScriptDesigner))]
    [ToolboxBitmap(typeof(ExecutePowerShellScript), "Presentation.Cdk_Toolbox.bmp")]
    public sealed class ExecutePowerShellScript : Activity
    {
        /// <summary>
        /// Script file name; used in conjunction with version, 
        /// uniquely identifies a script in a library for a given library; 
        /// required argument.
        /// </summary>
        [RequiredArgument]
        public InArgument<String> ScriptName { get; set; }

        /// <summary>
        /// Script version; used in conjunction with name, 
        /// uniquely identifies a script in a library for a given library; 
        /// required argument.
        /// </summary>
        public InArgument<String> ScriptVersion { get; set; }

        /// <summary>
        /// Entity ID of the machine on which the script will run.
        /// </summary>
        public InArgument<Guid> MachineId { get; set; }

        /// <summary>
        /// PowerShell modules that are dependencies for the script.  
        /// 
        /// PowerShell script execution sometimes depends on other PS modules 
        /// that must be loaded before execution.
        /// </summary>
        public InArgument<IEnumerable<String>> PSModules { get; set; }
        /// <summary>
        /// Input arguments (name/value pair) for the script.
        /// 
        /// dictionary argument defining mapping of parameters to.  This typically
        /// is used for script parameters where the user provides input value.  Most
        /// commonly this is used to allow user defined verbosity
        /// </summary>
        public InArgument<IDictionary<string, string>> Arguments { get; set; }

        /// <summary>
        /// The result of script execution is populated into this field. This 
        /// is the collection of PSObjects that are output from the script.
        /// 
        /// optional field - the script result PSObject collection. 
        /// Each element in the collection represents a line returned by 
        /// executing the PowerShell script.
        /// </summary>
        [CLSCompliant(false)]
        public OutArgument<Collection<PSObject>> Output { get; set; }

        /// <summary>
        /// This represents itself as it would be build in a designer for logic flow and context initialization
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public ExecutePowerShellScript()
        {
            Variable<string> scriptContent = new Variable<string>();
            Variable<IEnumerable<string>> arguments = new Variable<IEnumerable<string>>();
            Variable<Dictionary<String, String>> properties = new Variable<Dictionary<String, String>>();
            Variable<ManagementModelEntities> mgmtContext = new Variable<ManagementModelEntities>();
            Variable<Collection<ErrorRecord>> errors = new Variable<Collection<ErrorRecord>>();

            Implementation = (() => new Sequence
                // create a top most sequence container for local variable initialization
                {
                    Variables = { scriptContent, arguments, properties, mgmtContext, errors },

                    Activities = 
                    {
                        // create management model context that will be used to call methods on the management model
                        new CreateRepositoryServiceContext<ManagementModelEntities> { Result = new OutArgument<ManagementModelEntities>(c => mgmtContext.Get(c)) },

                        new GetScriptFromName {
                        ScriptName = new InArgument<string>(c => ScriptName.Get(c)),
                        ScriptVersion = new InArgument<string>(c => ScriptVersion.Get(c)),
                        ScriptContent = new OutArgument<string>(c => scriptContent.Get(c)),
                        },

                        new GetPowerShellArguments {
                            MgmtContext = new InArgument<ManagementModelEntities>(c=> mgmtContext.Get(c)),
                            MachineId = new InArgument<Guid>(c => MachineId.Get(c)),
                            InputArguments = new InArgument<IDictionary<string, string>>(c => Arguments.Get(c)),
                            Properties =new OutArgument<Dictionary<string, string>>(c => properties.Get(c)),
                            OutputArguments  =new OutArgument<IEnumerable<string>>(c => arguments.Get(c))
                        },

                        new InvokePowerShell {
                            IsScript = true,
                            Arguments = new InArgument<IEnumerable<string>>(c=> arguments.Get(c)),
                            CommandText = new InArgument<string>(c => scriptContent.Get(c)),
                            PSModules = new InArgument<IEnumerable<string>>(c => PSModules.Get(c)),
                            PowerShellVariables = {
                                { "MgmtContext", new InOutArgument<ManagementModelEntities>(c => mgmtContext.Get(c)) },
                                { "Properties", new InArgument<Dictionary<string,string>>(c => properties.Get(c)) } },
                            Output = new OutArgument<Collection<PSObject>>(c => Output.Get(c)),
                            Errors = new OutArgument<Collection<ErrorRecord>>(c => errors.Get(c))
                        },

                        new If
                        {
                            Condition = new InArgument<bool>(c => errors.Get(c).Count() > 0),
                            Then = new Throw
                            {
                                Exception = new InArgument<Exception>(c => new PowerShellException(Diagnostics.InvalidOperationException(Messages.ErrorPowerShellScript), errors.Get(c)))
                            }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Activity to call GetPowerShellArguments
        /// </summary>
        private sealed class GetPowerShellArguments : CodeActivity
        {
            /// <summary>
            /// avoiding PowerShell injection 
            /// </summary>
            private static string[] invalidStrings = new[] {  
                "'",   /** quote  **/
                "`",    /** backquote  **/  
                "\"",   /** doublequote  **/
                Environment.NewLine, "\n", "\r" /* embedded new lines */ };

            public InArgument<ManagementModelEntities> MgmtContext { get; set; }

            public InArgument<Guid> MachineId { get; set; }

            public OutArgument<Dictionary<string, string>> Properties { get; set; }

            public InArgument<IDictionary<string, string>> InputArguments { get; set; }

            public OutArgument<IEnumerable<string>> OutputArguments { get; set; }

            protected override void Execute(CodeActivityContext context)
            {

                Guid machineId = MachineId.Get(context);

                //start building a properties list, it will start
                //empty but we will add to it regardless of the vm id
                //it will hold the input arguments and the vm properties
                Dictionary<string, string> _properties = GetArguments(InputArguments.Get(context), invalidStrings);

                // create a PowerShell named argument array
                List<String> args = new List<String>();

                // build a PowerShell param array.
                // build an argument string, each element is a sting in the form name|value
                if (machineId != Guid.Empty)
                {
                    var machineInputItems = from p in MgmtContext.Get(context).VirtualMachineProperties
                                            where p.VirtualMachine.VirtualMachineID == machineId
                                            select p;

                    String name, value;
                    foreach (VirtualMachineProperty prop in machineInputItems)
                    {
                        name = prop.PropertyName;
                        value = prop.PropertyValue;

                        foreach (var invalidString in invalidStrings)
                        {
                            name = name.Replace(invalidString, string.Empty);
                            if (!string.IsNullOrEmpty(value))
                            {
                                value = value.Replace(invalidString, string.Empty);
                            }
                        }

                        name = name.Trim();
                        value = string.IsNullOrEmpty(value) ? value : value.Trim();

                        _properties[name] = value;
                    }
                }

                //take the properties and flatten them into our name/value pairs
                foreach (string key in _properties.Keys)
                {
                    args.Add(string.Format(CultureInfo.InvariantCulture, "{0}=\"{1}\"", key, _properties[key]));
                }

                OutputArguments.Set(context, args);
                Properties.Set(context, _properties);

            }
            private Dictionary<string, string> GetArguments(IDictionary<string, string> args, string[] invalidStrings)
            {
                var ret = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (args == null)
                {
                    return ret;
                }

                //clean up the strings with are passed to the powershell activity
                string nm, val;
                foreach (string key in args.Keys)
                {
                    nm = key;
                    val = args[key];

                    if (string.IsNullOrEmpty(nm))
                    {
                        //argument names should not be empty
                        continue;
                    }

                    foreach (var invalidString in invalidStrings)
                    {
                        nm = nm.Replace(invalidString, string.Empty);

                        if (!string.IsNullOrEmpty(val))
                        {
                            val = val.Replace(invalidString, string.Empty);
                            val = val.Trim();
                        }
                    }
                    nm = nm.Trim();
                    ret[nm] = val;
                }
                return ret;
            }
        }
    }
}
