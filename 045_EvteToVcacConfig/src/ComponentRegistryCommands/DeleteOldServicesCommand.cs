namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the DeleteOldServices Routine. Used to remove old services from the Component Registry.
    /// </summary>
    internal static class DeleteOldServicesCommand
    {
        /// <summary>
        /// Gets the command line definition for command DeleteOldServices
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            // The only argument is Verbose.
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "DeleteOldServices",
                    HelpMessage = ConfigStrings.CmdDeleteOldServicesCommandHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// cleans up the component registry by removing all services that are either not working or running
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // All decisions about which services count as old are made inside this call.
                Registration.DeleteOldServices();
            }
            catch (Exception e)
            {
                // Verbose mode prints the whole exception with its stack trace; otherwise only the
                // message.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(e);
                }
                else
                {
                    Console.WriteLine(e.Message);
                }

                return 1;
            }

            return 0;
        }
    }
}
