/*
 * Registers the UpgradeGovernance subcommand, which wraps a single call to
 * Upgrade.UpgradeGovernance in start and completion lines and maps a failure to exit code 1.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradeGovernanceCommand
    {
        /// <summary>
        /// Defines the Governance upgrade command.
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                // A new definition object is built each time this property is read.
                return new CommandLineSubCommand
                {
                    IndexName = "UpgradeGovernance",
                    HelpMessage = ConfigStrings.UpgradeGovernanceCommandHelpMessage,
                    CommandLineArguments =
                    {
                        Arguments.Verbose(),
                    },
                    ExecuteCommand = Execute,
                };
            }
        }

        /// <summary>
        /// Upgrades the catalog items governance policies.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            // Printed before the try, so a failed run shows the start line, then the error text,
            // and no completion line.
            Console.WriteLine(ConfigStrings.UpgradeGovernanceCommand_Log_Start);

            try
            {
                Upgrade.UpgradeGovernance();
            }
            catch (Exception exception)
            {
                // Verbose output prints the full exception through ToString; otherwise only its
                // Message is shown.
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

            // Reached only if UpgradeGovernance returned without throwing.
            Console.WriteLine(ConfigStrings.UpgradeGovernanceCommand_Log_Complete);

            return 0;
        }
    }
}
