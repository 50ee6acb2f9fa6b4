/*
 * Holds, for each installer, the named values filled into its setup template, as immutable generic
 * records. A caller builds one with positional arguments, and Dictionary() hands the instance to
 * SyntaxHelper.Dictionary, returning its name-to-value map. The generic parameters let each value
 * keep its own type while the class remains nameable. Binding is by position, so value1 fills the
 * first property and so on: swapping two arguments of the same type compiles and fills the wrong
 * placeholder without any error.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Template values of the DEM installer (vCAC-Dem-Setup.Template.txt), in the order
    /// DemInstaller passes them. Each property name is the placeholder the value fills.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
    internal sealed class DemTemplateValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>
    {
        /// <summary>
        /// C# does not infer type arguments for constructors, so a caller writes out all fifteen
        /// types. Assignment is strictly by position, from value1 to INSTALL_FOLDER through value15
        /// to LogFileName.
        /// </summary>
        public DemTemplateValues(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15)
        {
            // INSTALL_FOLDER and InstallFolder are two placeholders differing only in case, and
            // each gets its own argument.
            this.INSTALL_FOLDER = value1;
            this.InstallFolder = value2;
            this.RepositoryHostAddress = value3;
            this.RepositoryUserName = value4;
            // The repository and service passwords are held as given, like every other value.
            this.RepositoryPassword = value5;
            this.ServiceUserAccount = value6;
            this.ServiceUserPassword = value7;
            this.DemDisplayName = value8;
            this.DemTempName = value9;
            this.Description = value10;
            this.DemRole = value11;
            this.InstanceName = value12;
            this.ManagerServiceAddress = value13;
            this.LogDirectory = value14;
            this.LogFileName = value15;
        }

        /// <summary>
        /// Every property has a private setter, so values are fixed once the constructor returns.
        /// </summary>
        public T1 INSTALL_FOLDER { get; private set; }

        public T2 InstallFolder { get; private set; }

        public T3 RepositoryHostAddress { get; private set; }

        public T4 RepositoryUserName { get; private set; }

        public T5 RepositoryPassword { get; private set; }

        public T6 ServiceUserAccount { get; private set; }

        public T7 ServiceUserPassword { get; private set; }

        public T8 DemDisplayName { get; private set; }

        public T9 DemTempName { get; private set; }

        public T10 Description { get; private set; }

        public T11 DemRole { get; private set; }

        public T12 InstanceName { get; private set; }

        public T13 ManagerServiceAddress { get; private set; }

        public T14 LogDirectory { get; private set; }

        public T15 LogFileName { get; private set; }

        /// <summary>
        /// Passes this whole instance to SyntaxHelper.Dictionary and returns its map; because
        /// property names are the placeholder names, renaming a property changes which placeholder
        /// its value fills.
        /// </summary>
        public Dictionary<string, object> Dictionary()
        {
            return SyntaxHelper.Dictionary(this);
        }
    }

    /// <summary>
    /// Template values of the agent installers (vCAC-*Agent-Setup.Template.txt), in the order
    /// AgentInstaller passes them. Each property name is the placeholder the value fills.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
    internal sealed class AgentTemplateValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
    {
        /// <summary>
        /// Ten positional values, from value1 to INSTALL_FOLDER through value10 to LOG_FILE_PATH;
        /// type arguments must be written out by the caller.
        /// </summary>
        public AgentTemplateValues(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10)
        {
            this.INSTALL_FOLDER = value1;
            this.AGENT_INSTALLPATH = value2;
            this.AGENT_APPSERVERNAME = value3;
            this.AGENT_MANAGERSERVICENAME = value4;
            this.AGENT_SERVERUSERDOMAIN = value5;
            this.AGENT_SERVERUSERPASSWORD = value6;
            this.AGENT_NAME = value7;
            this.AGENT_INSTANCENAME = value8;
            // LOG_PATH and LOG_FILE_PATH are separate placeholders, each filled from its own
            // argument.
            this.LOG_PATH = value9;
            this.LOG_FILE_PATH = value10;
        }

        public T1 INSTALL_FOLDER { get; private set; }

        public T2 AGENT_INSTALLPATH { get; private set; }

        public T3 AGENT_APPSERVERNAME { get; private set; }

        public T4 AGENT_MANAGERSERVICENAME { get; private set; }

        public T5 AGENT_SERVERUSERDOMAIN { get; private set; }

        public T6 AGENT_SERVERUSERPASSWORD { get; private set; }

        public T7 AGENT_NAME { get; private set; }

        public T8 AGENT_INSTANCENAME { get; private set; }

        public T9 LOG_PATH { get; private set; }

        public T10 LOG_FILE_PATH { get; private set; }

        /// <summary>
        /// Same mapping step as in DemTemplateValues: the instance goes to SyntaxHelper.Dictionary
        /// and its map is returned.
        /// </summary>
        public Dictionary<string, object> Dictionary()
        {
            return SyntaxHelper.Dictionary(this);
        }
    }

    /// <summary>
    /// Template values of the Manager Service config tool
    /// (vCAC-Server-Custom-ManagerService-ConfigTool.Template.txt and its properties file), in the
    /// order ManagerServiceInstaller passes them. Each property name is the placeholder the value
    /// fills.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
    internal sealed class ManagerServiceTemplateValues<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23>
    {
        /// <summary>
        /// Twenty-three positional values, from value1 to VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR
        /// through value23 to VCAC_CONFIG_TOOL_DESTINATION_PATH; with this many arguments, keeping
        /// caller order in step with the assignments below is the main rule to preserve.
        /// </summary>
        public ManagerServiceTemplateValues(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10, T11 value11, T12 value12, T13 value13, T14 value14, T15 value15, T16 value16, T17 value17, T18 value18, T19 value19, T20 value20, T21 value21, T22 value22, T23 value23)
        {
            this.VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR = value1;
            this.VCAC_SERVER_WEBSITE_SECURITY_PASSPHRASE = value2;
            this.VCAC_SERVER_WEBSITE_NAME = value3;
            // Each value can be of any type chosen by the caller, so the port, flags and names are
            // not checked or converted here.
            this.VCAC_SERVER_WEBSITE_HTTPS_PORT = value4;
            this.VCAC_SERVER_WEBSITE_SSL_THUMBPRINT = value5;
            this.VCAC_SERVER_SERVICE_WINDOWS_USERNAME = value6;
            this.VCAC_SERVER_SERVICE_WINDOWS_PASSWORD = value7;
            this.VCAC_SERVER_WEBSITE_HOSTNAME = value8;
            this.VCAC_SERVER_WEBSITE_VCAC_BASE_URL = value9;
            this.VCAC_SERVER_WEBSITE_RALDAVIK_BASE_URL = value10;
            this.VCAC_SERVER_DATABASE_SERVER_NAME = value11;
            this.VCAC_SERVER_DATABASE_NAME = value12;
            this.VCAC_SERVER_DATABASE_USE_SSL_ENCRYPTION = value13;
            this.VCAC_SERVER_SERVICE_INSTALLDIR = value14;
            this.VCAC_SERVER_SERVICE_UPGRADE_RUN = value15;
            this.VCAC_SERVER_DATABASE_USE_WINDOWS_CREDENTIALS = value16;
            this.VCAC_SERVER_DATABASE_USERNAME = value17;
            this.VCAC_SERVER_DATABASE_PASSWORD = value18;
            // START_AUTOMATICALLY and START_MANUALLY are separate placeholders with separate
            // arguments; nothing here keeps the two consistent.
            this.VCAC_SERVER_SERVICE_START_AUTOMATICALLY = value19;
            this.VCAC_SERVER_SERVICE_START_MANUALLY = value20;
            this.VCAC_INSTALL_LOG_PATH = value21;
            this.VCAC_INSTALL_LOG_FILENAME = value22;
            this.VCAC_CONFIG_TOOL_DESTINATION_PATH = value23;
        }

        public T1 VCAC_FEATURES_CLI_CUSTOM_INSTALLDIR { get; private set; }

        public T2 VCAC_SERVER_WEBSITE_SECURITY_PASSPHRASE { get; private set; }

        public T3 VCAC_SERVER_WEBSITE_NAME { get; private set; }

        public T4 VCAC_SERVER_WEBSITE_HTTPS_PORT { get; private set; }

        public T5 VCAC_SERVER_WEBSITE_SSL_THUMBPRINT { get; private set; }

        public T6 VCAC_SERVER_SERVICE_WINDOWS_USERNAME { get; private set; }

        public T7 VCAC_SERVER_SERVICE_WINDOWS_PASSWORD { get; private set; }

        public T8 VCAC_SERVER_WEBSITE_HOSTNAME { get; private set; }

        public T9 VCAC_SERVER_WEBSITE_VCAC_BASE_URL { get; private set; }

        public T10 VCAC_SERVER_WEBSITE_RALDAVIK_BASE_URL { get; private set; }

        public T11 VCAC_SERVER_DATABASE_SERVER_NAME { get; private set; }

        public T12 VCAC_SERVER_DATABASE_NAME { get; private set; }

        public T13 VCAC_SERVER_DATABASE_USE_SSL_ENCRYPTION { get; private set; }

        public T14 VCAC_SERVER_SERVICE_INSTALLDIR { get; private set; }

        public T15 VCAC_SERVER_SERVICE_UPGRADE_RUN { get; private set; }

        public T16 VCAC_SERVER_DATABASE_USE_WINDOWS_CREDENTIALS { get; private set; }

        public T17 VCAC_SERVER_DATABASE_USERNAME { get; private set; }

        public T18 VCAC_SERVER_DATABASE_PASSWORD { get; private set; }

        public T19 VCAC_SERVER_SERVICE_START_AUTOMATICALLY { get; private set; }

        public T20 VCAC_SERVER_SERVICE_START_MANUALLY { get; private set; }

        public T21 VCAC_INSTALL_LOG_PATH { get; private set; }

        public T22 VCAC_INSTALL_LOG_FILENAME { get; private set; }

        public T23 VCAC_CONFIG_TOOL_DESTINATION_PATH { get; private set; }

        /// <summary>
        /// Same mapping step as the other template records; its keys are the twenty-three property
        /// names above.
        /// </summary>
        public Dictionary<string, object> Dictionary()
        {
            return SyntaxHelper.Dictionary(this);
        }
    }
}
