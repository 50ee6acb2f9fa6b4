/*
 * Removes from the certificate store the certificates that belong to the solution user recorded in
 * an existing registration data file. The file name is the command's only required argument. The
 * file is read for its SolutionUserId, a name with a fixed prefix is built from that id, and the
 * name is passed to Certificates.RemoveCertificates. Any failure is printed and gives exit code 1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using WellaNor.Common;
using WellaNor.Common.Parsing;
using EvteTo.Cafe;

namespace EvteTo.VcacConfig.ComponentRegistryCommands
{
    internal static class RemoveSolutionUserCertFromStoreCommand
    {
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "RemoveSolutionUserCertFromStore",
                    HelpMessage = ConfigStrings.CmdRemoveSolutionUserCertFromStoreHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        Arguments.FileName(ConfigStrings.ArgFileNameHelpMessage, takesValue: true, required: true),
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
            try
            {
                var registrationDataFile = parser.GetArgument(Arguments.FileNameIndex);

                // Get the inputs
                var registrationData = RegistrationData.ReadRegistrationDataFromFile(registrationDataFile);

                // Remove the certs from the store.
                Certificates.RemoveCertificates(
                    string.Format(CultureInfo.InvariantCulture, "raldavik.usr-{0}", registrationData.SolutionUserId));
            }
            catch (Exception e)
            {
                // Verbose output prints the full exception, including its stack trace; otherwise
                // only the message is shown. Both paths return 1.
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
