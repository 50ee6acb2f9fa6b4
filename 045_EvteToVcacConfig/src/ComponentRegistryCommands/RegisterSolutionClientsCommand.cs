/*
 * Registers this machine as a solution client with the component registry and writes the resulting
 * registration data to a file. Execute collects the registry URL, tenant, credentials and trust
 * options, then builds a RegistrationData that holds the thumbprints of the certificates the
 * registry presents. It optionally removes an existing solution client certificate and then loops:
 * it registers when no valid certificate exists, or reuses the existing one and updates an
 * application config file. A failure caused by an untrusted certificate can be answered by
 * trusting that certificate, automatically or after asking the user, and trying again. The file is
 * written only once the loop ends without an exception.
 */
namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Security.Cryptography.X509Certificates;
    using System.Web.Http;
    using WellaNor.Common;
    using WellaNor.Common.Client;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the RegisterSolutionUser Routine. Used to manage server certificates.
    /// </summary>
    internal static class RegisterSolutionClientsCommand
    {
        /// <summary>
        /// Gets the command line definition for command RegisterSolutionClients
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "RegisterSolutionClients",
                    HelpMessage = ConfigStrings.CmdRegisterSolutionClientsHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        LocalArguments.ComponentRegistryUrl(),
                        Arguments.TenantId(),
                        LocalArguments.CafeUserName(),
                        LocalArguments.CafePassword(),
                        Arguments.AlwaysTrustCerts(),
                        LocalArguments.InteractiveCerts(),
                        LocalArguments.ApproveThumbprints(),
                        LocalArguments.AllowMultipleInstances(),
                        Arguments.FileName(ConfigStrings.ArgFileNameHelpMessage),
                        LocalArguments.UpdateSolutionClients(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Creates a HTTP connection using specified data to retrieve server certificates and register them.
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // Get Command
                Uri cafeServiceUri = new Uri(parser.GetArgument(LocalArguments.ComponentRegistryUrlIndex));
                string tenantId = parser.GetArgument(Arguments.TenantIdIndex);
                string userName = parser.GetArgument(LocalArguments.CafeUserNameIndex);
                string password = parser.GetArgument(LocalArguments.CafePasswordIndex);
                bool alwaysTrustCerts = parser.IsArgumentSet(Arguments.AlwaysTrustCertsIndex);
                bool trustCertsInteractively = parser.IsArgumentSet(LocalArguments.InteractiveCertsIndex);
                string trustedCertificateThumbprints = parser.GetArgument(LocalArguments.ApproveThumbprintsIndex);
                string fileName = parser.GetArgument(Arguments.FileNameIndex);
                // registerOnlyOne is the inverse of the AllowMultipleInstances switch: true unless
                // that switch is given.
                bool registerOnlyOne = !parser.IsArgumentSet(LocalArguments.AllowMultipleInstancesIndex);
                bool updateSolutionClients = parser.IsArgumentSet(LocalArguments.UpdateSolutionClientsIndex);

                RegistrationData regData = null;
                // Contacts the registry URL, prints each certificate it presents and returns a
                // RegistrationData already holding their thumbprints; the URL string is parsed
                // again inside that method.
                regData = GetServerCertificatesCommand.GetServerCertificatesInRegData(parser.IsArgumentSet(Arguments.VerboseIndex), parser.GetArgument(LocalArguments.ComponentRegistryUrlIndex));
                
                regData.SetComponentRegistryInfo(cafeServiceUri, tenantId);

                // In the update mode we need to remove any solution client certificates that are installed in the 
                // machine store as we are creating a new one.
                if (updateSolutionClients)
                {
                    X509Certificate2 certificate = Certificates.GetValidOrRemoveInvalidSolutionClientCertificate();
                    // A returned certificate is removed here so that the lookup inside the loop
                    // does not find that same certificate and reuse it.
                    if (certificate != null)
                    {
                        Certificates.RemoveCertificate(certificate);
                    }
                }

                if (trustedCertificateThumbprints != null)
                {
                    // Splits on commas only, with no trimming: "AB12,CD34" gives two entries,
                    // while "AB12, CD34" keeps a leading space in the second.
                    string[] thumbprints = trustedCertificateThumbprints.Split(',');
                    regData.SetTrustedThumbprints(thumbprints); 
                }

                bool firstRegister = true;
                string currentThumbprint = null;
                // Each pass either clears firstRegister or throws; it stays true only after a
                // certificate has just been trusted, which makes the loop try again.
                // currentThumbprint holds the hash trusted on the latest retry.
                while (firstRegister)
                {
                    try
                    {
                        X509Certificate2 existingCertificate = Certificates.GetValidOrRemoveInvalidSolutionClientCertificate();
                        if (null == existingCertificate)
                        {
                            Registration.RegisterSolutionUser(regData, userName, password, registerOnlyOne, true);
                            firstRegister = false;
                        }
                        else
                        {
                            // The existing certificate is recorded with empty GUIDs before the
                            // data is written into an application config.
                            regData.AddSolutionInfo(existingCertificate, Guid.Empty, Guid.Empty);
                            // The second config path is tried only when the first update returns
                            // false, and the warning prints only if both return false; the
                            // already-exists message follows either way.
                            if (!Registration.UpdateAppConfigFile(@"..\WellaNor.DEM.exe.config", regData, null)
                                && !Registration.UpdateAppConfigFile(@"..\VRMAgent.exe.config", regData, null))
                            {
                                Console.WriteLine(ConfigStrings.RegisterSolutionClientsAppConfigUpdationIssue);
                            }
                            
                            Console.WriteLine(ConfigStrings.RegisterSolutionClientsCertificateAlreadyExists);
                            firstRegister = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Exception testException = ex;
                        UntrustedCertificateException untrustedCert = null;

                        // Walks the InnerException chain, because the trust error may arrive
                        // wrapped, for example in an AggregateException from an asynchronous call;
                        // the first match found is used.
                        while (testException != null)
                        {
                            untrustedCert = testException as UntrustedCertificateException;
                            if (untrustedCert != null)
                            {
                                break;
                            }

                            testException = testException.InnerException;
                        }

                        if (untrustedCert != null)
                        {
                            // If the certificate trusted on the previous pass fails again,
                            // trusting it once more would not help, so the loop stops. Only the
                            // latest hash is compared: H1, then H2, then H1 again would still
                            // retry a third time.
                            if (currentThumbprint != null && currentThumbprint.Equals(untrustedCert.CertificateHash))
                            {
                                // Throwing the found exception itself sends it to the general
                                // catch below rather than the AggregateException handler, and
                                // restarts its stack trace from here.
                                throw untrustedCert;
                            }
                            else
                            {
                                // AlwaysTrustCerts is checked first, so it wins when the
                                // interactive switch is also set; the hash is added without
                                // asking.
                                if (alwaysTrustCerts)
                                {
                                    Console.WriteLine(
                                        ConfigStrings.CertificateAddedToVcacTrustStore, 
                                        untrustedCert.Certificate.Subject);
                                
                                    regData.AddTrustedThumbprint(untrustedCert.CertificateHash);
                                    currentThumbprint = untrustedCert.CertificateHash;
                                }
                                else if (trustCertsInteractively)
                                {
                                    // The dialog needs an X509Certificate2, so a plain
                                    // X509Certificate is converted. The user is then asked whether
                                    // to trust it; if accepted, the hash is added to the trusted
                                    // list, otherwise the original exception is passed on.
                                    X509Certificate2 certificate = untrustedCert.Certificate as X509Certificate2;

                                    if (certificate == null)
                                    {
                                        certificate = new X509Certificate2(untrustedCert.Certificate);
                                    }

                                    X509Certificate2UI.DisplayCertificate(certificate);
                                    Console.Write("Trust this certificate? (Y/N): ");
                                    string answer = Console.ReadLine();
                                    // A null answer at end of input, or any answer that does not
                                    // start with Y after trimming, such as "n" or an empty line,
                                    // rethrows; " yes" is accepted.
                                    if (answer == null || !answer.Trim().StartsWith("Y", StringComparison.OrdinalIgnoreCase))
                                    {
                                        throw;
                                    }

                                    regData.AddTrustedThumbprint(untrustedCert.CertificateHash);
                                    currentThumbprint = untrustedCert.CertificateHash;
                                }
                                else
                                {
                                    // With neither trust option set, the original exception is
                                    // passed on unchanged.
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            // Failures not caused by an untrusted certificate leave the loop at
                            // once.
                            throw;
                        }
                    }
                }

                // Reached only after the loop exits normally, so any failure above skips writing
                // the file.
                regData.StoreRegistrationDataInFile(fileName);
            }
            catch (AggregateException ae)
            {
                // GetBaseException returns the innermost exception, so the root cause is shown
                // rather than the aggregate wrapper's message.
                Exception ex = ae.GetBaseException();
                HttpResponseException httpEx = ex as HttpResponseException;
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(ex);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }

                if (httpEx != null)
                {
                    // For an HTTP failure the status is printed as a number and a name, for
                    // example 404 and NotFound, followed by the reason phrase.
                    Console.WriteLine(ConfigStrings.HttpResponse, (int)httpEx.Response.StatusCode, httpEx.Response.StatusCode, httpEx.Response.ReasonPhrase);
                }

                return 1;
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
