/*
 * Registers the FixVirtualMachines subcommand, whose Execute fetches the blueprint list from Cafe,
 * hands it to Upgrade.FixVMsWithNullBlueprint and then returns 0.
 */
using System.Diagnostics.CodeAnalysis;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class FixVirtualMachinesCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "FixVirtualMachines",
                    HelpMessage = ConfigStrings.FixVirtualMachinesComandHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        LocalArguments.Duration(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
           // The list loaded here is what the fix step receives. An exception from this call or
           // the next one is not caught in this method, so it is not turned into exit code 1.
           var blueprints = CafeBlueprints.GetBlueprintsFromCafe();

           Upgrade.FixVMsWithNullBlueprint(blueprints);

           return 0;
        }
    }
}
