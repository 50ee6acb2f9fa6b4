/*
 * Entry point of a console configuration tool that runs one named subcommand per invocation. It
 * registers entity resources, builds a parser holding the definition of every available
 * subcommand, then parses the arguments and executes the selected subcommand's handler. The
 * handler's integer result becomes the process exit code. A parse error is reported and mapped to
 * exit code 1. A closing message reports success or failure from that code.
 */
using System.Diagnostics.CodeAnalysis;
using WellaNor.Common.Entity;
using WellaNor.Common.Parsing;
using EvteTo.VcacConfig.ComponentRegistryCommands;
using EvteTo.VcacConfig.ManagementEndpointCommands;
using EvteTo.VcacConfig.ServiceCatalogCommands;
using EvteTo.VcacConfig.SynchronizationCommands;
using EvteTo.VcacConfig.UIRegistrationCommands;
using EvteTo.VcacConfig.UpgradeCommands;

namespace EvteTo.VcacConfig
{
    public static class Program
    {
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public static int Main(string[] args)
        {
            EntityResources.Register();
            int returnValue;
            // Each CommandDefinition property builds a definition pairing the subcommand's index
            // name with its help text, accepted arguments and handler delegate. The parser matches
            // the first argument against these names, so the list here is the full set of commands
            // the tool can run.
            var argParser = new CommandLineParser
            {
                SubCommands =
                {
                    SetHttpsBindingCommand.CommandDefinition,
                    RegisterUIPluginCommand.CommandDefinition,
                    RegisterUIFormsPluginCommand.CommandDefinition,
                    GetServerCertificatesCommand.CommandDefinition,
                    UpdateServerCertificatesCommand.CommandDefinition,
                    RegisterSolutionUserCommand.CommandDefinition,
                    RegisterSolutionClientsCommand.CommandDefinition,
                    RegisterEndpointCommand.CommandDefinition,
                    RemoveEndpointCommand.CommandDefinition,
                    MoveRegistrationDataToDBCommand.CommandDefinition,
                    MoveRegistrationDataToFileCommand.CommandDefinition,
                    RemoveSolutionUserCertFromStoreCommand.CommandDefinition,
                    DeleteOldServicesCommand.CommandDefinition,
                    CheckServerCertificatesCommand.CommandDefinition,
                    RegisterCatalogTypes.CommandDefinition,
                    RegisterCatalogTypesAsync.CommandDefinition,
                    RegisterNotificationScenariosCommand.CommandDefinition,
                    RegisterNodeCommand.CommandDefinition,
                    SynchronizeDatabasesCommand.CommandDefinition,
                    UpgradeAdministratorsCommand.CommandDefinition,
                    UpgradeVirtualMachineSecurityCommand.CommandDefinition,
                    UpgradeArchiveDayTo62Command.CommandDefinition,
                    UpdateSolutionUserCertificateCommand.CommandDefinition,
                    UpgradeMachineBlueprintsCommand.CommandDefinition,
                    UpgradeBuildProfilesCommand.CommandDefinition,
                    UpgradePropertyDefinitionsCommand.CommandDefinition,
                    UpgradeGovernanceCommand.CommandDefinition,
                    TurnUpgradeFlagOffCommand.CommandDefinition,
                    UpgradeEndpointsCommand.CommandDefinition,
                    FixVirtualMachinesCommand.CommandDefinition,
                    UpgradeBugFixesCommand.CommandDefinition
                },
            };

            try
            {
                // Parse has to run first: ExecuteSubCommand acts on the subcommand and arguments
                // that Parse recorded, and returns the handler's integer result.
                argParser.Parse(args);
                returnValue = argParser.ExecuteSubCommand();
            }
            catch (CommandParseException e)
            {
                System.Console.WriteLine(ConfigStrings.ErrorParsingCommand);
                System.Console.WriteLine(e.Message);
                returnValue = 1;
            }

            // Only a positive code counts as failure. A handler returning 0 or a negative value,
            // for example -1, prints the success message, yet the process still exits with that
            // value.
            if (returnValue > 0)
            {
                System.Console.WriteLine(ConfigStrings.CommandFailed);
            }
            else
            {
                System.Console.WriteLine(ConfigStrings.CommandCompletedSuccessfully);
            }

            // The value returned from Main is the process exit code, so calling scripts see 0 for
            // success and 1 for the failures produced above.
            return returnValue;
        }
    }
}
