/*
 * Defines the subcommand that runs the administrator upgrade step. Execute calls the upgrade once
 * and returns 0 if it completes, or 1 if it throws. Execute is private, yet the parser can still
 * run it through the delegate stored in the definition.
 */
using System.Diagnostics.CodeAnalysis;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradeAdministratorsCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "UpgradeAdministrators",
                    HelpMessage = ConfigStrings.UpgradeAdministratorsCommandHelpMessage,
                    CommandLineArguments =
                    {
                        Arguments.Verbose(),
                    },
                    ExecuteCommand = Execute
                };
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            try
            {
                // No result is inspected, so finishing without an exception is the only success
                // signal.
                Upgrade.UpgradeAdministrators();
            }
            catch (System.Exception e)
            {
                // The verbose flag selects between printing the whole exception, with its stack
                // trace, and printing just its message.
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
