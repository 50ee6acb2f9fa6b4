/*
 * The first failing endpoint ends the whole command with exit code 1: endpoints earlier in the
 * list have already been processed, and later ones are not attempted in that run.
 */
using WellaNor.Common.Parsing;
using System;
using System.Diagnostics.CodeAnalysis;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    /// <summary>
    /// Subcommand that upgrades each RaldaVik endpoint found to need it, printing start and completion
    /// lines for each one.
    /// </summary>
    internal static class UpgradeEndpointsCommand
    {
        /// <summary>
        /// Defines the Endpoints upgrade command.
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "UpgradeEndpoints",
                    HelpMessage = ConfigStrings.UpgradeEndpointsCommandHelpMessage,
                    CommandLineArguments =
                    {
                        Arguments.Verbose(),
                    },
                    ExecuteCommand = Execute,
                };
            }
        }

        /// <summary>
        /// Upgrades the RaldaVik Endpoints that need an upgrade.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            try
            {
                var endpointsToUpgrade = Upgrade.FindRaldavikEndpointsToUpgrade();

                foreach (var endpoint in endpointsToUpgrade)
                {
                    // Id and Name fill the placeholders of the start message, so each log line
                    // identifies the endpoint by both.
                    Console.WriteLine(ConfigStrings.UpgradeEndpointsCommand_Log_Start, endpoint.Id, endpoint.Name);

                    // This inner catch covers one endpoint's upgrade; returning 1 from inside the
                    // loop abandons the remaining endpoints.
                    try
                    {
                        Upgrade.UpgradeRaldavikEndpoint(endpoint);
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

                    Console.WriteLine(ConfigStrings.UpgradeEndpointsCommand_Log_Complete, endpoint.Id, endpoint.Name);
                }
            }
            catch (Exception exception)
            {
                // The outer catch handles failures from finding the endpoints or from enumerating
                // the returned list, with the same verbose-dependent output.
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

            // Also returned when the list is empty, in which case nothing is printed.
            return 0;
        }
    }
}
