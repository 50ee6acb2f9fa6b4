/*
 * Starts an asynchronous registration of catalog item types with the service catalog, then polls
 * the task's status history once a second and prints progress until it completes, fails or 30
 * minutes pass. Each poll returns the full history, and lastStatusIndex remembers how far it has
 * already been printed, so only new steps are written. Completion returns 0; a failed step, a
 * timeout or any other exception is printed and returns 1.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.CallbackProxyTypes;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.ServiceCatalogCommands
{
    internal static class RegisterCatalogTypesAsync
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "RegisterCatalogTypesAsync",
                    HelpMessage = ConfigStrings.CmdRegisterRegisterCatalogTypesHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        Arguments.Verbose()
                    }
                };
            }
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Handle, display unhandled exceptions")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // Result blocks until the task id is available. Any failure arrives wrapped in an
                // AggregateException and is handled by the general catch.
                Guid taskId = Registration.RegisterWithServiceCatalogAsync().Result;

                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(ConfigStrings.RegisterCatalogItemTypesTaskStartWithTaskId, taskId.ToString());
                }
                else
                {
                    Console.WriteLine(ConfigStrings.RegisterCatalogItemTypesTaskStart);
                }

                var done = false;

                // A value of -1 means no history entry has been printed yet.
                var lastStatusIndex = -1;
                var stopwatch = Stopwatch.StartNew();

                do
                {
                    var taskHistory = Registration.GetServiceCatalogRegistrationStatusHistory(taskId).Result;

                    var lastStepIndex = taskHistory.Count - 1;
                    // No new entries since the last poll, so only a progress indicator is printed.
                    // An empty history also lands here, because both indexes are then -1.
                    if (lastStatusIndex == lastStepIndex)
                    {
                        Console.Write(ConfigStrings.RegisterCatalogItemTypesStepProgressIndicator);
                    }
                    else
                    {
                        lastStatusIndex++;
                        for ( ; lastStatusIndex <= lastStepIndex; lastStatusIndex++)
                        {
                            RaldavikRegistrationTaskStatus status = taskHistory[lastStatusIndex];

                            if (status.IsFailed)
                            {
                                Console.WriteLine(ConfigStrings.RegisterCatalogItemTypesStepFailedIndicator);
                                // The failure marker ends the current line before the exception
                                // carries the step's failure out to the catch.
                                throw new RegistrationFailureException(status.Failure);
                            }

                            // Closes the previous step's line with a completion marker before
                            // printing the next label. The first entry has no previous line to
                            // close.
                            if (lastStatusIndex > 0)
                            {
                                Console.WriteLine(ConfigStrings.RegisterCatalogItemTypesStepCompleteIndicator);
                            }

                            Console.Write(status.RegistrationStatus.StatusLabel);

                            if (status.IsComplete)
                            {
                                Console.WriteLine();
                                done = true;
                            }
                        }
                    }

                    if (!done)
                    {
                        lastStatusIndex = lastStepIndex;
                        // The time limit of 30 * 60 = 1800 seconds is checked after each pass, so
                        // one last poll can begin just before the limit.
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                    }

                    if (done)
                    {
                        break;
                    }
                }
                while (stopwatch.Elapsed.TotalSeconds < 30 * 60);

                if (!done)
                {
                    // Reached only when the time limit passes before a completed status is seen.
                    // The general catch turns it into exit code 1.
                    throw new TimeoutException(ConfigStrings.ErrorRegisteringCatalogTypesTimeout);
                }
            }
            catch (Exception e)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(e);
                }
                else
                {
                    Console.WriteLine(e.Message);
                }

                return 1;
            }

            return 0;
        }
    }
}
