/*
 * Defines int-backed enumerations for processor architecture codes, on/off switches for
 * maintenance and failover modes, token checking levels, start/stop actions and a catalogue of
 * validation status codes. Where a member has no written value, members are numbered from zero in
 * declaration order, so reordering them changes the numbers that get stored or compared. The
 * validation codes have explicit values grouped into numeric blocks, and most carry their
 * user-facing text in a Description attribute. Three of those texts contain a {0} placeholder and
 * must be formatted with one argument before display.
 */
namespace EvteTo.RaldaVik.Utilities
{
    /// <summary>
    /// The values are plain ints written in mixed bases: 332 equals 0x14C and 512 equals 0x200. The
    /// nonzero values match the machine codes of the PE/COFF file header, and Native is zero, so it
    /// is also the value of an uninitialised field.
    /// </summary>
    public enum MachineType : int
    {
        Native = 0,
        I386 = 332,
        X64 = 0x8664,
        Itanium = 512
    }
    
    /// <summary>
    /// Disabled is declared first, so it is 0 and is what default(MaintenanceModeState) yields;
    /// Enabled is 1.
    /// </summary>
    public enum MaintenanceModeState
    {
        Disabled, 
        Enabled
    }

    /// <summary>
    /// The implicit values are None 0, Allow 1 and Require 2, so None is the default of an unset
    /// field.
    /// </summary>
    public enum TokenChecking
    {
        None,
        Allow,
        Require
    }

    /// <summary>
    /// The order is the reverse of MaintenanceModeState: here Enabled is 0 and the default, and
    /// Disabled is 1. A number taken from one of these enums therefore must not be cast to the
    /// other.
    /// </summary>
    public enum ManagerServiceFailoverModeState
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// Every value is set explicitly, so inserting a member anywhere never renumbers the others.
    /// The codes fall into blocks with gaps between them: general checks from 10000, database from
    /// 10020, web server and service from 10040, roles at 10070, certificates from 10090 and
    /// metadata parameters from 10120. New codes should take a free number inside the matching
    /// block.
    /// </summary>
    public enum ValidationStatusCode 
    { 
        /// <summary>
        /// Success sits at zero, far below every failure code, so an uninitialised StatusCode reads
        /// as Success and any nonzero value is one of the failure entries.
        /// </summary>
        Success = 0, 
        /// <summary>
        /// The Description text is attribute metadata kept apart from the member name. ToString on
        /// the enum returns the identifier, for example ValidationExecutionFailed, not this
        /// sentence.
        /// </summary>
        [System.ComponentModel.Description("Error with execution of requested operation")]
        ValidationExecutionFailed = 10000,
        [System.ComponentModel.Description("Path does not exist.")]
        PathDoesNotExist = 10001, 
        [System.ComponentModel.Description("Required parameter is missing.")]
        RequiredParameterMissing = 10002, 
        [System.ComponentModel.Description("Invalid parameter format.")]
        InvalidParameterFormat = 10003, 
        [System.ComponentModel.Description("Error validating domain user.")]
        DomainUserValidationFailed = 10004, 
        [System.ComponentModel.Description("Invalid domain user.")]
        InvalidDomainUser = 10005, 
        [System.ComponentModel.Description("Host not found.")]
        HostNotFound = 10006, 
        [System.ComponentModel.Description("Invalid host address.")]
        InvalidHostName = 10007, 
        [System.ComponentModel.Description("Component is already installed.")]
        ComponentAlreadyInstalled = 10008, 
        [System.ComponentModel.Description("User profile is temporary.")]
        UserProfileIsTemporary = 10009,
        [System.ComponentModel.Description("Failed to verify user policy rights.")]
        VerifyUserPolicyRightsFailed = 10010,
        [System.ComponentModel.Description("File path is too long.")]
        PathTooLong = 10011,
        [System.ComponentModel.Description("The disk does not have enough space for the operation.")]
        NotEnoughDiskSpace = 10012,
        /// <summary>
        /// The general block ends here at 10013, and 10014 to 10019 are unused.
        /// </summary>
        [System.ComponentModel.Description("The machine has pending updates that require restart.")]
        RebootPending = 10013,

