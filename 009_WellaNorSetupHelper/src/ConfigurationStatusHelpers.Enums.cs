/*
 * Declares the enumerations the setup helper shares: feature and property keys for the main
 * product and for the WAPI and SELFSERVICE groups, configuration status and error codes, install
 * mode and IIS operations. No behavior lives here, but some member names are used as data
 * elsewhere. WapiConfigurationProperties parses XML element names into WAPI_PROPERTY with
 * Enum.Parse and uses WAPI_FEATURE names as registry subkeys, so renaming a member changes which
 * files and keys are accepted.
 */
namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// Members 0 to 5 are contiguous; Invalid is -1, outside that run, so a loop over
    /// Enum.GetValues would also yield it.
    /// </summary>
    public enum FEATURE
    {
        Database = 0,
        ManagerService = 1,
        Website = 2,
        ReportWebsite = 3,
        ModelManagerWeb = 4,
        ModelManagerData = 5,
        Invalid = -1
    }

    /// <summary>
    /// Values 0 and 1 are the normal states; the error codes are grouped in blocks of ten per area:
    /// 5500s database, 5510s website, 5520s report website, 5530s MM website, 5540s manager
    /// service, 5550s MM repository and 5560 for the HTTPS binding. The registry check in
    /// WapiConfigurationProperties counts a ConfiguredStatus of 1, the value of CONFIGURED, as
    /// configured.
    /// </summary>
    public enum CONFIG_STATUS_CODE
    {
        NOT_CONFIGURED = 0,
        CONFIGURED = 1,
        DB_CREATE_ERROR = 5500,
        DB_SCHEMA_CREATE_ERROR = 5501,
        DB_AZMAN_CREATE_ERROR = 5502,
        WEBSITE_VIRTUAL_APP_CREATE_ERROR = 5510,
        WEBSITE_APP_POOL_CREATE_ERROR = 5511,
        WEBSITE_CONFIG_FILE_UPDATE_ERROR = 5512,
        REPORT_WEBSITE_VIRTUAL_APP_CREATE_ERROR = 5520,
        REPORT_WEBSITE_APP_POOL_CREATE_ERROR = 5521,
        REPORT_WEBSITE_CONFIG_FILE_UPDATE_ERROR = 5522,        
        MM_WEBSITE_VIRTUAL_APP_CREATE_ERROR = 5530,
        MM_WEBSITE_APP_POOL_CREATE_ERROR = 5531,
        MM_WEBSITE_CONFIG_FILE_UPDATE_ERROR = 5532,
        MANAGER_SERVICE_WIN_SERVICE_CREATE_ERROR = 5540,
        MANAGER_SERVICE_CONFIG_FILE_UPDATE_ERROR = 5541,
        MM_REPOSITORY_INIT_ERROR = 5550,
        MM_REPOSITORY_UPGRADE_ERROR = 5551,
        MM_REPOSITORY_MODEL_INSTALL_ERROR = 5552,
        MM_REPOSITORY_MODEL_UPGRADE_ERROR = 5553,
        MM_REPOSITORY_AWSE_INSTALL_ERROR = 5554,
        MM_REPOSITORY_AWSE_UPGRADE_ERROR = 5555,
        IIS_HTTPS_PORT_BINDING_ERROR = 5560,
    }

    /// <summary>
    /// No explicit values, so Install is 0 and Upgrade is 1; inserting a member ahead of them would
    /// shift any stored numbers.
    /// </summary>
    public enum ConfigurationMode
    {
        Install,
        Upgrade
    }

    /// <summary>
    /// Values run from 0 to 49 without gaps; the blank lines only group related settings.
    /// </summary>
    public enum PROPERTY
    {
        SECURITY_PASSPHRASE = 0,		
        LICENSE_KEYS = 1,

        DATABASE_INSTANCE = 2,
        DATABASE_NAME = 3,
        DATABASE_DATA_PATH = 4,
        DATABASE_LOG_PATH = 5,
        DATABASE_INSTALL_SQL_USER = 6,
        DATABASE_INSTALL_SQL_USER_PASSWORD = 7,
        PRECREATED_DATABASE_FLAG = 8,
        CREATE_MSSQL_AZMAN_STORE_FLAG = 9,
        AZMAN_STORE_TYPE = 10,
        AZMAN_CONNECTION_STRING = 11,
        WINDOWS_AUTHEN_DATABASE_INSTALL_FLAG = 12,


        SERVICE_USER = 13,
        SERVICE_USER_PASSWORD = 14,

        WEBSITE_NAME = 15,
        WEBSITE_CONSOLE_APP_NAME = 16,
        WEBSITE_CONSOLE_APP_POOL_NAME = 17,
        WEBSITE_REPORT_APP_NAME = 18,
        WEBSITE_REPORT_APP_POOL_NAME = 19,
		WEBSITE_MODEL_MANAGER_WEB_APP_NAME = 20,
        WEBSITE_MODEL_MANAGER_WEB_APP_POOL_NAME = 21,
        WEBSITE_WEBFARM_FLAG = 22,
        WEBSITE_SESSION_STATE_DATABASE_NAME = 23,
        WEBSITE_LOG_PATH = 24,
        HTTPS_PORT = 25,
        
        CERTIFICATE = 26,
        SUPPRESS_CERTIFICATE_MISMATCH_FLAG = 27,
        MODEL_MANAGER_WEB_HOSTNAME = 28,
        MODEL_MANAGER_WEB_LOG_PATH = 29,

        MANAGER_SERVICE_SERVICENAME = 30,
        MANAGER_SERVICE_SERVICEDISPLAYNAME = 31,
        MANAGER_SERVICE_SERVICEDESCRIPTION = 32,
        MANAGER_SERVICE_SERVICESTART_FLAG = 33,
        MANAGER_SERVICE_SERVICESTANDBY_FLAG = 34,
        MANAGER_SERVICE_HOSTNAME = 35,
        MANAGER_SERVICE_LOG_PATH = 36,
        MANAGER_SERVICE_PLUGINS_PATH = 37,
        MANAGER_SERVICE_EXTERNAL_WORKFLOWS_PATH = 38,
        MANAGER_SERVICE_VMPS_PORT = 39,
        MANAGER_SERVICE_VMPS2_PORT = 40,
        MANAGER_SERVICE_VMPS2_MEX_PORT = 41,
        MANAGER_SERVICE_APPROVAL_SERVICE_PORT = 42,

        SMTP_ENABLE_SSL_FLAG = 43,
        SMTP_WEBSITE_CONSOLE_HOSTNAME = 44,
        SMTP_SERVER = 45,
        SMTP_FROM_ADDRESS = 46,

        SMTP_ANONYMOUS_AUTHEN_FLAG = 47,
        SMTP_USER = 48,
        SMTP_USER_PASSWORD = 49
    }

    public enum WAPI_FEATURE
    {
        WAPI = 0
    }

    /// <summary>
    /// Member names must match configuration XML element names exactly, because they are parsed
    /// with the case-sensitive Enum.Parse overload.
    /// </summary>
    public enum WAPI_PROPERTY
    {
        SERVICE_USER = 0,
        SERVICE_USER_PASSWORD = 1,
        WEBSITE_NAME = 2,
        WEBSITE_WAPI_APP_NAME = 3,
        WEBSITE_WAPI_APP_POOL_NAME = 4,
        CERTIFICATE = 5,
        HTTPS_PORT = 6,
        MODEL_MANAGER_WEB_HOSTNAME = 7
    }

    public enum IisOperation
    {
        Backup,
        Restore,
        Reset
    }

    public enum SELFSERVICE_FEATURE
    {
        SelfService = 0
    }

    public enum SELFSERVICE_PROPERTY
    {
        DatabaseInfoInstance = 0,
        DatabaseInfoUseIntegratedSecurity = 1,
        DatabaseInfoDatabaseName = 2,
        DatabaseInfoUserName = 3,
        DatabaseInfoPassword = 4,

        ServiceUserName = 5,
        ServiceUserPassword = 6,

        WebsiteName = 7,
        SelfServiceLogDirectory = 8,
        WebsiteAppName = 9,
        WebsiteAppPoolName = 10,

        CertificateFriendlyName = 11,
        SuppressCertificateMismatch = 12,
        HttpsPort = 13,

        VcacHostName = 14,
        UserHostAdminName = 15,
        UserHostAdminPassword = 16
    }

    /// <summary>
    /// Shares its numbers with the matching CONFIG_STATUS_CODE members (5510, 5511, 5512, 5560), so
    /// a numeric status means the same in both.
    /// </summary>
    public enum SELFSERVICE_CONFIG_STATUS_CODE
    {
        NOT_CONFIGURED = 0,
        CONFIGURED = 1,
        WEBSITE_VIRTUAL_APP_CREATE_ERROR = 5510,
        WEBSITE_APP_POOL_CREATE_ERROR = 5511,
        WEBSITE_CONFIG_FILE_UPDATE_ERROR = 5512,
        IIS_HTTPS_PORT_BINDING_ERROR = 5560
    }

}
