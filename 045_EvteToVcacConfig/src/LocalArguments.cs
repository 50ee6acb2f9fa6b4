/*
 * Central catalogue of command-line argument definitions for the configuration tool's subcommands.
 * Each public string field is a lookup key, and each factory method returns a new
 * CommandLineArgument that carries one of those keys as its IndexName, together with a short and a
 * long flag, a help text from ConfigStrings, and the two settings RequireArgument and TakesValue.
 * Subcommands put these objects in their CommandLineArguments lists, and their Execute methods
 * later query the parser with the same key field, as UpdateSolutionUserCertificateCommand does
 * with DurationIndex. Every call builds a new object, so no definition instance is shared between
 * subcommands.
 */
using WellaNor.Common.Parsing;

namespace EvteTo.VcacConfig
{
    public static class LocalArguments
    {
        #region Key names

        /// <summary>
        /// The key fields tie a definition to later lookups: the string set as IndexName in a
        /// factory below is the one passed to the parser afterwards, so refer to a key through its
        /// field rather than a copy of its text. The key text need not match the field name; for
        /// example WebsiteNameIndex holds "WebSiteName".
        /// </summary>
        public static readonly string CafePasswordIndex = "CafePassword";

        public static readonly string CafeUserNameIndex = "CafeUserName";

        public static readonly string ComponentRegistryUrlIndex = "ComponentRegistryUrl";

        public static readonly string WebsiteNameIndex = "WebSiteName";

        public static readonly string IPAddressIndex = "IpAddress";

        /// <summary>
        /// These two certificate-path keys are short strings that differ from their field names;
        /// EncryptionCertificatePath and SigningCertificatePath are the definitions that use them.
        /// </summary>
        public static readonly string RootEncryptionCertificateIndex = "cert1";

        public static readonly string RootSigningCertificateIndex = "cert2";

        public static readonly string FullCertificateIndex = "pkcs7";

        public static readonly string EndpointSpecifierIndex = "endpoint";

        public static readonly string EndpointURLIndex = "endpointAddress";

        public static readonly string InteractiveCertsIndex = "interactiveCerts";

        public static readonly string ApproveThumbprintsIndex = "approveThumbprints";

        public static readonly string AppendCertsIndex = "appendCerts";

        public static readonly string AllowMultipleInstancesIndex = "allowMultipleInstances";

        public static readonly string HostNameIndex = "HostName";

        public static readonly string NodeIdIndex = "NodeId";

        public static readonly string ContinueOnErrorIndex = "continueOnError";

        public static readonly string DurationIndex = "Duration";

        public static readonly string UpdateSolutionClientsIndex = "UpdateSolutionClients";

        public static readonly string DatabaseSyncTypeIndex = "DatabaseSyncType";

        public static readonly string DatabaseSyncIdIndex = "DatabaseSyncId";

        public static readonly string DatabaseSyncStartPageIndex = "DatabaseSyncStartPage";

        public static readonly string DatabaseSyncPageSizeIndex = "DatabaseSyncPageSize";

        public static readonly string DatabaseSyncTimeoutIndex = "DatabaseSyncTimeout";
        
        public static readonly string DatabaseSyncSourceIndex = "DatabaseSyncSource";

        public static readonly string ConcurrencyIndex = "Concurrency";

        /// <summary>
        /// EndpointCertificateThumbprint below uses this field as its IndexName, so code reading
        /// that value should pass this field rather than spell out the key.
        /// </summary>
        public static readonly string EndpointCertificateThumbprintIndex = "EndpointCertificateThmbprint";

        public static readonly string BatchSizeIndex = "BatchSize";

        #endregion

        #region Arguments

        /// <summary>
        /// Required definition that takes a value, with RequireArgument and TakesValue both true
        /// and the value set through either -url or --ComponentRegistryUrl. CafeUserName,
        /// CafePassword, WebsiteName, LocalIP, FullCertificatePath, EndpointUrl, HostName and
        /// NodeId repeat this pattern.
        /// </summary>
        public static CommandLineArgument ComponentRegistryUrl()
        {
            return new CommandLineArgument
                {
                    IndexName = ComponentRegistryUrlIndex,
                    CommandFlags = { "-url", "--ComponentRegistryUrl" },
                    HelpMessage = ConfigStrings.ArgComponentRegistryUrlHelpMessage,
                    RequireArgument = true,
                    TakesValue = true,
                };
        }

