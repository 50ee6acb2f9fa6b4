/*
 * Registers the TurnUpgradeFlagOff subcommand, which calls Upgrade.TurnUpgradePropertyOff and maps
 * the outcome to an exit code: 0 on success, or 1 after printing the exception.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class TurnUpgradeFlagOffCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "TurnUpgradeFlagOff",
                    HelpMessage = ConfigStrings.TurnUpgradeFlagOffCommandHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Turns off the UpgradeIsRequired Property
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                Upgrade.TurnUpgradePropertyOff();
            }
            catch (Exception exception)
            {
                // With the verbose flag the whole exception is printed through its ToString,
                // including type, stack trace and inner exceptions; otherwise only the message
                // appears.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(exception);
                }
                else
                {
                    Console.WriteLine(exception.Message);
                }

                // Returning 1 rather than rethrowing lets the caller treat the failure as a
                // process exit code.
                return 1;
            }

            return 0;
        }
    }
}
