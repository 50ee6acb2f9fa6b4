/*
 * Registers the UpgradeBugFixes subcommand, which prints a start line, removes two role
 * permissions through Upgrade in a fixed order, and prints a completion line. A failure prints the
 * exception and returns 1 without the completion line.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradeBugFixesCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "UpgradeBugFixes",
                    HelpMessage = ConfigStrings.UpgradeBugFixesCommandHelpMessage,
                    CommandLineArguments =
                    {
                        Arguments.Verbose(),
                    },
                    ExecuteCommand = Execute,
                };
            }
        }
        
        /// <summary>
        /// Private, so it is reached only through the ExecuteCommand delegate set in
        /// CommandDefinition.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            // The start line is printed outside the try, so it appears even when a later step
            // fails.
            Console.WriteLine(ConfigStrings.UpgradeBugFixesCommand_Log_Start);

            try
            {
                // These actions are maintenance operations that should be applied upon a upgrade
                // or restart until they are fixed so there is no flag to turn off as it has the potential
                // of running indefinitely

                Upgrade.DeleteManageAnyGroupPermissionOnSupportRole();
                
                // Runs only if the first deletion returned normally; if that one throws, this step
                // is skipped for the run.
                Upgrade.DeleteEditStorageReservationPoliciesAtRequestTimePermissionOnSharedAccessRole();      
            }
            catch (Exception exception)
            {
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

            // Printed only after both deletions succeed.
            Console.WriteLine(ConfigStrings.UpgradeBugFixesCommand_Log_Complete);

            return 0;
        }
    }
}