        /// <summary>
        /// CafeUserName and CafePassword are separate required values with separate keys, so a
        /// subcommand listing both reads each through its own field.
        /// </summary>
        public static CommandLineArgument CafeUserName()
        {
            return new CommandLineArgument
                {
                    IndexName = CafeUserNameIndex,
                    CommandFlags = { "-cu", "--cafeusername" },
                    HelpMessage = ConfigStrings.ArgCertificateUserNameHelpMessage,
                    RequireArgument = true,
                    TakesValue = true,
                };
        }

        public static CommandLineArgument CafePassword()
        {
            return new CommandLineArgument
                {
                    IndexName = CafePasswordIndex,
                    CommandFlags = { "-cp", "--cafepassword" },
                    HelpMessage = ConfigStrings.ArgCertificatePasswordHelpMessage,
                    RequireArgument = true,
                    TakesValue = true,
                };
        }

        public static CommandLineArgument WebsiteName()
        {
                return new CommandLineArgument
                {
                    IndexName = WebsiteNameIndex,
                    CommandFlags = { "-web", "--websitename" },
                    HelpMessage = ConfigStrings.ArgWebSiteNameHelpMessage,
                    RequireArgument = true,
                    TakesValue = true,
                };
        }

        /// <summary>
        /// LocalIP stores its value under IPAddressIndex, whose key text is "IpAddress"; the method
        /// name, the long flag --LocalIP and the key all differ, so lookups must use the field.
        /// </summary>
        public static CommandLineArgument LocalIP()
        {
            return new CommandLineArgument
            {
                IndexName = IPAddressIndex,
                CommandFlags = {"-ip", "--LocalIP"},
                HelpMessage = ConfigStrings.ArgLocalIpHelpMessage,
                RequireArgument = true,
                TakesValue = true,
            };
        }

        /// <summary>
        /// Set up as optional (RequireArgument false) while still taking a value (TakesValue true).
        /// SigningCertificatePath, EndpointSpecifier, ApproveThumbprints,
        /// EndpointCertificateThumbprint, Duration, all six DatabaseSync definitions, Concurrency
        /// and BatchSize follow the same pattern.
        /// </summary>
        public static CommandLineArgument EncryptionCertificatePath()
        {
            return new CommandLineArgument
                {
                    IndexName = RootEncryptionCertificateIndex,
                    CommandFlags = { "-rc", "--RootCertPath" },
                    HelpMessage = ConfigStrings.ArgRootEncryptionCertHelpMessage,
                    RequireArgument = false,
                    TakesValue = true,
                };
        }

        public static CommandLineArgument SigningCertificatePath()
        {
            return new CommandLineArgument
                {
                    IndexName = RootSigningCertificateIndex,
                    CommandFlags = { "-sc", "--SignCertPath" },
                    HelpMessage = ConfigStrings.ArgRootSigningCertHelpMessage,
                    RequireArgument = false,
                    TakesValue = true,
                };
        }

        /// <summary>
        /// FullCertificatePath is the only certificate definition marked required; the root
        /// encryption and signing paths above are optional.
        /// </summary>
        public static CommandLineArgument FullCertificatePath()
        {
            return new CommandLineArgument
                {
                    IndexName = FullCertificateIndex,
                    CommandFlags = { "-p7b", "--Pkcs7CertPath" },
                    HelpMessage = ConfigStrings.ArgPkcs7CertHelpMessage,
                    RequireArgument = true,
                    TakesValue = true,
                };
        }

        /// <summary>
        /// The endpoint specifier (-e, --Endpoint) is optional while the endpoint address below
        /// (-ea, --EndpointAddress) is required; they are stored under different keys,
        /// EndpointSpecifierIndex and EndpointURLIndex.
        /// </summary>
        public static CommandLineArgument EndpointSpecifier()
        {
            return new CommandLineArgument
                {
                    IndexName = EndpointSpecifierIndex,
                    CommandFlags = { "-e", "--Endpoint" },
                    HelpMessage = ConfigStrings.EndpointSpecifierHelpMessage,
                    RequireArgument = false,
                    TakesValue = true,
                };
        }

