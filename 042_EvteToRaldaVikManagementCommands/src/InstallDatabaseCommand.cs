/*
 * Implements the install-db subcommand of the installer. The CommandDefinition getter builds a
 * subcommand whose arguments are filled from metadata and whose handler is Execute. Program
 * registers this subcommand with its parser, which calls Execute when install-db is chosen.
 * Execute maps the parsed arguments into DatabaseInstallParameters through the same metadata, adds
 * the VAMI settings, and passes them to DatabaseInstaller.Install, turning the result into an exit
 * code.
 */
using System;
using WellaNor.Common.Parsing;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    internal static class InstallDatabaseCommand
    {
        #region Properties

        /// <summary>
        /// Each read builds a fresh subcommand and repopulates its arguments, so the two reads
        /// inside Execute each get a new instance rather than the one registered with the parser.
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                var command = new CommandLineSubCommand()
                {
                    IndexName = "install-db",
                    ExecuteCommand = Execute,
                };

                ParsingHelper.PopulateCommandLineArgumentsFromMetadata(command);

                return command;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Executes the command by doing the following:
        /// 1. Creates a new DatabaseInstallParameters object that contains the given arguments.
        /// 2. Calls the DB installer method with the parameters object.
        /// </summary>
        /// <param name="parser">CommandLineParser containing the arguments to be parsed.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            bool status = false;
            // Verbose mode decides where debugger messages go, and whether a caught exception is
            // printed in full or only its message.
            bool IsVerbose = parser.IsArgumentSet(Arguments.VerboseIndex);

            try
            {
                var commandParams = new DatabaseInstallParameters();
                var metadataCommand = ParsingHelper.GetMetadataForCommand(CommandDefinition.IndexName);
                MetadataHelper.ParseInputParameters(
                    metadataCommand, commandParams, parameterName => ParsingHelper.ParseParameter(parser, CommandDefinition, parameterName));

                ParsingHelper.SetVirtualApplianceManagementInterfaceParameters(parser, commandParams);

                status = DatabaseInstaller.Install(commandParams, EventHandlingHelper.WriteOutputToConsole, IsVerbose ? new NotifyDebuggerEventHandler(EventHandlingHelper.WriteInLogAndConsole) : new NotifyDebuggerEventHandler(EventHandlingHelper.WriteInLog), null, EventHandlingHelper.BreakInstallation);
            }
            catch (Exception e)
            {
                // If we have any failure, we should return non-zero error code
                if (IsVerbose)
                {
                    Console.WriteLine(e);
                }
                else
                {
                    Console.WriteLine(e.Message);
                }

                return 1;
            }

            // Success maps to exit code 0; a false result from Install gives 1, the same code as a
            // caught exception.
            return status ? 0 : 1;
        }
        #endregion // Methods
    }
}
