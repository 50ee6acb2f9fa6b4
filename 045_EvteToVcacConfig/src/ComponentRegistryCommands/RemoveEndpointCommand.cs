/*
 * Removes endpoint registrations from the component registry, optionally limited to one endpoint
 * kind. CommandDefinition declares the endpoint specifier and verbose arguments. Execute checks a
 * given specifier against a fixed list and passes it to Registration.RemoveEndpoints, or passes
 * null when the specifier is absent. Invalid input and failures during removal are printed and
 * give exit code 1.
 */
namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the RemoveEndpoints Routine. Used to remove endpoint registration from Component registry
    /// </summary>
    internal static class RemoveEndpointCommand
    {
        /// <summary>
        /// Gets the command line definition for command RemoveEndpoints
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "RemoveEndpoint",
                    HelpMessage = ConfigStrings.CmdRemoveEndpointsHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        LocalArguments.EndpointSpecifier(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Creates a HTTP connection using specified data to remove all endpoint registeration information.
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                string endpointSpecifier = parser.GetArgument(LocalArguments.EndpointSpecifierIndex);
                
                // An absent specifier skips validation and is passed on as null.
                if (endpointSpecifier != null)
                {
                    // This list adds "ssl" to the four kinds the register command accepts. The
                    // match ignores case, so "UI" passes, and it is then passed on with its
                    // original casing.
                    string[] optionList = new string[] { "wapi", "ui", "repo", "status", "ssl" };
                    if (!optionList.Any(x => string.Equals(endpointSpecifier, x, StringComparison.OrdinalIgnoreCase)))
                    {
                        // The accepted options are printed before throwing, so the user sees them
                        // even without verbose, which otherwise prints only the message.
                        Console.WriteLine(
                            ConfigStrings.EndpointSpecifierOptions, 
                            string.Join(", ", optionList));
                        // This exception is caught by the method's own catch block, which turns
                        // the bad option into exit code 1.
                        throw new ArgumentOutOfRangeException(
                            "--endpoint", 
                            endpointSpecifier,
                            string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.EndpointSpecifierInvalid, endpointSpecifier));
                    }
                }

                Registration.RemoveEndpoints(endpointSpecifier);
            }
            catch (Exception e)
            {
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