        /// <summary>
        /// The database block runs from 10020 to 10034.
        /// </summary>
        [System.ComponentModel.Description("Database does not exist.")]
        DatabaseDoesNotExist = 10020, 
        [System.ComponentModel.Description("Failed to get connection string.")]
        FailedToGetConnectionString = 10021, 
        [System.ComponentModel.Description("Failed to test database connection.")]
        FailedToTestDatabaseConnection = 10022, 
        [System.ComponentModel.Description("Database already exists.")]
        DatabaseAlreadyExists = 10023,
        [System.ComponentModel.Description("SQL server error.")]
        SqlServerError = 10024,
        [System.ComponentModel.Description("Database user is not a system administartor.")]
        DatabaseUserNotSystemAdministrator = 10025,
        [System.ComponentModel.Description("Database snapshot isolation is off.")]
        DatabaseSnapshotIsolationOff = 10026,
        [System.ComponentModel.Description("Database user is not dbowner.")]
        SqlUserNotDbOwner = 10027,
        [System.ComponentModel.Description("Database name is invalid.")]
        DatabaseNameInvalid = 10028,
        [System.ComponentModel.Description("Local Distributed Transaction Coordinator not running.")]
        DistributedTransactionCoordinatorNotRunning = 10029,
        [System.ComponentModel.Description("Failed to test TCP database connection.")]
        FailedToTestTcpDatabaseConnection = 10030,
        [System.ComponentModel.Description("Java is missing.")]
        JavaMissing = 10031,
        RemoteDistributedTransactionCoordinatorIncorrectSettings = 10032,
        DistributedTransactionCoordinatorIncorrectSettings = 10033,
        [System.ComponentModel.Description("Database already contains Model Manager Data.")]
        ModelManagerDataDeployedInDatabase = 10034,

        /// <summary>
        /// Web site, IIS and service checks occupy 10040 to 10062.
        /// </summary>
        [System.ComponentModel.Description("Website does not exist.")]
        WebsiteDoesNotExist = 10040, 
        [System.ComponentModel.Description("Web application already exists.")]
        WebApplicationAlreadyExists = 10041, 
        [System.ComponentModel.Description("Application pool already exists.")]
        ApplicationPoolAlreadyExists = 10042,
        [System.ComponentModel.Description("Tcp port already in use.")]
        TcpPortInUse = 10043, 
        [System.ComponentModel.Description("The user does not have required policy rights.")]
        MissingPolicyRights = 10044,
        [System.ComponentModel.Description("The user does not have required component registry rights.")]
        MissingComponentRegistryUserRights = 10045,
        [System.ComponentModel.Description("Error while verifying trust for connection.")]
        TrustVerificationFailed = 10046,
        [System.ComponentModel.Description("Error verifying trust - 404 Not Found.")]
        TrustVerificationFailedNotFound = 10047,
        [System.ComponentModel.Description("Error verifying trust - Unauthorized. Please check your username and password.")]
        TrustVerificationFailedUnauthorized = 10048,
        [System.ComponentModel.Description("Port is not a valid integer.")]
        PortInvalidInteger = 10049,
        [System.ComponentModel.Description("IIS is not installed")]
        NoIisInstalled = 10050,        
        [System.ComponentModel.Description("IIS Windows Authentication is disabled.")]
        WindowsAuthenticationDisabled = 10051,
        [System.ComponentModel.Description("IIS Windows Authentication Extended Protection (SPN) is enabled.")]
        WindowsAuthenticationExtendedProtectionEnabled = 10052,
        [System.ComponentModel.Description("IIS Windows Authentication KernelMode is disabled.")]
        WindowsAuthenticationKernelModeDisabled = 10053,
        [System.ComponentModel.Description("IIS Windows Authentication NTLM provider is disabled.")]
        WindowsAuthenticationNtlmProviderDisabled = 10054,
        [System.ComponentModel.Description("IIS Windows Authentication Negotiate provider is disabled.")]
        WindowsAuthenticationNegotiateProviderDisabled = 10055,
        [System.ComponentModel.Description("IIS Anonymous Authentication is enabled.")]
        AnonymousAuthenticationEnabled = 10056,
        [System.ComponentModel.Description("User is not a local administrator.")]
        UserNotAdministrator = 10057,
        [System.ComponentModel.Description("IIS ASP.NET impersonation is enabled.")]
        AspNetImpersonationEnabled = 10058,
        [System.ComponentModel.Description("IIS ASP.NET session state is not correctly configured.")]
        IisSessionStateNotConfigured = 10059,
        [System.ComponentModel.Description("Name is invalid.")]
        InvalidName = 10060,
        [System.ComponentModel.Description("Service already exists.")]
        ServiceAlreadyExists = 10061,
        [System.ComponentModel.Description("Service user has to be registry admin.")]
        ServiceUserNoRegistryPermission = 10062,

