/*
 * Builds and reads command-line arguments for the installer subcommands from XML metadata stored
 * under Management.Commands.AddIns. Each command's definition calls
 * PopulateCommandLineArgumentsFromMetadata to turn every metadata parameter into a
 * CommandLineArgument. At run time, ParseParameter turns the parsed values back into strings for
 * the metadata-driven fill, and SetVirtualApplianceManagementInterfaceParameters applies the host
 * and thumbprint arguments. GetMetadataForCommand is the lookup used both when building arguments
 * and when executing.
 */
namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using WellaNor.Common.Parsing;
    using EvteTo.RaldaVik.Installation.Common;

    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Parsing helper class for the commands layout.
    /// </summary>
    public static class ParsingHelper
    {
        /// <summary>
        /// List of commands with VAMI download.
        /// </summary>
        private static List<string> commandsWithVamiDownload = new List<string>
                                              {
                                                  "install-db",
                                                  "install-web",
                                                  "install-manager-service",
                                                  "install-dem",
                                                  "install-agent",
                                                  "run-prereq"
                                              };

        /// <summary>
        /// Parse the command which was retrieved from the command metadata.
        /// </summary>
        public static void PopulateCommandLineArgumentsFromMetadata(CommandLineSubCommand command)
        {
            if (command == null)
            {
                return;
            }

            CommandMetadata commandMetadata;

            try
            {
                // Only InvalidOperationException is caught; the help text then carries its message
                // and no arguments are added. Other exceptions propagate to the caller.
                commandMetadata = GetMetadataForCommand(command.IndexName);
            }
            catch (InvalidOperationException ex)
            {
                command.HelpMessage = RaldaVikInstallerStrings.ErrorLoadingMetadataForCommand.FormatString(command.IndexName, ex.Message);
                return;
            }

            if (commandMetadata != null)
            {
                command.HelpMessage = commandMetadata.Description;
                foreach (var parameter in commandMetadata.Input.Parameters)
                {
                    // An argument is mandatory only when OptionalIfProvided is null or empty, the
                    // parameter is required, and it is not a flag. A required value parameter with
                    // OptionalIfProvided empty gives true; setting OptionalIfProvided, or making
                    // it a flag, gives false. ShortName n and Name name give the flags -n and
                    // --name.
                    command.CommandLineArguments.Add(new CommandLineArgument
                    {
                        IndexName = parameter.Name,
                        HelpMessage = parameter.Description,
                        RequireArgument = String.IsNullOrEmpty(parameter.OptionalIfProvided) ? (parameter.IsRequired) && (!parameter.IsFlag) : false,
                        TakesValue = !parameter.IsFlag,
                        CommandFlags = { "-" + parameter.ShortName, "--" + parameter.Name },
                    });
                }

                // Host and thumbprint arguments are added only for the commands in the download
                // list; install-certificate is not in it.
                if (commandsWithVamiDownload.Contains(command.IndexName))
                {
                    command.CommandLineArguments.Add(Arguments.VirtualApplianceManagementInterfaceHost());
                    command.CommandLineArguments.Add(LocalArguments.VirtualApplianceManagementInterfaceThumbprint());
                }

                // Verbose is appended for every command whose metadata loaded, and the Execute
                // methods read it to choose their logging.
                command.CommandLineArguments.Add(Arguments.Verbose());
            }
            else
            {
                // With no metadata found, the help text says so and the command gets no arguments.
                command.HelpMessage = RaldaVikInstallerStrings.UnableToLoadCommandMetadata.FormatString(command.IndexName);
            }
        }

        /// <summary>
        /// Retrieves metadata for given command name.
        /// </summary>
        /// <param name="commandName">Command name for which to retrieve metadata.</param>
        /// <returns>Metadata for given command if found, otherwise null.</returns>
        public static CommandMetadata GetMetadataForCommand(string commandName)
        {
            CommandMetadata metadataForCommand = null;
            var metadataAbsolutePathDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Management.Commands.AddIns");

            if (Directory.Exists(metadataAbsolutePathDirectory))
            {
                // Every commands-package.xml file in the folder tree is searched. The first file
                // that yields metadata for the name wins, in the order GetFiles returns them.
                var metadataFiles = Directory.GetFiles(metadataAbsolutePathDirectory, "commands-package.xml", SearchOption.AllDirectories);

                foreach (var metadataFile in metadataFiles)
                {
                    metadataForCommand = MetadataHelper.GetCommandMetadata(commandName, metadataFile);

                    if (metadataForCommand != null)
                    {
                        return metadataForCommand;
                    }
                }
            }

            // Reached with null when the folder is missing, holds no such file, or no file defines
            // the command.
            return metadataForCommand;
        }

        /// <summary>
        /// Process the metadata parameters to check if the parameter type is a flag and return correct value.
        /// </summary>
        public static string ParseParameter(CommandLineParser parser, CommandLineSubCommand commandDefinition, string name)
        {
            // Matches on index name; an unknown name gives null and falls through to GetArgument.
            var argument = commandDefinition.CommandLineArguments.Where(arg => arg.IndexName == name).FirstOrDefault();
            if (argument != null && argument.TakesValue == false)
            {
                // For a flag, the value is whether the flag was given, rendered by bool.ToString
                // as "True" or "False".
                return parser.IsArgumentSet(name).ToString();
            }
            else
            {
                return parser.GetArgument(name);
            }
        }

        /// <summary>
        /// Sets virtual appliance management interface properties.
        /// </summary>
        public static void SetVirtualApplianceManagementInterfaceParameters(CommandLineParser parser, InstallParameters parameters)
        {
            // The ?? keeps the value already on the parameters when the flag was not given, so
            // these arguments only override; the commands call this after metadata parsing.
            parameters.VirtualApplianceManagementInterfaceHost = parser.GetArgument(Arguments.VirtualApplianceManagementInterfaceHostIndex) ??
                parameters.VirtualApplianceManagementInterfaceHost;
            parameters.VirtualApplianceManagementInterfaceThumbprint = parser.GetArgument(LocalArguments.VirtualApplianceManagementInterfaceThumbprintIndex) ??
                parameters.VirtualApplianceManagementInterfaceThumbprint;
        }
    }
}
