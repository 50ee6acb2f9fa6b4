/*
 * Runs a command on a remote host over SSH with SSH.NET and parses the output of env into a
 * dictionary. It fails when the captured exit status is not zero. The CODE_ANALYSIS define makes
 * the SuppressMessage attributes below take effect. BeginExecute connects, starts the command and
 * stores the client and command in context.UserState. EndExecute or Cancel takes them back from
 * there and disconnects and disposes them, so BeginExecute must run first.
 */
#define CODE_ANALYSIS

using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Renci.SshNet;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.Repository;

namespace WellaNor.Cdk.Activities
{
    [ToolboxBitmap(typeof(InvokeSshCommand), "Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(InvokeSshCommandDesigner))]
    public sealed class InvokeSshCommand : AsyncCodeActivity
    {
        /// <summary>
        /// Saves the script's last exit code in the environment and then prints every variable as
        /// NAME=value. These lines share stdout with the script's own output.
        /// </summary>
        private const string ExecuteCommandSuffix = " export exitStatus=$?; env";
        private const string ExitStatusKey = "exitStatus";

        /// <summary>
        /// Carries the connected client and the running command from BeginExecute to EndExecute or
        /// Cancel.
        /// </summary>
        class ExecuteSshScriptState
        {
            internal ExecuteSshScriptState(SshClient client, SshCommand command)
            {
                Client = client;
                Command = command;
            }

            internal SshClient Client { get; set; }
            internal SshCommand Command { get; set; }
        }

        [RequiredArgument]
        public InArgument<string> Command { get; set; }

        [RequiredArgument]
        public InArgument<string> Host { get; set; }

        [RequiredArgument]
        public InArgument<string> Password { get; set; }

        [RequiredArgument]
        public InArgument<string> UserName { get; set; }

        public InArgument<TimeSpan> Timeout { get; set; }

        public OutArgument<Dictionary<string, string>> EnvironmentVariables { get; set; }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var command = Command.Get(context);
            // The stored password passes through ScramblerHelpersClient.Unscramble before it
            // reaches SshClient.
            var password = ScramblerHelpersClient.Unscramble(Password.Get(context));
            var timeout = (Timeout.Get(context) != TimeSpan.Zero) ? Timeout.Get(context) : new TimeSpan(0, 30, 0); // Default to 30 minutes

            // Both are declared outside the try so that the catch can release whichever of them
            // was already created.
            SshClient client = null;
            SshCommand sshCommand = null;

            try
            {
                client = new SshClient(Host.Get(context), UserName.Get(context), password);
                client.Connect();

                // Without a trailing newline, ';' or '&', a ';' separates the script from the suffix. For
                // example, "ls" runs as "ls; export exitStatus=$?; env".
                if (!command.EndsWith("\n", StringComparison.Ordinal) && !command.EndsWith(";", StringComparison.Ordinal) && !command.EndsWith("&", StringComparison.Ordinal))
                {
                    command += ';';
                }

                sshCommand = client.CreateCommand(command + ExecuteCommandSuffix);
                sshCommand.CommandTimeout = timeout;
                // The state is stored before the asynchronous start, so that the completion
                // callback and EndExecute can find it.
                context.UserState = new ExecuteSshScriptState(client, sshCommand);
                return sshCommand.BeginExecute(callback, state);
            }
            catch
            {
                // On any failure, the client is disconnected and disposed and the command is
                // disposed. Then "throw;" rethrows the original exception with its stack.
                if (client != null)
                {
                    if (client.IsConnected)
                    {
                        client.Disconnect();
                    }
                    client.Dispose();
                }

                if (sshCommand != null)
                {
                    sshCommand.Dispose();
                }

                throw;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var sshState = context.UserState as ExecuteSshScriptState;

            try
            {
                // EndExecute returns the command's stdout, which is split into lines on "\n".
                var environmentVariables = sshState.Command.EndExecute(result).Split(new[] {"\n"}, StringSplitOptions.None);
                var variables = new Dictionary<string, string>();

                foreach (var variable in environmentVariables)
                {
                    // The limit of 2 keeps values that contain '=' intact. For example, "A=b=c"
                    // gives key "A" and value "b=c". Lines without '=' are skipped.
                    var pair = variable.Split(new[] {"="}, 2, StringSplitOptions.None);
                    if (pair.Length > 1)
                    {
                        // A later line with the same name replaces the earlier one, so the env output wins.
                        variables[pair[0]] = pair[1];
                    }
                }

                // The dictionary is published before the exit-status check.
                EnvironmentVariables.Set(context, variables);

                // If no exitStatus line was parsed, the indexer throws KeyNotFoundException. A
                // status of "0" passes, and any other integer, such as "2", raises the error
                // below.
                if (Convert.ToInt32(variables[ExitStatusKey], CultureInfo.InvariantCulture) != 0)
                {
                    // The message template is ErrorSshScript with the command's stderr text
                    // appended. It is formatted with the command, the host and the exit status.
                    throw new ApplicationException(String.Format(CultureInfo.InvariantCulture, Messages.ErrorSshScript + sshState.Command.Error, Command.Get(context), Host.Get(context), variables[ExitStatusKey]));
                }
            }
            finally
            {
                // Runs on success and on failure, so the connection opened in BeginExecute is
                // always released here.
                if (sshState.Command != null)
                {
                    sshState.Command.Dispose();
                }

                if (sshState.Client != null)
                {
                    if (sshState.Client.IsConnected)
                    {
                        sshState.Client.Disconnect();
                    }

                    sshState.Client.Dispose();
                }
            }
        }

        /// <summary>
        /// Releases the same state as EndExecute. base.Cancel then marks the activity as canceled.
        /// </summary>
        protected override void Cancel(AsyncCodeActivityContext context)
        {
            var sshState = context.UserState as ExecuteSshScriptState;

            if (sshState.Command != null)
            {
                sshState.Command.Dispose();
            }

            if (sshState.Client != null)
            {
                if (sshState.Client.IsConnected)
                {
                    sshState.Client.Disconnect();
                }

                sshState.Client.Dispose();
            }
            
            base.Cancel(context);
        }
    }
}
