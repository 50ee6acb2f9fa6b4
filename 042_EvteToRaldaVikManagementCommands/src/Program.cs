using System;
using WellaNor.Common.Parsing;

namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    /// <summary>
    /// Entry point: registers every sub-command, parses the arguments, runs the chosen one and maps
    /// its result to an exit code.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// The main entry point of the application.
        /// This method will execute the command specified in the arguments
        /// and display relevant errors to the user.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static int Main(string[] args)
        {
            int returnCode;
            var systemParser = new CommandLineParser
            {
                SubCommands =
                {
                    InstallDatabaseCommand.CommandDefinition,
                    InstallWebCommand.CommandDefinition,
                    InstallManagerServiceCommand.CommandDefinition,
                    InstallDemCommand.CommandDefinition,
                    InstallAgentCommand.CommandDefinition,
                    InstallCertificateCommand.CommandDefinition,
                    RunPrerequisitesCommand.CommandDefinition,
                },
            };

            // Only CommandParseException is caught here; other exceptions from a sub-command leave
            // Main unhandled, though the sub-commands shown catch their own.
            try
            {
                // Parse has to occur before running the command
                systemParser.Parse(args);

                // Run the command that was specified in the parser.
                returnCode = systemParser.ExecuteSubCommand();
            }
            catch (CommandParseException e)
            {
                Console.WriteLine(RaldaVikInstallerStrings.ErrorParsingCommand);
                Console.WriteLine(e.Message);

                // Parse errors share exit code 1 with command failures.
                returnCode = 1;
            }

            // Any positive code is reported as failure; 0 and negative codes print the success
            // message.
            if (returnCode > 0)
            {
                Console.WriteLine(RaldaVikInstallerStrings.CommandFailed);
            }
            else
            {
                Console.WriteLine(RaldaVikInstallerStrings.CommandCompletedSuccessfully);
            }

            return returnCode;
        }
    }
}
