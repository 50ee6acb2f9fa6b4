/*
 * Registers a node with the management endpoint on a virtual appliance host. Execute reads the
 * host, credentials, host name, node id and an optional list of approved certificate thumbprints.
 * It turns that list into byte arrays and passes everything to Registration.RegisterNode. Any
 * failure, including a badly formed thumbprint, is printed and gives exit code 1.
 */
namespace EvteTo.VcacConfig.ManagementEndpointCommands
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.Remoting.Metadata.W3cXsd2001;
    using WellaNor.Common.Parsing;
    using EvteTo.Cafe.Client;

    /// <summary>
    /// Wrapper for the RegisterNode Routine. Used to register nodes with the front-end.
    /// </summary>
    internal static class RegisterNodeCommand
    {
        /// <summary>
        /// Gets the command line definition for command RegisterNode
        /// </summary>
        public static CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "RegisterNode",
                    HelpMessage = ConfigStrings.CmdRegisterNodeHelpMessage,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        Arguments.VirtualApplianceManagementInterfaceHost(),
                        LocalArguments.CafeUserName(),
                        LocalArguments.CafePassword(),
                        LocalArguments.HostName(),
                        LocalArguments.NodeId(),
                        LocalArguments.ApproveThumbprints(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Creates a HTTP connection using specified data to share endpoint information.
        /// </summary>
        /// <param name="parser">Command line arguments parser.</param>
        /// <returns>Zero on success and non-zero on error.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
            MessageId = "System.Console.WriteLine(System.String)")]
        public static int Execute(CommandLineParser parser)
        {
            try
            {
                // Get Command
                string cafeHost = parser.GetArgument(Arguments.VirtualApplianceManagementInterfaceHostIndex);
                string cafeUserName = parser.GetArgument(LocalArguments.CafeUserNameIndex);
                string cafePassword = parser.GetArgument(LocalArguments.CafePasswordIndex);
                string hostName = parser.GetArgument(LocalArguments.HostNameIndex);
                string nodeId = parser.GetArgument(LocalArguments.NodeIdIndex);
                string trustedCertificateThumbprints = parser.GetArgument(LocalArguments.ApproveThumbprintsIndex);

                // Stays null when no thumbprints are given, and RegisterNode then receives null.
                HashSet<byte[]> trustedThumbprints = null;

                if (trustedCertificateThumbprints != null)
                {
                    string[] thumbprints = trustedCertificateThumbprints.Split(',');
                    // Each comma-separated entry is parsed as hexadecimal, for example "0A1B"
                    // becomes the bytes 0x0A, 0x1B; an entry that is not valid hex throws, so the
                    // command fails before RegisterNode runs.
                    IEnumerable<byte[]> trustedThumbprint = thumbprints.Select(s => { return SoapHexBinary.Parse(s).Value; });

                    // HashSet of byte arrays compares by reference, so two identical entries in
                    // the list still produce two set members.
                    trustedThumbprints = new HashSet<byte[]>(trustedThumbprint);
                }

                // The argument order differs from how the values were read: nodeId is passed
                // before hostName.
                Registration.RegisterNode(
                    cafeHost, 
                    cafeUserName, 
                    cafePassword, 
                    nodeId,
                    hostName,
                    trustedThumbprints);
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
