/*
 * Defines the install-agent subcommand and runs it. Its arguments come from the add-in metadata.
 * Execute fills an AgentInstallParameters from the parsed command line and lets the appliance host
 * and thumbprint flags override it. It then calls AgentInstaller.Install with the
 * EventHandlingHelper callbacks for output, debug logging and aborting. Any exception gives
 * ExitCode.Failed, including the one BreakInstallation throws, and so does a false result from
 * Install.
 */
namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    using System;
    using WellaNor.Common.Parsing;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Contains command definitions and methods to execute install-agent installation command.
    /// </summary>
    internal static class InstallAgentCommand
    {
        /// <summary>
        /// Defines the install-agent command.
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            // Each read builds a new command object and reloads its arguments from the metadata
            // files. Execute reads CommandDefinition more than once, so the metadata is scanned
            // each time.
            get
            {
                var command = new CommandLineSubCommand
                {
                    IndexName = "install-agent",
                    ExecuteCommand = Execute
                };

                ParsingHelper.PopulateCommandLineArgumentsFromMetadata(command);

                return command;
            }
        }

        /// <summary>
        /// Install and configure agent.
        /// </summary>
        /// <returns>0 if successful, 1 otherwise.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            var result = false;
            // Read before the try so the catch block can choose between printing the whole
            // exception and only its message.
            var isVerbose = parser.IsArgumentSet(Arguments.VerboseIndex);

            try
            {
                var installParameters = new AgentInstallParameters();

                // Metadata
                var commandMetadata = ParsingHelper.GetMetadataForCommand(CommandDefinition.IndexName);
                MetadataHelper.ParseInputParameters(commandMetadata, installParameters, (parameterName) =>
                                                                                        {
                                                                                            // Flag parameters come back as "True" or "False",
                                                                                            // and value parameters as the raw string from the
                                                                                            // command line.
                                                                                            return ParsingHelper.ParseParameter(parser, CommandDefinition, parameterName);
                                                                                        });
                // Local Parameters
                ParsingHelper.SetVirtualApplianceManagementInterfaceParameters(parser, installParameters);

                // With --verbose set, debug messages go to both the console and
                // InstallationCommands.log; otherwise they go only to the log. The cast gives both
                // branches of the conditional the delegate type the installer takes.
                result = AgentInstaller.Install(installParameters, EventHandlingHelper.WriteOutputToConsole, isVerbose ? (NotifyDebuggerEventHandler)EventHandlingHelper.WriteInLogAndConsole : EventHandlingHelper.WriteInLog, EventHandlingHelper.BreakInstallation);
            }
            catch (Exception ex)
            {
                if (isVerbose)
                {
                    Console.WriteLine(ex);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }

                // Returning here skips the result check, so a thrown exception and a false result
                // both end in the same exit code.
                return (int)ExitCode.Failed;
            }

            if (!result)
            {
                return (int)ExitCode.Failed;
            }

            return (int)ExitCode.Success;
        }
    }
}
