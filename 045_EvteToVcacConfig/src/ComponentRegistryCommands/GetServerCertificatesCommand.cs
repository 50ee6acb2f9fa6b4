namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.Remoting.Metadata.W3cXsd2001;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the RetrieveServerCertificates Routine. Used to retrieve server certificates from different endpoints.
    /// </summary>
    internal static class GetServerCertificatesCommand
    {
        /// <summary>
        /// Gets the command line definition for command GetServerCertificates
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            // A new definition is built on every get.
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "GetServerCertificates",
                    HelpMessage = string.Format(CultureInfo.InvariantCulture, ConfigStrings.CmdGetServerCertificatesMessage, "<FileName>"),
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        LocalArguments.ComponentRegistryUrl(),
                        Arguments.FileName(ConfigStrings.ArgFileNameHelpMessage, required: false),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Retrieve Server Certificates on all endpoints.
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            // The file argument is optional here; without it the certificates are only retrieved
            // and printed.
            string fileName = parser.GetArgument(Arguments.FileNameIndex); // may be null
            RegistrationData regData = GetServerCertificatesInRegData(parser.IsArgumentSet(Arguments.VerboseIndex), parser.GetArgument(LocalArguments.ComponentRegistryUrlIndex));
            // A null regData means retrieval failed and the error has already been printed.
            if (null == regData)
            {
                return 1;
            }

            if (fileName != null)
            {
                regData.StoreRegistrationDataInFile(fileName);
            }

            return 0;
        }

        /// <summary>
        /// Retrieve Server Certificates on all endpoints.
        /// </summary>
        /// <param name="verbose">verbose flag</param>
        /// <param name="componentRegistryUrl">cr URL</param>
        /// <returns>The registration data holding the trusted thumbprints, or null on error.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static RegistrationData GetServerCertificatesInRegData(bool verbose, string componentRegistryUrl)
        {
            // Returns null, not an exception, on any failure. This includes an invalid or null URL
            // passed to the Uri constructor.
            RegistrationData regData = new RegistrationData();
            try
            {
                Uri uriGetTrustStoreFrom = new Uri(componentRegistryUrl);
                X509Certificate2Collection endpointCertificateList = Registration.RetrieveServerCertificates(uriGetTrustStoreFrom);

                foreach (X509Certificate2 endpointCertificate in endpointCertificateList)
                {
                    string endpointThumbprintString;
                    using (SHA256 alg = new SHA256CryptoServiceProvider())
                    {
                        // The SHA-256 hash of the raw certificate is only displayed to the user.
                        byte[] certHash = alg.ComputeHash(endpointCertificate.GetRawCertData());
                        endpointThumbprintString = new SoapHexBinary(certHash).ToString();
                    }

                    Console.WriteLine(string.Format(CultureInfo.CurrentCulture, ConfigStrings.CertificateInformationRecord, endpointCertificate.Subject.ToString(), endpointThumbprintString));
                    // What is stored is GetCertHashString, the framework's SHA-1 hash, not the
                    // SHA-256 value printed above.
                    regData.AddTrustedThumbprint(endpointCertificate.GetCertHashString()); 
                }
            }
            catch (Exception e)
            {
                if (verbose)
                {
                    Console.WriteLine(e);
                }
                else
                {
                    Console.WriteLine(e.Message);
                }

                return null;
            }

            return regData;
        }
    }
}