        /// <summary>
        /// Role checks have a single code, and 10071 to 10089 stay unused.
        /// </summary>
        [System.ComponentModel.Description("Invalid role.")]
        InvalidRole = 10070,

        /// <summary>
        /// Certificate checks run from 10090 to 10103.
        /// </summary>
        [System.ComponentModel.Description("Certificate name mismatch.")]
        CertificateNameMismatch = 10090, 
        [System.ComponentModel.Description("Certificate is not available on server machine. Only certificates in the LocalMachine or CurrentUser stores and in Root or CA folders are supported.")]
        CertificateNotAvailable = 10091, 
        [System.ComponentModel.Description("Certificate chain errors.")]
        CertificateChainErrors = 10092, 
        [System.ComponentModel.Description("Loading certificate resulted in an error.")]
        ErrorLoadingCertificate = 10093, 
        [System.ComponentModel.Description("Certificate has expired.")]
        CertificateExpired = 10094, 
        /// <summary>
        /// The text has a {0} placeholder, so it must be formatted with one argument before
        /// display. string.Format with no argument supplied throws a FormatException, and shown raw
        /// the text prints the braces.
        /// </summary>
        [System.ComponentModel.Description("Certificate will be valid after {0}.")]
        CertificateNotYetValid = 10095, 
        /// <summary>
        /// This text also needs exactly one format argument for its {0}.
        /// </summary>
        [System.ComponentModel.Description("Certificate will be valid until {0}.")]
        CertificatePeriodInvalid = 10096, 
        [System.ComponentModel.Description("Certificate private key is not paired with public key.")]
        CertificateKeysMismatch = 10097, 
        [System.ComponentModel.Description("Error with loading certificate private key.")]
        CertificatePrivateKeyInvalid = 10098, 
        [System.ComponentModel.Description("Certificate private key not found.")]
        CertificatePrivateKeyNotFound = 10099, 
        [System.ComponentModel.Description("Certificate is invalid.")]
        CertificateIsInvalid = 10100,
        [System.ComponentModel.Description("Certificate is not a valid X509 certificate.")]
        CertificateIsUnreadable = 10101,
        [System.ComponentModel.Description("Certificate signature algorithm is not supported.")]
        CertificateSignatureAlgorithmNotSupported = 10102,
        /// <summary>
        /// Its placeholder stands for the parameter named in the sentence, so the caller supplies
        /// that name as the format argument.
        /// </summary>
        [System.ComponentModel.Description("Certificate is not found. Please make sure the certificate exists on the specified store based on parameter '{0}'.")]
        CertificateNotFound = 10103,

        /// <summary>
        /// Metadata parameter checks run from 10120 to 10125.
        /// </summary>
        [System.ComponentModel.Description("Required metadata parameter is missing.")]
        MetadataRequiredParameterMissing = 10120,
        [System.ComponentModel.Description("Metadata parameter mismatch with component configuration.")]
        MetadataParameterMismatch = 10121,
        [System.ComponentModel.Description("Metadata parameter has invalid value.")]
        MetadataParameterInvalidValue = 10122,
        [System.ComponentModel.Description("Error parsing metadata parameter value.")]
        ErrorParsingMetadataParameterValue = 10123,
        [System.ComponentModel.Description("Validation for metadata parameter failed.")]
        MetadataParameterValidationFailed = 10124,
        /// <summary>
        /// Unlike 10122, this code describes an invalid value that is tolerated, since the text
        /// says the component falls back to its default value.
        /// </summary>
        [System.ComponentModel.Description("Metadata parameter has invalid value but the component will use the default value unless it is fixed up by the next validation.")]
        MetadataOptionalParameterInvalidValue = 10125,
    };

    /// <summary>
    /// The implicit values are Start 0, Stop 1 and Restart 2, so an unset option means Start.
    /// </summary>
    public enum RestartOption
    {
        Start,
        Stop,
        Restart
    }
}
