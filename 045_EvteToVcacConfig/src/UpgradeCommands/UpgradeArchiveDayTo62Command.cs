/*
 * Registers the UpgradeArchiveDayTo62 subcommand, a thin wrapper that calls
 * Upgrade.SetArchiveDaysTo62 and returns 0, or prints the exception and returns 1.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradeArchiveDayTo62Command
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "UpgradeArchiveDayTo62",
                    HelpMessage = ConfigStrings.UpgradeArchiveDayHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Sets the archive days to 62
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                Upgrade.SetArchiveDaysTo62();
            }
            catch (Exception exception)
            {
                // The verbose flag is this subcommand's only argument and changes only how much of
                // a failure is printed: the full ToString with stack trace, or the Message alone.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(exception);
                }
                else
                {
                    Console.WriteLine(exception.Message);
                }

                return 1;
            }

            // Success is signalled only by the call returning without an exception; no result
            // value is checked.
            return 0;
        }
    }
}
