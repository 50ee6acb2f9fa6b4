/*
 * Defines the install-certificate subcommand and runs it. Arguments come from the add-in metadata,
 * and Execute fills a CertificateInstallParameters from the parsed values. It passes that to
 * CertificateInstaller.Install along with a console output callback. This command gets no
 * appliance host or thumbprint arguments, because its name is not in ParsingHelper's download
 * list. It passes no debug-logging or break callbacks.
 */
namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using WellaNor.Common.Parsing;
    using EvteTo.RaldaVik.Installation.Common;

    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Contains the command definition for install-certificate.
    /// </summary>
    internal static class InstallCertificateCommand
    {
        /// <summary>
        /// Defines the install-certificate command.
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            // A fresh command is built on every read and repopulated from the metadata files.
            get
            {
                var command = new CommandLineSubCommand
                {
                    IndexName = "install-certificate",
                    ExecuteCommand = Execute
                };

                ParsingHelper.PopulateCommandLineArgumentsFromMetadata(command);

                return command;
            }
        }

        /// <summary>
        /// Install the certificate.
        /// </summary>
        /// <returns>0 if successful, 1 otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            var result = false;
            var isVerbose = parser.IsArgumentSet(Arguments.VerboseIndex);

            try
            {
                var installParameters = new CertificateInstallParameters();

                // Metadata
                var commandMetadata = ParsingHelper.GetMetadataForCommand(CommandDefinition.IndexName);
                MetadataHelper.ParseInputParameters(commandMetadata, installParameters, (parameterName) =>
                                                                                        {
                                                                                            // Maps a metadata parameter name to its command-line
                                                                                            // string through ParsingHelper.ParseParameter.
                                                                                            return ParsingHelper.ParseParameter(parser, CommandDefinition, parameterName);
                                                                                        });

                CertificateInstaller.Install(installParameters, EventHandlingHelper.WriteOutputToConsole);

                // Install returns nothing, so success means it returned without throwing.
                result = true;
            }
            catch (Exception ex)
            {
                // Verbose mode prints the exception's ToString, which includes the type and stack
                // trace; otherwise only the message is printed.
                if (isVerbose)
                {
                    Console.WriteLine(ex);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }

                // Any failure while parsing parameters or installing ends here with
                // ExitCode.Failed.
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
