/*
 * Defines a command-line subcommand that finds the build profiles needing an upgrade and upgrades
 * them one at a time, writing a start line and a completion line for each profile. Any exception
 * ends the run with exit code 1: the whole exception is printed when the verbose argument is set,
 * otherwise only its message. A run that gets through every profile returns 0.
 */
using System;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client.Setup;

namespace EvteTo.VcacConfig.UpgradeCommands
{
    internal static class UpgradeBuildProfilesCommand
    {
        public static CommandLineSubCommand CommandDefinition => new CommandLineSubCommand
        {
            IndexName = "UpgradeBuildProfiles",
            HelpMessage = ConfigStrings.UpgradeBuildProfilesCommandHelpMessage,
            ExecuteCommand = Execute,
            CommandLineArguments =
            {
                Arguments.Verbose()
            }
        };

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int Execute(CommandLineParser parser)
        {
            try
            {
                // Gets profiles to be upgraded
                var profiles = Upgrade.FindBuildProfileToUpgrade();

                // Upgrades profiles found
                foreach (var profile in profiles)
                {
                    Console.WriteLine(ConfigStrings.UpgradeBuildProfilesCommand_Log_Start, profile.Item1, profile.Item2);
                    // Only the first tuple element is passed to the upgrade; the second appears
                    // just in the log lines.
                    Upgrade.UpgradeBuildProfile(profile.Item1);
                    Console.WriteLine(ConfigStrings.UpgradeBuildProfilesCommand_Log_Complete, profile.Item1, profile.Item2);
                }
            }
            catch (Exception ex)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(ex);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
                return 1;
            }

            return 0;
        }
    }
}
