/*
 * Registers the UpgradeVirtualMachineSecurity subcommand, which calls
 * Upgrade.UpgradeVirtualMachineToSecurityAssociations once. Unlike the governance and bug-fix
 * commands, it prints no start or completion lines, only an exception when one occurs.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradeVirtualMachineSecurityCommand
    {
        /// <summary>
        /// Defines the virtual machine security upgrade command.
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                // Verbose is the only argument this subcommand defines.
                return new CommandLineSubCommand
                {
                    IndexName = "UpgradeVirtualMachineSecurity",
                    HelpMessage = ConfigStrings.UpgradeVirtualMachineSecurityCommandHelpMessage,
                    CommandLineArguments =
                    {
                        Arguments.Verbose(),
                    },
                    ExecuteCommand = Execute,
                };
            }
        }

        /// <summary>
        /// Upgrades the VirtualMachine's Security.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            try
            {
                Upgrade.UpgradeVirtualMachineToSecurityAssociations();
            }
            catch (Exception exception)
            {
                // The verbose flag chooses between the full exception text with stack trace and
                // the message alone.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(exception);
                }
                else
                {
                    Console.WriteLine(exception.Message);
                }

                // Exit code 1 marks failure; the 0 below marks a call that returned normally.
                return 1;
            }

            return 0;
        }
    }
}
