/*
 * Defines the subcommand that registers catalog item types with the service catalog. Its only
 * argument is the verbose flag, and its Execute handler blocks on the asynchronous registration
 * and turns the outcome into an exit code: 0 on success, 1 on a false result or any exception.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.ServiceCatalogCommands
{
    internal static class RegisterCatalogTypes
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "RegisterCatalogTypes",
                    HelpMessage = ConfigStrings.CmdRegisterRegisterCatalogTypesHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments = { Arguments.Verbose() }
                };
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                System.Console.WriteLine(ConfigStrings.RegisterCatalogItemTypesTaskStart);
                // GetAwaiter().GetResult() blocks until the task finishes. Unlike .Result, it
                // rethrows the task's original exception rather than an AggregateException, so the
                // catch below prints the real error message.
                bool registrationSucceeded = Registration.RegisterWithServiceCatalog().GetAwaiter().GetResult();
                if(!registrationSucceeded)
                {
                    // A false result is turned into an exception so that it goes through the same
                    // reporting path and exit code 1 as a thrown error.
                    throw new System.TimeoutException(ConfigStrings.ErrorRegisteringCatalogTypesTimeout);
                }
                System.Console.WriteLine(ConfigStrings.RegisterCatalogItemTypesTaskSuccess);
            }
            catch (System.Exception e)
            {
                // With verbose set, the whole exception is printed, including its type, stack
                // trace and inner exceptions. Otherwise only the message is shown.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    System.Console.WriteLine(e);
                }
                else
                {
                    System.Console.WriteLine(e.Message);
                }
                return 1;
            }

            return 0;
        }
    }
}
