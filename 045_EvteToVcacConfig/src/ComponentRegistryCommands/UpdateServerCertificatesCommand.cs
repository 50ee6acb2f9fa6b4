/*
 * Updates the comma-separated list of trusted certificate hashes stored in a SQL database holding
 * registration data. CommandDefinition pairs the SQL arguments so that server and database, and
 * user and password, are declared together. Execute builds a set of hashes from up to two sources.
 * The first is the list already in the database, when appending. The second is either the
 * thumbprints given on the command line or, when none are given, the SHA-256 hashes of the
 * certificates fetched from the component registry URL stored in the same database. The set is
 * joined and written back. Cryptographic failures get their own message; every failure returns 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using WellaNor.Common.Parsing;
using EvteTo.Cafe.Client;

namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    internal static class UpdateServerCertificatesCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                CommandLineArgument sqlDatabaseArg = Arguments.SqlDatabase(
                    ConfigStrings.ArgSqlDatbaseParameterHelpMessage,
                    takesValue: true,
                    required: true);
                CommandLineArgument sqlServerArg = Arguments.SqlServer(
                    ConfigStrings.ArgSqlServerParameterHelpMessage,
                    takesValue: true,
                    required: true);
                CommandLineArgument sqlEncryptArg = Arguments.SqlDatabaseEncryptConnection(
                    ConfigStrings.ArgSqlDatabaseEncryptConnectionParameterHelpMessage,
                    takesValue: false,
                    required: false);
                CommandLineArgument sqlUserArg = Arguments.SqlUserName();
                CommandLineArgument sqlPasswordArg = Arguments.SqlPassword();

                // Each argument lists its partner in DependsOn, so the database and server, and
                // the user name and password, are declared as pairs.
                sqlDatabaseArg.DependsOn.Add(sqlServerArg);
                sqlServerArg.DependsOn.Add(sqlDatabaseArg);
                sqlUserArg.DependsOn.Add(sqlPasswordArg);
                sqlPasswordArg.DependsOn.Add(sqlUserArg);
                
                return new CommandLineSubCommand
                {
                    IndexName = "UpdateServerCertificates",
                    HelpMessage = ConfigStrings.CmdUpdateServerCertificatesHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        sqlDatabaseArg,
                        sqlServerArg,
                        sqlEncryptArg,
                        sqlUserArg,
                        sqlPasswordArg,

                        LocalArguments.ApproveThumbprints(),
                        LocalArguments.AppendCerts(), Arguments.Verbose(),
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
            try
            {
                var sqlServer = parser.GetArgument(Arguments.SqlServerIndex);
                var database = parser.GetArgument(Arguments.SqlDatabaseIndex);
                // Encryption is a flag with no value; being present turns it on.
                var encrypt = parser.IsArgumentSet(Arguments.SqlDatabaseEncryptConnectionIndex);
                var user = parser.GetArgument(Arguments.SqlUserNameIndex);
                var password = parser.GetArgument(Arguments.SqlPasswordIndex);

                var approveThumbprintsArg = parser.GetArgument(LocalArguments.ApproveThumbprintsIndex);
                var appendArg = parser.IsArgumentSet(LocalArguments.AppendCertsIndex);

                // The set holds each hash once across all sources. For example, stored "A,B"
                // merged with given "B,C" gives A, B and C.
                HashSet<string> thumbprints = new HashSet<string>();
                if (appendArg)
                {
                    // The existing list is read only when appending. Without the append flag, the
                    // list written at the end replaces what the database held.
                    var trusted = RegistrationDataDB.GetTrustedCertificates(sqlServer, database, user, password, encrypt);
                    thumbprints.UnionWith(trusted.Split(','));
                }

                // Explicit thumbprints take precedence: the server is contacted for its
                // certificates only when none are given.
                if (approveThumbprintsArg != null)
                {
                    thumbprints.UnionWith(approveThumbprintsArg.Split(','));
                }
                else
                {
                    var registryUri = RegistrationDataDB.GetComponentRegistryInfo(sqlServer, database, user, password, encrypt);
                    // The registry address comes from the database itself, so the command needs no
                    // URL argument.
                    X509Certificate2Collection serverCerts = Registration.RetrieveServerCertificates(registryUri);

                    foreach (X509Certificate2 cert in serverCerts)
                    {
                        string certHash;
                        using (var sha = new SHA256CryptoServiceProvider())
                        {
                            // Hashes the raw DER bytes of the certificate with SHA-256, giving 32
                            // bytes, which SoapHexBinary renders as 64 hex characters. This is not
                            // the certificate's SHA-1 Thumbprint property.
                            byte[] certSha = sha.ComputeHash(cert.GetRawCertData());
                            certHash = new SoapHexBinary(certSha).ToString();
                        }

                        // Prints each fetched certificate's subject next to its hash so the
                        // operator can see what is being trusted.
                        Console.WriteLine(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                ConfigStrings.CertificateInformationRecord,
                                cert.Subject.ToString(),
                                certHash));

                        thumbprints.Add(certHash);
                    }
                }

                // HashSet enumeration order is not defined, so the order of entries in the stored
                // list is not guaranteed.
                string thumbprintListOutput = string.Join(",", thumbprints);

                // The whole list is written in one call, replacing the stored value.
                RegistrationDataDB.UpdateTrustedCertificates(sqlServer, database, user, password, encrypt, thumbprintListOutput);
            }
            catch (CryptographicException cryptoException)
            {
                // This catch must come before the general catch so that cryptographic failures,
                // for example while hashing, get the dedicated message instead of the raw
                // exception text.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    Console.WriteLine(ConfigStrings.CryptographicExceptionMessage + cryptoException);
                }
                else
                {
                    Console.WriteLine(ConfigStrings.CryptographicExceptionMessage);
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
