/*
 * Loads a script's text by name and version, then runs that text over SSH on a remote host and
 * returns the remote environment. It does this by composing two child activities in a Sequence:
 * GetScriptFromName writes the script into a workflow variable, and InvokeSshCommand reads that
 * variable as its command. The child order matters, because the SSH step reads the variable only
 * after the first step has filled it.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using WellaNor.Cdk.Activities.Presentation;

namespace WellaNor.Cdk.Activities
{
    [ToolboxBitmap(typeof(ExecuteSshScript), "Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(ExecuteSshScriptDesigner))]
    public sealed class ExecuteSshScript : Activity
    {
        /// <summary>
        /// Constructor
        /// Called for the initial registration or addition of a activity.
        /// </summary>
        public ExecuteSshScript()
        {
            // Created once per activity instance and captured by the Implementation lambda. It is
            // declared in the Sequence's Variables so that both children can bind to it.
            Variable<string> scriptContent = new Variable<string>();

            Implementation = () => new System.Activities.Statements.Sequence
            {
                Variables = { scriptContent }, // Add variable to the scope
                Activities = 
                {
                    new GetScriptFromName()
                    {
                        // Each lambda reads the outer argument at run time. GetScriptFromName's
                        // output is bound to scriptContent, which InvokeSshCommand then reads as
                        // Command.
                        ScriptName = new InArgument<string>(c => ScriptName.Get(c)),
                        ScriptVersion = new InArgument<string>(c => ScriptVersion.Get(c)),
                        ScriptContent = new OutArgument<string>( c => scriptContent.Get(c))
                    },

                    new InvokeSshCommand()
                    {
                        Host = new InArgument<string>(c => Host.Get(c)),
                        UserName = new InArgument<string>(c => UserName.Get(c)),
                        Password = new InArgument<string>(c => Password.Get(c)),
                        Command = new InArgument<string>(c => scriptContent.Get(c)), // Use the value of the variable in the secondary activity
                        Timeout = new InArgument<TimeSpan>(c => Timeout.Get(c)),
                        EnvironmentVariables = new OutArgument<Dictionary<string, string>>(c => EnvironmentVariables.Get(c))
                    }
                }
            };
        }

        // Properties are given attributes required by the designer: RequiredArgument means that the Argument must have a value.

        [RequiredArgument]
        public InArgument<string> Host
        {
            get;
            set;
        }

        [RequiredArgument]
        public InArgument<string> Password
        {
            get;
            set;
        }

        [RequiredArgument]
        public InArgument<string> UserName
        {
            get;
            set;
        }

        [RequiredArgument]
        public InArgument<string> ScriptName
        {
            get;
            set;
        }

        /// <summary>
        /// Optional. When it is null or empty, GetScriptFromName looks up version "0.0".
        /// </summary>
        public InArgument<string> ScriptVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Optional. A value of TimeSpan.Zero, which is what an unset argument gives, makes
        /// InvokeSshCommand use its 30-minute default.
        /// </summary>
        public InArgument<TimeSpan> Timeout
        {
            get;
            set;
        }

        /// <summary>
        /// Filled from the NAME=value lines printed by the remote shell, including the exitStatus
        /// entry that InvokeSshCommand adds.
        /// </summary>
        public OutArgument<Dictionary<string, string>> EnvironmentVariables
        {
            get;
            set;
        }
    }
}
