namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;
    using WellaNor.Common;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the RegisterEndpoints Routine. Used to register endpoints with the Component Registry.
    /// </summary>
    internal static class RegisterEndpointCommand
    {
        /// <summary>
        /// Gets the command line definition for command RegisterEndpoints
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            // A new definition is built on every get.
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "RegisterEndpoint",
                    HelpMessage = ConfigStrings.CmdRegisterEndpointsHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        LocalArguments.EndpointUrl(),
                        LocalArguments.EndpointSpecifier(),
                        LocalArguments.EndpointCertificateThumbprint(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Creates a HTTP connection using specified data to register the enpoint that certificate is referring to
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // Get Command
                string endpointUrlStr = parser.GetArgument(LocalArguments.EndpointURLIndex);
                // RelativeOrAbsolute accepts relative strings too, so a URL with no scheme does
                // not throw here.
                Uri uriOfEndpoint = new Uri(endpointUrlStr, UriKind.RelativeOrAbsolute);

                string certificateThumbprint = parser.GetArgument(LocalArguments.EndpointCertificateThumbprintIndex);
                X509Certificate2 cert = null;

                // If we are given a thumbprint, we will search for a certificate with the thumbprint
                // in the Machine My Store. Else the @cert will stay null.

                if (!string.IsNullOrEmpty(certificateThumbprint))
                {
                    // Colons and spaces are removed, so a value like "AB:CD EF" is searched as
                    // "ABCDEF".
                    certificateThumbprint = certificateThumbprint.Trim().Replace(":", string.Empty).Replace(" ", string.Empty);

                    X509Certificate2Collection certs = Certificates.GetCertificatesByThumbprint
                        (certificateThumbprint, StoreName.My, StoreLocation.LocalMachine);

                    // Zero matches or more than one match leave cert null. A message is printed,
                    // and the command fails without registering.
                    if (null != certs && certs.Count == 1)
                    {
                        cert = certs[0];
                    }
                    else
                    {
                        Console.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                           ConfigStrings.ErrorLocatingCertificateByThumbprint, certificateThumbprint));
                        return 1;
                    }
                }

                string endpointSpecifier = parser.GetArgument(LocalArguments.EndpointSpecifierIndex);
                if (endpointSpecifier != null)
                {
                    // Registration does not accept "ssl", unlike removal. The match ignores case.
                    string[] optionList = new string[] { "wapi", "ui", "repo", "status" };
                    if (!optionList.Any(x => string.Equals(endpointSpecifier, x, StringComparison.OrdinalIgnoreCase)))
                    {
                        Console.WriteLine(
                            ConfigStrings.EndpointSpecifierOptions, 
                            string.Join(", ", optionList));
                        // The parameter name is the command-line switch, so the message points the
                        // user to that option.
                        throw new ArgumentOutOfRangeException(
                            "--endpoint", 
                            endpointSpecifier,
                            string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigStrings.EndpointSpecifierInvalid, endpointSpecifier));
                    }
                }
                
                // Both the specifier and cert may be null at this point.
                Registration.RegisterEndpoints(endpointSpecifier, uriOfEndpoint, cert);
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