        public static CommandLineArgument EndpointUrl()
        {
            return new CommandLineArgument
            {
                IndexName = EndpointURLIndex,
                CommandFlags = { "-ea", "--EndpointAddress" },
                HelpMessage = ConfigStrings.ArgEndpointAddressHelpMessage,
                RequireArgument = true,
                TakesValue = true,
            };
        }

        /// <summary>
        /// Switch with no value: RequireArgument and TakesValue are both false, so only its
        /// presence matters, checked the way the upgrade commands check the verbose flag with
        /// parser.IsArgumentSet. AppendCerts, AllowMultipleInstances, UpdateSolutionClients and
        /// ContinueOnError are built the same way.
        /// </summary>
        public static CommandLineArgument InteractiveCerts()
        {
            return new CommandLineArgument
            {
                IndexName = InteractiveCertsIndex,
                CommandFlags = { "-i", "--InteractiveCerts" },
                HelpMessage = ConfigStrings.ArgInteractiveCertsHelpMessage,
                RequireArgument = false,
                TakesValue = false,
            };
        }

        public static CommandLineArgument ApproveThumbprints()
        {
            return new CommandLineArgument
            {
                IndexName = ApproveThumbprintsIndex,
                CommandFlags = { "-tp", "--ApproveThumbprints" },
                HelpMessage = ConfigStrings.ArgApproveThumbprintsHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        /// <summary>
        /// Optional thumbprint value under EndpointCertificateThumbprintIndex; its help text is
        /// read from the same ConfigStrings entry as EndpointUrl's.
        /// </summary>
        public static CommandLineArgument EndpointCertificateThumbprint()
        {
            return new CommandLineArgument
            {
                IndexName = EndpointCertificateThumbprintIndex,
                CommandFlags = { "-ect", "--EndpointCertificateThumbprint" },
                HelpMessage = ConfigStrings.ArgEndpointAddressHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        public static CommandLineArgument AppendCerts()
        {
            return new CommandLineArgument
            {
                IndexName = AppendCertsIndex,
                CommandFlags = { "-a", "--AppendCerts" },
                HelpMessage = ConfigStrings.ArgAppendCertsHelpMessage,
                RequireArgument = false,
                TakesValue = false,
            };
        }

        /// <summary>
        /// The method name, the key "allowMultipleInstances" and the flags -mi and --MultiInstance
        /// do not share one spelling, so look the switch up through AllowMultipleInstancesIndex.
        /// </summary>
        public static CommandLineArgument AllowMultipleInstances()
        {
            return new CommandLineArgument
            {
                IndexName = AllowMultipleInstancesIndex,
                CommandFlags = { "-mi", "--MultiInstance" },
                HelpMessage = ConfigStrings.ArgMultiInstanceHelpMessage,
                RequireArgument = false,
                TakesValue = false,
            };
        }

        public static CommandLineArgument HostName()
        {
            return new CommandLineArgument
            {
                IndexName = HostNameIndex,
                CommandFlags = { "-hn", "--HostName" },
                HelpMessage = ConfigStrings.ArgHostNameHelpMessage,
                RequireArgument = true,
                TakesValue = true,
            };
        }

        public static CommandLineArgument NodeId()
        {
            return new CommandLineArgument
            {
                IndexName = NodeIdIndex,
                CommandFlags = { "-nd", "--NodeId" },
                HelpMessage = ConfigStrings.ArgNodeIdHelpMessage,
                RequireArgument = true,
                TakesValue = true,
            };
        }

        public static CommandLineArgument UpdateSolutionClients()
        {
            return new CommandLineArgument
            {
                IndexName = UpdateSolutionClientsIndex,
                CommandFlags = { "-updc", "--UpdateSolutionClients" },
                HelpMessage = ConfigStrings.ArgUpdateSolutionClientsHelpMessage,
                RequireArgument = false,
                TakesValue = false,
            };
        }

        public static CommandLineArgument ContinueOnError()
        {
            return new CommandLineArgument
            {
                IndexName = ContinueOnErrorIndex,
                CommandFlags = { "-coe", "--ContinueOnError" },
                HelpMessage = ConfigStrings.ArgContinueOnErrorHelpMessage,
                RequireArgument = false,
                TakesValue = false,
            };                                                    
        }

        /// <summary>
        /// Optional value read by UpdateSolutionUserCertificateCommand, which parses it with
        /// TimeSpan.Parse, rejects zero or negative results and falls back to 1826 days when the
        /// flag is absent. That command and FixVirtualMachinesCommand both list it.
        /// </summary>
        public static CommandLineArgument Duration()
        {
            return new CommandLineArgument
            {
                IndexName = DurationIndex,
                CommandFlags = { "-d", "--Duration" },
                HelpMessage = ConfigStrings.ArgDurationMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        /// <summary>
        /// The six DatabaseSync definitions are optional values whose short flags are -ds plus a
        /// suffix (-dst, -dsi, -dssp, -dsps, -dstm, -dss). Each is a distinct string, so a new one
        /// needs a suffix not already in use, as do all short flags in this class.
        /// </summary>
        public static CommandLineArgument DatabaseSyncType()
        {
            return new CommandLineArgument
            {
                IndexName = DatabaseSyncTypeIndex,
                CommandFlags = { "-dst", "--DatabaseSyncType" },
                HelpMessage = ConfigStrings.ArgDatabaseSyncTypeHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        public static CommandLineArgument DatabaseSyncId()
        {
            return new CommandLineArgument
            {
                IndexName = DatabaseSyncIdIndex,
                CommandFlags = { "-dsi", "--DatabaseSyncId" },
                HelpMessage = ConfigStrings.ArgDatabaseSyncIdHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        public static CommandLineArgument DatabaseSyncStartPage()
        {
            return new CommandLineArgument
            {
                IndexName = DatabaseSyncStartPageIndex,
                CommandFlags = { "-dssp", "--DatabaseSyncStartPage" },
                HelpMessage = ConfigStrings.ArgDatabaseSyncStartPageHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        public static CommandLineArgument DatabaseSyncPageSize()
        {
            return new CommandLineArgument
            {
                IndexName = DatabaseSyncPageSizeIndex,
                CommandFlags = { "-dsps", "--DatabaseSyncPageSize" },
                HelpMessage = ConfigStrings.ArgDatabaseSyncPageSizeHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        public static CommandLineArgument DatabaseSyncTimeout()
        {
            return new CommandLineArgument
            {
                IndexName = DatabaseSyncTimeoutIndex,
                CommandFlags = { "-dstm", "--DatabaseSyncTimeout" },
                HelpMessage = ConfigStrings.ArgDatabaseSyncTimeoutHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }
        
        public static CommandLineArgument DatabaseSyncSource()
        {
            return new CommandLineArgument
            {
                IndexName = DatabaseSyncSourceIndex,
                CommandFlags = { "-dss", "--DatabaseSyncSource" },
                HelpMessage = ConfigStrings.ArgDatabaSyncSourceTypeHelpMessage,
                RequireArgument = false,
                TakesValue = true,
            };
        }

        /// <summary>
        /// Concurrency and BatchSize keep their values as text under ConcurrencyIndex and
        /// BatchSizeIndex; nothing in these definitions converts or range-checks the value.
        /// </summary>
        public static CommandLineArgument Concurrency()
        {
            return new CommandLineArgument
                {
                    IndexName = ConcurrencyIndex,
                    CommandFlags = { "-c", "--Concurrency" },
                    HelpMessage = ConfigStrings.ConcurrencyHelpMessage,
                    RequireArgument = false,
                    TakesValue = true,
                };
        }

        public static CommandLineArgument BatchSize()
        {
            return new CommandLineArgument
                {
                    IndexName = BatchSizeIndex,
                    CommandFlags = { "-b", "--BatchSize" },
                    HelpMessage = ConfigStrings.BatchSizeHelpMessage,
                    RequireArgument = false,
                    TakesValue = true,
                };
        }

        #endregion
    }
}
