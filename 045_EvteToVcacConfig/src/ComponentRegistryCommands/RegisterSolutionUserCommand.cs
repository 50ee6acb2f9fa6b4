/*
 * Registers a solution user with the component registry and saves the resulting registration data
 * to the file given on the command line. CommandDefinition declares the arguments, and Execute
 * reads them and loads any existing data file or starts from empty data. It then sets the registry
 * URL, tenant and approved thumbprints, and calls Registration.RegisterSolutionUser in a retry
 * loop. When a call fails on an untrusted server certificate, the loop can trust that
 * certificate's hash and try again, either automatically or after asking the user. Success writes
 * the data file and returns 0; every failure is printed and returns 1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using WellaNor.Common;
using WellaNor.Common.Client;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client;
using System.Web.Http;
using EvteTo.Cafe;

namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    internal static class RegisterSolutionUserCommand
    {
        /// <summary>
        /// A new definition is built on each get. The file name is the only argument marked
        /// required here; it names the data file that Execute reads and then writes.
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                       {
                           IndexName = "RegisterSolutionUser",
                           HelpMessage = ConfigStrings.CmdRegisterSolutionUserHelpMessage,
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
                               Arguments.FileName(
                                   ConfigStrings.ArgFileNameHelpMessage,
                                   takesValue: true,
                                   required: true),
                               Arguments.Verbose(),
                           }
                       };
            }
        }
        
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Handle, display unhandled exceptions")]
        public static int Execute(CommandLineParser parser)
        {
            // The two catch blocks below turn every failure into exit code 1. Exit code 0 is
            // reached only after registration succeeds and the data file is written.
            try
            {
                // Get the inputs
                var registrationInfoLocation = new Uri(parser.GetArgument(LocalArguments.ComponentRegistryUrlIndex));
                var tenantId = parser.GetArgument(Arguments.TenantIdIndex);
                var adminUserName = parser.GetArgument(LocalArguments.CafeUserNameIndex);
                var adminPassword = parser.GetArgument(LocalArguments.CafePasswordIndex);
                var alwaysTrustCerts = parser.IsArgumentSet(Arguments.AlwaysTrustCertsIndex);
                var interactiveTrustCerts = parser.IsArgumentSet(LocalArguments.InteractiveCertsIndex);
                var approveThumbprints = parser.GetArgument(LocalArguments.ApproveThumbprintsIndex);
                // The same path is used for input and output: it is read if present and always
                // written after a successful registration.
                var registrationDataFile = parser.GetArgument(Arguments.FileNameIndex);
                
                var allowMultipleInstances = !parser.IsArgumentSet(LocalArguments.AllowMultipleInstancesIndex);

                // Optionally get the registration data from disk.
                RegistrationData registrationData;
                // A missing file is not an error. Registration starts from empty data, and
                // StoreRegistrationDataInFile creates the file at the end.
                if (File.Exists(registrationDataFile))
                {
                    registrationData = RegistrationData.ReadRegistrationDataFromFile(registrationDataFile);
                }
                else
                {
                    registrationData = new RegistrationData();
                }

                // Set the component registry service information.
                registrationData.SetComponentRegistryInfo(registrationInfoLocation, tenantId);

                // Record any approved thumbprints if specified.
                if (approveThumbprints != null)
                {
                    // Entries are split on commas only and are not trimmed. For example, "AB,CD"
                    // gives "AB" and "CD", but "AB, CD" keeps a leading space on " CD".
                    string[] thumbprints = approveThumbprints.Split(',');
                    registrationData.SetTrustedThumbprints(thumbprints);
                }

                // The loop ends only through a successful call or a throw. After each
                // untrusted-certificate failure it retries with that certificate's hash added to
                // the trusted list.
                bool unregistered = true;
                string lastApproved = null;
                
                while (unregistered)
                {
                    try
                    {
                        Registration.RegisterSolutionUser(
                            registrationData,
                            adminUserName,
                            adminPassword,
                            allowMultipleInstances,
                            solutionClientsCreation: false);

                        unregistered = false;
                    }
                    catch (Exception e)
                    {
                        // If the cert failed because it was not trusted - then add it to the list of 
                        // approved thumbprints.
                        Exception checkForUntrust = e;
                        UntrustedCertificateException untrustedCertificateException = null;
                        // Walks the InnerException chain so that an untrusted-certificate error
                        // wrapped in other exceptions, such as an AggregateException from an
                        // awaited call, is still found. The first match stops the walk.
                        while (checkForUntrust != null)
                        {
                            untrustedCertificateException = checkForUntrust as UntrustedCertificateException;
                            if (untrustedCertificateException != null)
                            {
                                break;
                            }

                            checkForUntrust = checkForUntrust.InnerException;
                        }

                        if (untrustedCertificateException != null)
                        {
                            // Check if the same cert failed again; this probably means the user didn't answer 'yes' 
                            // or that the certificate isn't highly ranked for some reason.
                            if (lastApproved != null && lastApproved.Equals(untrustedCertificateException.CertificateHash))
                            {
                                // Fail
                                throw untrustedCertificateException;
                            }
                            else if (alwaysTrustCerts)
                            {
                                // This branch is tested before the interactive one, so when both
                                // flags are set no prompt is shown and the certificate is trusted
                                // and reported.
                                Console.WriteLine(ConfigStrings.CertificateAddedToVcacTrustStore, untrustedCertificateException.Certificate.Subject);
                                registrationData.AddTrustedThumbprint(untrustedCertificateException.CertificateHash);
                                lastApproved = untrustedCertificateException.CertificateHash;
                            }
                            else if (interactiveTrustCerts)
                            {
                                // X509Certificate2UI.DisplayCertificate needs an X509Certificate2,
                                // so a plain X509Certificate is wrapped in a new one.
                                X509Certificate2 certificate = untrustedCertificateException.Certificate as X509Certificate2;
                                if (certificate == null)
                                {
                                    certificate = new X509Certificate2(untrustedCertificateException.Certificate);
                                }

                                // The user is asked whether to trust the displayed certificate;
                                // if accepted, the hash is added to the trusted list, otherwise
                                // the original exception is passed on.
                                X509Certificate2UI.DisplayCertificate(certificate);
                                Console.Write("Trust this certificate? (Y/N): ");
                                string answer = Console.ReadLine();
                                // A null answer (end of input) counts as a refusal. Any answer
                                // that starts with Y in either case after trimming, such as "
                                // yes", is accepted.
                                if (answer == null || !answer.Trim().StartsWith("Y", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Rethrows the exception caught by this block, not the
                                    // untrusted-certificate exception found inside it, so it
                                    // reaches the matching outer catch unchanged.
                                    throw;
                                }

                                registrationData.AddTrustedThumbprint(untrustedCertificateException.CertificateHash);
                                lastApproved = untrustedCertificateException.CertificateHash;
                            }
                            else
                            {
                                // With neither trust option set, an untrusted certificate ends the
                                // command.
                                throw;
                            }
                        }
                        else
                        {
                            // Failures unrelated to certificate trust are not retried.
                            throw;
                        }
                    }
                }

                // Store the information to disk.
                registrationData.StoreRegistrationDataInFile(registrationDataFile);
            }
            catch (AggregateException ag)
            {
                // Unpack the AggregateException (which should be the result of waiting for an async operation):
                Exception thrownException = ag.GetBaseException();
                // GetBaseException digs through the aggregate to the exception that caused it, so
                // the message shown is the real failure rather than the wrapper.
                HttpResponseException httpException = thrownException as HttpResponseException;
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(thrownException);
                }
                else
                {
                    Console.WriteLine(thrownException.Message);
                }

                if (httpException != null)
                {
                    // Prints the status code both as a number and as its enum name, for example
                    // 404 and NotFound, followed by the server's reason phrase.
                    Console.WriteLine(ConfigStrings.HttpResponse, (int)httpException.Response.StatusCode, httpException.Response.StatusCode, httpException.Response.ReasonPhrase);
                }

                return 1;
            }
            catch (Exception e)
            {
                // AggregateException is handled above. Every other exception lands here, including
                // untrusted-certificate errors rethrown from the retry loop without a wrapper.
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

            // Reached only after the loop succeeded and the data file was stored.
            return 0;
        }
    }
}
