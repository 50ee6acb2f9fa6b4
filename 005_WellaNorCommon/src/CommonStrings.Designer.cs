namespace WellaNor.Common
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings of WellaNor.Core.Common (argument names and help, parser and retry messages), read from
    /// the embedded CommonStrings resource.
    /// </summary>
    internal static class CommonStrings
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("WellaNor.Common.CommonStrings", typeof(CommonStrings).Assembly);
                }

                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Looks up a localized string similar to Trust the server certificate without validating it.
        /// </summary>
        internal static string ArgAlwaysTrustCertsHelpMessage
        {
            get { return ResourceManager.GetString("ArgAlwaysTrustCertsHelpMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The password of the repository user.
        /// </summary>
        internal static string ArgRepositoryPasswordParameterHelpMessage
        {
            get { return ResourceManager.GetString("ArgRepositoryPasswordParameterHelpMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The repository user name (domain\user).
        /// </summary>
        internal static string ArgRepositoryUsernameParameterHelpMessage
        {
            get { return ResourceManager.GetString("ArgRepositoryUsernameParameterHelpMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The password of the SQL Server user.
        /// </summary>
        internal static string ArgSqlPasswordParameterHelpMessage
        {
            get { return ResourceManager.GetString("ArgSqlPasswordParameterHelpMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The SQL Server user name. Windows authentication is used when it is not given.
        /// </summary>
        internal static string ArgSqlUsernameParameterHelpMessage
        {
            get { return ResourceManager.GetString("ArgSqlUsernameParameterHelpMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The tenant id.
        /// </summary>
        internal static string ArgTenantIdHelpMessage
        {
            get { return ResourceManager.GetString("ArgTenantIdHelpMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The host name of the virtual appliance management interface.
        /// </summary>
        internal static string ArgsVamiHostHelpMessage
        {
            get { return ResourceManager.GetString("ArgsVamiHostHelpMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The argument '{0}' requires the argument '{1}'.
        /// </summary>
        internal static string ArgumentDependecyNeeded
        {
            get { return ResourceManager.GetString("ArgumentDependecyNeeded", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The argument '{0}' depends on an argument that is not part of this command.
        /// </summary>
        internal static string ArgumentDependecyNotFound
        {
            get { return ResourceManager.GetString("ArgumentDependecyNotFound", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The argument '{0}' expects a value.
        /// </summary>
        internal static string ArgumentExpectsValue
        {
            get { return ResourceManager.GetString("ArgumentExpectsValue", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The required argument '{0}' is missing.
        /// </summary>
        internal static string ArgumentMissing
        {
            get { return ResourceManager.GetString("ArgumentMissing", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The argument '{0}' is given more than once.
        /// </summary>
        internal static string ArgumentMoreThanOnce
        {
            get { return ResourceManager.GetString("ArgumentMoreThanOnce", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The argument '{0}' is not part of the command '{1}'.
        /// </summary>
        internal static string ArgumentNotPartOfCommand
        {
            get { return ResourceManager.GetString("ArgumentNotPartOfCommand", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The argument {0} cannot be null.
        /// </summary>
        internal static string ArgumentNullError
        {
            get { return ResourceManager.GetString("ArgumentNullError", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to     Requires: {0}
        /// </summary>
        internal static string ArgumentRequiresFollowingArguments
        {
            get { return ResourceManager.GetString("ArgumentRequiresFollowingArguments", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The value is not valid.
        /// </summary>
        internal static string ArgumentValueInvalid
        {
            get { return ResourceManager.GetString("ArgumentValueInvalid", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Description
        /// </summary>
        internal static string Argument_Description
        {
            get { return ResourceManager.GetString("Argument_Description", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Domain
        /// </summary>
        internal static string Argument_Domain
        {
            get { return ResourceManager.GetString("Argument_Domain", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EmailTemplateConfigFile
        /// </summary>
        internal static string Argument_EmailTemplateConfigFile
        {
            get { return ResourceManager.GetString("Argument_EmailTemplateConfigFile", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EmailTemplatePath
        /// </summary>
        internal static string Argument_EmailTemplatePath
        {
            get { return ResourceManager.GetString("Argument_EmailTemplatePath", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EntityAudit
        /// </summary>
        internal static string Argument_EntityAudit
        {
            get { return ResourceManager.GetString("Argument_EntityAudit", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EntityModelName
        /// </summary>
        internal static string Argument_EntityModelName
        {
            get { return ResourceManager.GetString("Argument_EntityModelName", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EntityName
        /// </summary>
        internal static string Argument_EntityName
        {
            get { return ResourceManager.GetString("Argument_EntityName", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EventBrokerRegisterTopic
        /// </summary>
        internal static string Argument_EventBrokerRegisterTopic
        {
            get { return ResourceManager.GetString("Argument_EventBrokerRegisterTopic", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EventBrokerTopic
        /// </summary>
        internal static string Argument_EventBrokerTopic
        {
            get { return ResourceManager.GetString("Argument_EventBrokerTopic", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EventBrokerUnregisterTopic
        /// </summary>
        internal static string Argument_EventBrokerUnregisterTopic
        {
            get { return ResourceManager.GetString("Argument_EventBrokerUnregisterTopic", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to EventConfigFile
        /// </summary>
        internal static string Argument_EventConfigFile
        {
            get { return ResourceManager.GetString("Argument_EventConfigFile", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to ExpressionConfigFile
        /// </summary>
        internal static string Argument_ExpressionConfigFile
        {
            get { return ResourceManager.GetString("Argument_ExpressionConfigFile", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to FileName
        /// </summary>
        internal static string Argument_FileName
        {
            get { return ResourceManager.GetString("Argument_FileName", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Force
        /// </summary>
        internal static string Argument_Force
        {
            get { return ResourceManager.GetString("Argument_Force", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to FriendlyName
        /// </summary>
        internal static string Argument_FriendlyName
        {
            get { return ResourceManager.GetString("Argument_FriendlyName", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Overwrite the existing item.
        /// </summary>
        internal static string Argument_Help_Overwrite
        {
            get { return ResourceManager.GetString("Argument_Help_Overwrite", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The root URI of the repository, for example https://server/repository/.
        /// </summary>
        internal static string Argument_Help_RepositoryUri
        {
            get { return ResourceManager.GetString("Argument_Help_RepositoryUri", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Write detailed output.
        /// </summary>
        internal static string Argument_Help_Verbose
        {
            get { return ResourceManager.GetString("Argument_Help_Verbose", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Id
        /// </summary>
        internal static string Argument_Id
        {
            get { return ResourceManager.GetString("Argument_Id", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Interval
        /// </summary>
        internal static string Argument_Interval
        {
            get { return ResourceManager.GetString("Argument_Interval", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to IsOrchestrator
        /// </summary>
        internal static string Argument_IsOrchestrator
        {
            get { return ResourceManager.GetString("Argument_IsOrchestrator", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Iteration
        /// </summary>
        internal static string Argument_Iteration
        {
            get { return ResourceManager.GetString("Argument_Iteration", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Name
        /// </summary>
        internal static string Argument_Name
        {
            get { return ResourceManager.GetString("Argument_Name", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to OperationDefinition
        /// </summary>
        internal static string Argument_OperationDefinition
        {
            get { return ResourceManager.GetString("Argument_OperationDefinition", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to OutputFile
        /// </summary>
        internal static string Argument_OutputFile
        {
            get { return ResourceManager.GetString("Argument_OutputFile", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Overwrite
        /// </summary>
        internal static string Argument_Overwrite
        {
            get { return ResourceManager.GetString("Argument_Overwrite", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Password
        /// </summary>
        internal static string Argument_Password
        {
            get { return ResourceManager.GetString("Argument_Password", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Protected
        /// </summary>
        internal static string Argument_Protected
        {
            get { return ResourceManager.GetString("Argument_Protected", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Revision
        /// </summary>
        internal static string Argument_Revision
        {
            get { return ResourceManager.GetString("Argument_Revision", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to RepositoryUri
        /// </summary>
        internal static string Argument_RootRepositoryUri
        {
            get { return ResourceManager.GetString("Argument_RootRepositoryUri", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to RunOneOnly
        /// </summary>
        internal static string Argument_RunOneOnly
        {
            get { return ResourceManager.GetString("Argument_RunOneOnly", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Schedule
        /// </summary>
        internal static string Argument_Schedule
        {
            get { return ResourceManager.GetString("Argument_Schedule", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to ScheduleConfigFile
        /// </summary>
        internal static string Argument_ScheduleConfig
        {
            get { return ResourceManager.GetString("Argument_ScheduleConfig", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to SecurityConfigFile
        /// </summary>
        internal static string Argument_SecurityConfigFile
        {
            get { return ResourceManager.GetString("Argument_SecurityConfigFile", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Skills
        /// </summary>
        internal static string Argument_Skills
        {
            get { return ResourceManager.GetString("Argument_Skills", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to SqlDatabase
        /// </summary>
        internal static string Argument_SqlDatabase
        {
            get { return ResourceManager.GetString("Argument_SqlDatabase", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to SqlDatabaseEncryptConnection
        /// </summary>
        internal static string Argument_SqlDatabaseEncryptConnection
        {
            get { return ResourceManager.GetString("Argument_SqlDatabaseEncryptConnection", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to SqlOutputFile
        /// </summary>
        internal static string Argument_SqlOutputFile
        {
            get { return ResourceManager.GetString("Argument_SqlOutputFile", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to SqlServer
        /// </summary>
        internal static string Argument_SqlServer
        {
            get { return ResourceManager.GetString("Argument_SqlServer", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Store
        /// </summary>
        internal static string Argument_Store
        {
            get { return ResourceManager.GetString("Argument_Store", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to User
        /// </summary>
        internal static string Argument_User
        {
            get { return ResourceManager.GetString("Argument_User", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Value
        /// </summary>
        internal static string Argument_Value
        {
            get { return ResourceManager.GetString("Argument_Value", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Verbose
        /// </summary>
        internal static string Argument_Verbose
        {
            get { return ResourceManager.GetString("Argument_Verbose", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Type 'help &lt;command&gt;' to see the arguments of a command.
        /// </summary>
        internal static string CommandHelpArgument
        {
            get { return ResourceManager.GetString("CommandHelpArgument", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Commands:
        /// </summary>
        internal static string CommandHelpTitle
        {
            get { return ResourceManager.GetString("CommandHelpTitle", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Unknown command. Type 'help' to list the commands.
        /// </summary>
        internal static string CommandNotFound
        {
            get { return ResourceManager.GetString("CommandNotFound", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The command line has not been parsed successfully.
        /// </summary>
        internal static string CommandNotParsed
        {
            get { return ResourceManager.GetString("CommandNotParsed", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to This command takes no arguments.
        /// </summary>
        internal static string CommandTakesNoArguments
        {
            get { return ResourceManager.GetString("CommandTakesNoArguments", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The connection failed because the certificate of the endpoint is not trusted.
        /// </summary>
        internal static string ConectionFailedDueToCertError
        {
            get { return ResourceManager.GetString("ConectionFailedDueToCertError", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to   {0} {1}
        /// </summary>
        internal static string GenericHelp
        {
            get { return ResourceManager.GetString("GenericHelp", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Only IPv4 addresses are supported.
        /// </summary>
        internal static string InvalidAddressFamily
        {
            get { return ResourceManager.GetString("InvalidAddressFamily", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Help was asked for a command that does not exist.
        /// </summary>
        internal static string InvalidSubCommandCall
        {
            get { return ResourceManager.GetString("InvalidSubCommandCall", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to [{0}] [{1}:{2}] {3}
        /// </summary>
        internal static string MessageWithThreadAndContextId
        {
            get { return ResourceManager.GetString("MessageWithThreadAndContextId", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to arguments
        /// </summary>
        internal static string NoArgumentsToParse
        {
            get { return ResourceManager.GetString("NoArgumentsToParse", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to {0}{1}\n
        /// </summary>
        internal static string ParsingError
        {
            get { return ResourceManager.GetString("ParsingError", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to RepositoryPassword
        /// </summary>
        internal static string Repository_Password
        {
            get { return ResourceManager.GetString("Repository_Password", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to RepositoryUserName
        /// </summary>
        internal static string Repository_User_Name
        {
            get { return ResourceManager.GetString("Repository_User_Name", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Request {0} returned {1} ({2}) after {3}
        /// </summary>
        internal static string ResponseStatusCodeFormat
        {
            get { return ResourceManager.GetString("ResponseStatusCodeFormat", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to cmd.exe
        /// </summary>
        internal static string RestartProccesCommand
        {
            get { return ResourceManager.GetString("RestartProccesCommand", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to /c net stop "{0}" &amp; net start "{0}"
        /// </summary>
        internal static string RestartProcessArguments
        {
            get { return ResourceManager.GetString("RestartProcessArguments", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The operation failed: {0}{1}{2}
        /// </summary>
        internal static string RetryErrorMessage
        {
            get { return ResourceManager.GetString("RetryErrorMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Retrying the operation; {0} retries left, the next after {1}.
        /// </summary>
        internal static string RetryingMessage
        {
            get { return ResourceManager.GetString("RetryingMessage", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to SqlPassword
        /// </summary>
        internal static string Sql_Password
        {
            get { return ResourceManager.GetString("Sql_Password", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to SqlUserName
        /// </summary>
        internal static string Sql_User_Name
        {
            get { return ResourceManager.GetString("Sql_User_Name", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to     Optional
        /// </summary>
        internal static string SubCommandArgumentOptional
        {
            get { return ResourceManager.GetString("SubCommandArgumentOptional", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to     Required
        /// </summary>
        internal static string SubCommandArgumentRequired
        {
            get { return ResourceManager.GetString("SubCommandArgumentRequired", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Description: {0}
        /// </summary>
        internal static string SubCommandCommandDescription
        {
            get { return ResourceManager.GetString("SubCommandCommandDescription", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to   {0}
        /// </summary>
        internal static string SubCommandHelpArgument
        {
            get { return ResourceManager.GetString("SubCommandHelpArgument", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to     {0}
        /// </summary>
        internal static string SubCommandHelpDescription
        {
            get { return ResourceManager.GetString("SubCommandHelpDescription", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to     Syntax: {0} &lt;value&gt;
        /// </summary>
        internal static string SubCommandHelpSyntax
        {
            get { return ResourceManager.GetString("SubCommandHelpSyntax", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to     Syntax: {0}
        /// </summary>
        internal static string SubCommandHelpSyntaxNoValue
        {
            get { return ResourceManager.GetString("SubCommandHelpSyntaxNoValue", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The command '{0}' is defined more than once.
        /// </summary>
        internal static string SubCommandMoreThanOnce
        {
            get { return ResourceManager.GetString("SubCommandMoreThanOnce", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to No commands are defined.
        /// </summary>
        internal static string SubCommandNotFound
        {
            get { return ResourceManager.GetString("SubCommandNotFound", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to VamiHost
        /// </summary>
        internal static string Virtual_Appliance_Management_Interface_Host
        {
            get { return ResourceManager.GetString("Virtual_Appliance_Management_Interface_Host", Culture); }
        }
    }
}
