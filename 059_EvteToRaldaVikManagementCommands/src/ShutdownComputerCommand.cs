/*
 * Runs the Windows shutdown tool as a command add-in. Execute reads the operation, timer, force,
 * wait and comment parameters, builds a shutdown argument string from them, starts the tool hidden
 * with its output redirected, and logs the launch line and any output to one shared message
 * buffer. Exit code 5 becomes an access-denied error that names the user found by
 * GetCurrentUserName, and any other nonzero code becomes a general error. When waiting is on for s
 * or r, the thread then sleeps and reports a timeout. Exceptions from the body are caught and
 * added as errors to the returned result.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using System.Text;
using System.Threading;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.ShutdownComputer
{
    #region Command Add-In

    /// <summary>
    /// The add-in name is the same string as CommandName, which tags every logged line.
    /// </summary>
    [AddIn("shutdown-computer", Version = "7.6.0.16195")]
    [QualificationData("CommandRestartStatus", "Completed")]
    public class ShutdownComputerCommand : ICommand
    {
        #region Constants

        private const string CommandName = "shutdown-computer";

        private const string TimerParameterKey = "timer";
        private const string ForceParameterKey = "force";
        private const string CommentParameterKey = "comment";
        private const string WaitParameterKey = "wait";
        private const string OperationParameterKey = "operation";

        /// <summary>
        /// Only one single letter matches, and it goes straight through as the switch /l, /s, /r or
        /// /a, so values such as "rs" or "x" do not match.
        /// </summary>
        private const string OperationRegexPattern = "^[lsra]$";

        /// <summary>
        /// With no operation parameter the command restarts the machine (/r).
        /// </summary>
        private const string DefaultOperationParameterValue = "r";

        /// <summary>
        /// These codes tell the outcomes apart in the result, and the general exit-code failure
        /// below carries none of them.
        /// </summary>
        private const string ShutdownWaitTimeoutReachedErrorCode = "10001";
        private const string InvalidCommandParameterErrorCode = "10002";
        private const string AccessDeniedErrorCode = "10003";

        /// <summary>
        /// Grace period added after the shutdown timer before the wait is given up, so a timer of
        /// 60 gives a sleep of 360 seconds.
        /// </summary>
        private const int ShutdownWaitTimeoutInSeconds = 300;

        #endregion Constants

        #region ICommand members

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            StringBuilder commandMessages = new StringBuilder();

            CommandResult commandResult = new CommandResult();

            try
            {
                // Parse the parameters
                string operationOption = DefaultOperationParameterValue;

                // -1 leaves out the /t switch, and any value of 0 or more is passed as /t.
                int timerValue = -1;
                // Force and wait are on unless a parameter turns them off.
                bool force = true;
                bool wait = true;
                string comment = null;
                try
                {
                    operationOption = parameters.GetRegexValidatedValue(OperationParameterKey, OperationRegexPattern, operationOption);
                    timerValue = parameters.GetInt32(TimerParameterKey, timerValue);
                    force = parameters.GetBoolean(ForceParameterKey, force);
                    wait = parameters.GetBoolean(WaitParameterKey, wait);
                    comment = parameters.GetValue(CommentParameterKey, comment);
                }
                catch (ArgumentException argumentException)
                {
                    // Parsing failures are wrapped with the invalid-parameter code so that the
                    // outer handler records them under that code.
                    throw new CommandException(ShutdownComputerCommand.InvalidCommandParameterErrorCode,
                        Resources.InvalidCommandParameterErrorMessage, argumentException);
                }

                #region Build shutdown command line

                // For operation r with force on, timer 30 and comment msg, this builds " /r /f /t
                // 30 /c \"msg\"".
                StringBuilder shutdownCommandLineBuilder = new StringBuilder(" /" + operationOption);

                if (force)
                {
                    shutdownCommandLineBuilder.Append(" /f");
                }

                // A timer of 0 still adds "/t 0".
                if (timerValue >= 0)
                {
                    shutdownCommandLineBuilder.AppendFormat(" /t {0}", timerValue);
                }

                if (!String.IsNullOrWhiteSpace(comment))
                {
                    // Keep the comment inside its quoted argument.
                    string safeComment = comment.Replace("\"", "'").TrimEnd('\\');
                    // Quotes become apostrophes and trailing backslashes are dropped, because a
                    // final backslash would escape the closing quote, so say "hi"\ becomes /c "say
                    // 'hi'".
                    shutdownCommandLineBuilder.AppendFormat(" /c \"{0}\"", safeComment);
                }

                #endregion Build shutdown command line

                // UseShellExecute must be false for the stream redirection to be allowed.
                ProcessStartInfo processInfo = new ProcessStartInfo("shutdown", shutdownCommandLineBuilder.ToString())
                {
                    // Don't show errors in the UI.
                    ErrorDialog = false,
                    // Hide our window
                    CreateNoWindow = true,
                    // Hide the error window
                    UseShellExecute = false,
                    // Record the window output
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };

                // Logged before the start, so the buffer holds the exact arguments even if the
                // launch throws.
                CommonUtilityHelper.LogCommandOutput(
                    Resources.ExecutingCommandMessage.FormatString(shutdownCommandLineBuilder.ToString()),
                    ShutdownComputerCommand.CommandName,
                    commandMessages);

                using (Process shutdownProcess = Process.Start(processInfo))
                {
                    // Both streams are read in full only after the tool exits, standard output
                    // first.
                    shutdownProcess.WaitForExit();

                    string commandOutput = shutdownProcess.StandardOutput.ReadToEnd();
                    if (!String.IsNullOrEmpty(commandOutput))
                    {
                        CommonUtilityHelper.LogCommandOutput(
                            Resources.StandardOutput,
                            ShutdownComputerCommand.CommandName,
                            commandMessages);

                        CommonUtilityHelper.LogCommandOutput(
                            commandOutput,
                            ShutdownComputerCommand.CommandName,
                            commandMessages);
                    }

                    commandOutput = shutdownProcess.StandardError.ReadToEnd();
                    if (!String.IsNullOrEmpty(commandOutput))
                    {
                        CommonUtilityHelper.LogCommandOutput(
                            Resources.ErrorOutput,
                            ShutdownComputerCommand.CommandName,
                            commandMessages);

                        CommonUtilityHelper.LogCommandOutput(
                            commandOutput,
                            ShutdownComputerCommand.CommandName,
                            commandMessages);
                    }

                    // 5 is the Windows access-denied code, reported with the account that tried
                    // the shutdown.
                    if (shutdownProcess.ExitCode == 5)
                    {
                        String userName = GetCurrentUserName();

                        String errorMessage = String.Format(
                            CultureInfo.InvariantCulture,
                            Resources.AccessDeniedErrorMessage,
                            userName);

                        CommonUtilityHelper.LogCommandOutput(
                            errorMessage,
                            ShutdownComputerCommand.CommandName,
                            commandMessages);

                        throw new CommandException(ShutdownComputerCommand.AccessDeniedErrorCode, errorMessage);
                    }
                    else if (shutdownProcess.ExitCode != 0)
                    {
                        String errorMessage = String.Format(
                            CultureInfo.InvariantCulture,
                            Resources.ExecutionErrorMessage,
                            shutdownProcess.ExitCode);

                        CommonUtilityHelper.LogCommandOutput(
                            errorMessage,
                            ShutdownComputerCommand.CommandName,
                            commandMessages);

                        // Unlike the other failures, this one is thrown without a code of its own.
                        throw new CommandException(errorMessage);
                    }
                }

                // Abort (a) and log off (l) are never waited on. For s and r the sleep is expected
                // to be cut short by the shutdown itself, so reaching the throw means the machine
                // stayed up.
                if (wait && operationOption != "a" && operationOption != "l")
                {
                    // With a timer of 0 or -1 only the 300-second grace period is waited.
                    if (timerValue > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(timerValue + ShutdownComputerCommand.ShutdownWaitTimeoutInSeconds));
                    }
                    else
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(ShutdownComputerCommand.ShutdownWaitTimeoutInSeconds));
                    }

                    throw new CommandException(ShutdownComputerCommand.ShutdownWaitTimeoutReachedErrorCode,
                        Resources.ShutdownWaitTimeoutReachedErrorMessage);
                }
            }
            catch (CommandException commandException)
            {
                // ToString is passed as the detail, so the stack trace and inner exception are
                // kept.
                commandResult.AddCommandError(commandException.ErrorCode, commandException.Message, commandException.ToString());
            }
            catch (Exception ex)
            {
                // Any other failure, such as the tool failing to start, is recorded under the
                // general completed-with-errors code.
                commandResult.AddCommandError(CommandErrorCode.CommanCompletedWithErrorsErrorCode, ex);
            }

            // The output is set on every path that reaches here, so the messages logged before a
            // failure stay with the errors.
            commandResult.ExecutionOutput = commandMessages.ToString();

            return commandResult;
        }

        /// <summary>
        /// Names the account running the command for the access-denied message. It uses the Windows
        /// identity name first and, if that is empty or throws a SecurityException, builds the name
        /// from the domain and user name in the environment.
        /// </summary>
        private static String GetCurrentUserName()
        {
            String username = String.Empty;
            WindowsIdentity identity = null;

            try
            {
                identity = WindowsIdentity.GetCurrent();

                if (identity != null)
                {
                    username = identity.Name;
                }
            }
            catch (System.Security.SecurityException)
            {
                // ignore
            }

            // The fallback runs when no identity was returned, when its name was empty, or when
            // reading it threw.
            if (String.IsNullOrEmpty(username))
            {
                String userDomainName = String.Empty;

                try
                {
                    userDomainName = Environment.UserDomainName;
                }
                catch (PlatformNotSupportedException)
                {
                    // ignore
                }
                catch (InvalidOperationException)
                {
                    // ignore
                }

                // If the domain can't be read or is empty, the bare user name is used.
                if (String.IsNullOrEmpty(userDomainName))
                {
                    username = Environment.UserName;
                }
                else
                {
                    // A domain DOMAIN and user svc give DOMAIN\svc, the same form as the identity
                    // name.
                    username = userDomainName + "\\" + Environment.UserName;
                }
            }

            return username;
        }

        #endregion ICommand members
    }

    #endregion Command Add-In
}
