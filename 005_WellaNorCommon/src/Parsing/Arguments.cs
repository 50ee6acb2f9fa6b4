/*
 * Builds command-line argument descriptors. Each static method returns a new CommandLineArgument
 * that carries a key, its short and long flags, a help message, whether the argument must be
 * present and whether a value follows the flag. The keys live in static readonly string fields, so
 * the code that builds an argument and the code that reads its key can use the same field. Several
 * methods share a short flag, such as "-c", "-p", "-s" and "-d", so the short flag alone does not
 * tell apart arguments from different factories; their long flags and keys differ.
 */
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Common.Parsing
{
    /// <summary>
    /// Holds no state beyond the key fields, which are set once when the type is first used. Every
    /// factory call builds a new object rather than handing back a shared one.
    /// </summary>
    public static class Arguments
    {
        /// <summary>
        /// Most keys come from the CommonStrings resources, so the text a key holds is whatever
        /// that resource defines. Each factory below copies its matching key into IndexName.
        /// </summary>
        public static readonly string DescriptionIndex = CommonStrings.Argument_Description;
        public static readonly string DomainIndex = CommonStrings.Argument_Domain;
        public static readonly string EmailTemplatePathIndex = CommonStrings.Argument_EmailTemplatePath;
        public static readonly string EmailTemplateConfigFileIndex = CommonStrings.Argument_EmailTemplateConfigFile;
        public static readonly string EventConfigFileIndex = CommonStrings.Argument_EventConfigFile;
        public static readonly string ExpressionConfigFileIndex = CommonStrings.Argument_ExpressionConfigFile;
        public static readonly string FileNameIndex = CommonStrings.Argument_FileName;
        public static readonly string ForceIndex = CommonStrings.Argument_Force;
        public static readonly string FriendlyNameIndex = CommonStrings.Argument_FriendlyName;
        public static readonly string IdIndex = CommonStrings.Argument_Id;
        public static readonly string IntervalIndex = CommonStrings.Argument_Interval;
        public static readonly string IsOrchestratorIndex = CommonStrings.Argument_IsOrchestrator;
        public static readonly string IterationIndex = CommonStrings.Argument_Iteration;
        public static readonly string NameIndex = CommonStrings.Argument_Name;
        public static readonly string OperationDefinitionIndex = CommonStrings.Argument_OperationDefinition;
        public static readonly string OutputFileIndex = CommonStrings.Argument_OutputFile;
        public static readonly string PasswordIndex = CommonStrings.Argument_Password;
        public static readonly string ProtectedIndex = CommonStrings.Argument_Protected;
        public static readonly string RepositoryRootUriIndex = CommonStrings.Argument_RootRepositoryUri;
        /// <summary>
        /// The repository keys here and the SQL credential keys further down read Repository_ and
        /// Sql_ resources rather than Argument_ ones. The factories use them in the same way.
        /// </summary>
        public static readonly string RepositoryPasswordIndex = CommonStrings.Repository_Password;
        public static readonly string RepositoryUserNameIndex = CommonStrings.Repository_User_Name;
        public static readonly string RevisionIndex = CommonStrings.Argument_Revision;
        public static readonly string RunOneOnlyIndex = CommonStrings.Argument_RunOneOnly;
        public static readonly string ScheduleConfigFileIndex = CommonStrings.Argument_ScheduleConfig;
        public static readonly string ScheduleIndex = CommonStrings.Argument_Schedule;
        public static readonly string SecurityConfigFileIndex = CommonStrings.Argument_SecurityConfigFile;
        public static readonly string SkillsIndex = CommonStrings.Argument_Skills;
        public static readonly string SqlDatabaseIndex = CommonStrings.Argument_SqlDatabase;
        public static readonly string SqlDatabaseEncryptConnectionIndex = CommonStrings.Argument_SqlDatabaseEncryptConnection;
        public static readonly string SqlServerIndex = CommonStrings.Argument_SqlServer;
        public static readonly string StoreIndex = CommonStrings.Argument_Store;
        public static readonly string UserIndex = CommonStrings.Argument_User;
        public static readonly string ValueIndex = CommonStrings.Argument_Value;
        public static readonly string VerboseIndex = CommonStrings.Argument_Verbose;
        public static readonly string SqlOutputFileIndex = CommonStrings.Argument_SqlOutputFile;

        /// <summary>
        /// These two keys are literals rather than resources, so their text is fixed in code and
        /// does not change with the resource file.
        /// </summary>
        public static readonly string TenantIdIndex = "TenantId";
        public static readonly string AlwaysTrustCertsIndex = "trustCerts";
        public static readonly string OverwriteIndex = CommonStrings.Argument_Overwrite;
        public static readonly string SqlPasswordIndex = CommonStrings.Sql_Password;
        public static readonly string SqlUserNameIndex = CommonStrings.Sql_User_Name;
        public static readonly string VirtualApplianceManagementInterfaceHostIndex = CommonStrings.Virtual_Appliance_Management_Interface_Host;
        public static readonly string EventBrokerTopicIndex = CommonStrings.Argument_EventBrokerTopic;
        public static readonly string EventBrokerRegisterTopicIndex = CommonStrings.Argument_EventBrokerRegisterTopic;
        public static readonly string EventBrokerUnregisterTopicIndex = CommonStrings.Argument_EventBrokerUnregisterTopic;

        /// <summary>
        /// Keys for the entity arguments, which the last three factories of the type build.
        /// </summary>
        public static readonly string EntityNameIndex = CommonStrings.Argument_EntityName;
        public static readonly string EntityModelNameIndex = CommonStrings.Argument_EntityModelName;
        public static readonly string EntityAuditIndex = CommonStrings.Argument_EntityAudit;

        /// <summary>
        /// Optional by default but followed by a value. Its "-d" flag is also the short flag of
        /// SqlDatabase.
        /// </summary>
        public static CommandLineArgument Description(string helpMessage, bool required = false, bool takesValue = true)
        {
            // CommandFlags = { ... } is a collection initializer. It calls Add on the collection
            // the property getter returns, so CommandLineArgument must already hold a collection
            // there when the object is created. The flags are added in the order written, short
            // form first.
            return new CommandLineArgument
            {
                IndexName = Arguments.DescriptionIndex,
                CommandFlags = { "-d", "--description" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// The attribute silences the code-analysis rule against optional parameters. Like
        /// Description, this argument is optional and takes a value unless the caller passes
        /// otherwise.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Just following the convention that was already used in this file")]
        public static CommandLineArgument Domain(string helpMessage, bool required = false, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.DomainIndex,
                CommandFlags = { "-dn", "--domain" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// TakesValue is fixed to true, so only whether the argument is required can change. Its
        /// "-c" flag is shared with the other config-file arguments.
        /// </summary>
        public static CommandLineArgument EmailTemplateConfigFile(string helpMessage, bool required = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EmailTemplateConfigFileIndex,
                CommandFlags = { "-c", "--emailConfig" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = true
            };
        }

        /// <summary>
        /// Same shape as EmailTemplateConfigFile: required by default and always followed by a
        /// value. Its "-p" flag is shared with Password and Protected.
        /// </summary>
        public static CommandLineArgument EmailTemplatePath(string helpMessage, bool required = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EmailTemplatePathIndex,
                CommandFlags = { "-p", "--emailPath" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = true
            };
        }

        /// <summary>
        /// Required and valued by default, and a caller can override both. This factory and five
        /// others answer to "-c" (EmailTemplateConfigFile, ExpressionConfigFile,
        /// OperationDefinition, ScheduleConfigFile, SecurityConfigFile); they differ only in key
        /// and long flag.
        /// </summary>
        public static CommandLineArgument EventConfigFile(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EventConfigFileIndex,
                CommandFlags = { "-c", "--eventConfig" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Another "-c" argument with the same overridable defaults as EventConfigFile.
        /// </summary>
        public static CommandLineArgument ExpressionConfigFile(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.ExpressionConfigFileIndex,
                CommandFlags = { "-c", "--expressionConfig" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A file-name argument that is required and valued by default. No other factory here uses
        /// "-f".
        /// </summary>
        public static CommandLineArgument FileName(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.FileNameIndex,
                CommandFlags = { "-f", "--filename" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A switch that is never required and never followed by a value, so its presence alone
        /// carries the meaning. It has only the long flag "--Force", which starts with a capital
        /// letter, unlike most long flags here.
        /// </summary>
        public static CommandLineArgument Force(string helpMessage)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.ForceIndex,
                CommandFlags = { "--Force" },
                HelpMessage = helpMessage,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// Optional by default and always followed by a value, since only required can change. Only
        /// a long flag is given.
        /// </summary>
        public static CommandLineArgument FriendlyName(string helpMessage, bool required = false)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.FriendlyNameIndex,
                CommandFlags = { "--friendlyName" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = true
            };
        }

        /// <summary>
        /// Long flag only, and required and valued by default.
        /// </summary>
        public static CommandLineArgument Id(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.IdIndex,
                CommandFlags = { "--id" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Long flag only, with the same required and value defaults as Id.
        /// </summary>
        public static CommandLineArgument Interval(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.IntervalIndex,
                CommandFlags = { "--interval" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Unlike the other arguments that have only a long flag, this one is optional by default.
        /// It still takes a value unless takesValue is false, so a caller that wants a plain switch
        /// must pass false.
        /// </summary>
        public static CommandLineArgument IsOrchestrator(string helpMessage, bool required = false, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.IsOrchestratorIndex,
                CommandFlags = { "--isOrchestrator" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Required and valued by default. No other factory here uses "-i".
        /// </summary>
        public static CommandLineArgument Iteration(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.IterationIndex,
                CommandFlags = { "-i", "--iteration" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Required and valued by default. No other factory here uses "-n".
        /// </summary>
        public static CommandLineArgument Name(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.NameIndex,
                CommandFlags = { "-n", "--name" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A further "-c" argument; its key and long flag "--operationConfig" are what set it apart
        /// from the config-file arguments.
        /// </summary>
        public static CommandLineArgument OperationDefinition(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.OperationDefinitionIndex,
                CommandFlags = { "-c", "--operationConfig" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Shares "-o" with RunOneOnly, but OutputFile takes a value by default while RunOneOnly is
        /// a fixed switch.
        /// </summary>
        public static CommandLineArgument OutputFile(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.OutputFileIndex,
                CommandFlags = { "-o", "--output" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Optional by default, unlike OutputFile. Its short flag "-sql" is several letters long,
        /// as are "-dn", "-rp", "-val" and others in this type.
        /// </summary>
        public static CommandLineArgument SqlOutputFile(string helpMessage, bool required = false, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SqlOutputFileIndex,
                CommandFlags = { "-sql", "--sqlOutput" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Optional and valued by default. It shares "-p" with EmailTemplatePath and Protected.
        /// </summary>
        public static CommandLineArgument Password(string helpMessage, bool required = false, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.PasswordIndex,
                CommandFlags = { "-p", "--password" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A fixed switch, neither required nor valued, with no parameters to change that. Its "-p"
        /// flag overlaps Password and EmailTemplatePath.
        /// </summary>
        public static CommandLineArgument Protected(string helpMessage)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.ProtectedIndex,
                CommandFlags = { "-p", "--protected" },
                HelpMessage = helpMessage,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// Takes no parameters. The help text comes from CommonStrings, and the argument is always
        /// optional and valued, with only a long flag.
        /// </summary>
        public static CommandLineArgument RepositoryRootUri()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.RepositoryRootUriIndex,
                CommandFlags = { "--repository" },
                HelpMessage = CommonStrings.Argument_Help_RepositoryUri,
                RequireArgument = false,
                TakesValue = true
            };
        }

        /// <summary>
        /// Paired with RepositoryUserName. Both are fixed as optional valued arguments whose help
        /// text is taken from CommonStrings.
        /// </summary>
        public static CommandLineArgument RepositoryPassword()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.RepositoryPasswordIndex,
                CommandFlags = { "-rp", "--repositorypassword" },
                HelpMessage = CommonStrings.ArgRepositoryPasswordParameterHelpMessage,
                RequireArgument = false,
                TakesValue = true
            };
        }

        public static CommandLineArgument RepositoryUserName()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.RepositoryUserNameIndex,
                CommandFlags = { "-ru", "--repositoryusername" },
                HelpMessage = CommonStrings.ArgRepositoryUsernameParameterHelpMessage,
                RequireArgument = false,
                TakesValue = true
            };
        }

        /// <summary>
        /// Required and valued by default. It shares "-r" with EventBrokerRegisterTopic, which is a
        /// switch.
        /// </summary>
        public static CommandLineArgument Revision(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.RevisionIndex,
                CommandFlags = { "-r", "--revision" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A fixed switch like Force. Its "-o" flag overlaps OutputFile.
        /// </summary>
        public static CommandLineArgument RunOneOnly(string helpMessage)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.RunOneOnlyIndex,
                CommandFlags = { "-o", "--runOneOnly" },
                HelpMessage = helpMessage,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// Schedule, Skills and SqlServer all use "-s", and each is required and valued by default.
        /// </summary>
        public static CommandLineArgument Schedule(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.ScheduleIndex,
                CommandFlags = { "-s", "--schedule" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A config-file argument on "-c" with the same overridable defaults as EventConfigFile.
        /// </summary>
        public static CommandLineArgument ScheduleConfigFile(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.ScheduleConfigFileIndex,
                CommandFlags = { "-c", "--scheduleConfig" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Also on "-c", set apart by its key and the long flag "--securityConfig".
        /// </summary>
        public static CommandLineArgument SecurityConfigFile(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SecurityConfigFileIndex,
                CommandFlags = { "-c", "--securityConfig" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A third "-s" argument, next to Schedule and SqlServer.
        /// </summary>
        public static CommandLineArgument Skills(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SkillsIndex,
                CommandFlags = { "-s", "--skills" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Shares "-d" with Description. This one is required by default, whereas Description is
        /// optional.
        /// </summary>
        public static CommandLineArgument SqlDatabase(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SqlDatabaseIndex,
                CommandFlags = { "-d", "--database" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Required and valued by default, and on "-s" with Schedule and Skills.
        /// </summary>
        public static CommandLineArgument SqlServer(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SqlServerIndex,
                CommandFlags = { "-s", "--server" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Both defaults are false, so by default this is an optional switch. A caller can still
        /// make it required or make it take a value.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static CommandLineArgument SqlDatabaseEncryptConnection(string helpMessage, bool required = false, bool takesValue = false)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SqlDatabaseEncryptConnectionIndex,
                CommandFlags = { "-N", "--encrypt" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Optional and valued by default, with only a long flag.
        /// </summary>
        public static CommandLineArgument Store(string helpMessage, bool required = false, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.StoreIndex,
                CommandFlags = { "--store" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Shares "-u" with EventBrokerUnregisterTopic, which is a switch. This one is optional and
        /// valued by default.
        /// </summary>
        public static CommandLineArgument User(string helpMessage, bool required = false, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.UserIndex,
                CommandFlags = { "-u", "--user" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// A fixed optional switch whose help text comes from CommonStrings. No parameter lets a
        /// caller make it required or valued.
        /// </summary>
        public static CommandLineArgument Verbose()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.VerboseIndex,
                CommandFlags = { "-v", "--verbose" },
                HelpMessage = CommonStrings.Argument_Help_Verbose,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// As with the email-template arguments, only required can change. A value always follows
        /// "-val" or "--value".
        /// </summary>
        public static CommandLineArgument Value(string helpMessage, bool required = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.ValueIndex,
                CommandFlags = { "-val", "--value" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = true
            };
        }

        /// <summary>
        /// Fixed as required and valued, with no parameter to relax either. Its key is the literal
        /// held in TenantIdIndex rather than a resource string.
        /// </summary>
        public static CommandLineArgument TenantId()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.TenantIdIndex,
                CommandFlags = { "-t", "--tenant" },
                HelpMessage = CommonStrings.ArgTenantIdHelpMessage,
                RequireArgument = true,
                TakesValue = true
            };
        }

        /// <summary>
        /// A fixed switch whose key is the literal held in AlwaysTrustCertsIndex. Its help text
        /// comes from CommonStrings.
        /// </summary>
        public static CommandLineArgument AlwaysTrustCerts()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.AlwaysTrustCertsIndex,
                CommandFlags = { "-tc", "--AlwaysTrustCerts" },
                HelpMessage = CommonStrings.ArgAlwaysTrustCertsHelpMessage,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// A fixed switch with only a long flag. Its key, unlike the literal ones, comes from the
        /// Argument_Overwrite resource.
        /// </summary>
        public static CommandLineArgument Overwrite()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.OverwriteIndex,
                CommandFlags = { "--overwrite" },
                HelpMessage = CommonStrings.Argument_Help_Overwrite,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// Fixed as required and valued, like TenantId, with the help text taken from
        /// CommonStrings.
        /// </summary>
        public static CommandLineArgument VirtualApplianceManagementInterfaceHost()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.VirtualApplianceManagementInterfaceHostIndex,
                CommandFlags = { "-vamih", "--vamihost" },
                HelpMessage = CommonStrings.ArgsVamiHostHelpMessage,
                RequireArgument = true,
                TakesValue = true
            };
        }


        /// <summary>
        /// SqlPassword and SqlUserName mirror the repository credential pair: fixed optional valued
        /// arguments whose keys come from Sql_ resources.
        /// </summary>
        public static CommandLineArgument SqlPassword()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SqlPasswordIndex,
                CommandFlags = { "-sp", "--sqlpassword" },
                HelpMessage = CommonStrings.ArgSqlPasswordParameterHelpMessage,
                RequireArgument = false,
                TakesValue = true
            };
        }

        public static CommandLineArgument SqlUserName()
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.SqlUserNameIndex,
                CommandFlags = { "-su", "--sqlusername" },
                HelpMessage = CommonStrings.ArgSqlUsernameParameterHelpMessage,
                RequireArgument = false,
                TakesValue = true
            };
        }

        /// <summary>
        /// Required and valued by default. No other factory here uses "-e".
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static CommandLineArgument EventBrokerTopic(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EventBrokerTopicIndex,
                CommandFlags = { "-e", "--ebstopic" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// The register and unregister arguments are both fixed switches. Their "-r" and "-u" flags
        /// overlap Revision and User.
        /// </summary>
        public static CommandLineArgument EventBrokerRegisterTopic(string helpMessage)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EventBrokerRegisterTopicIndex,
                CommandFlags = { "-r", "--register" },
                HelpMessage = helpMessage,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// Same fixed switch shape as EventBrokerRegisterTopic, under its own key and the long flag
        /// "--unregister".
        /// </summary>
        public static CommandLineArgument EventBrokerUnregisterTopic(string helpMessage)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EventBrokerUnregisterTopicIndex,
                CommandFlags = { "-u", "--unregister" },
                HelpMessage = helpMessage,
                RequireArgument = false,
                TakesValue = false
            };
        }

        /// <summary>
        /// Required and valued by default, and a caller can override both.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static CommandLineArgument EntityName(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EntityNameIndex,
                CommandFlags = { "-en", "--entityname" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Same defaults as EntityName, under the "-emn" and "--entitymodelname" flags.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static CommandLineArgument EntityModelName(string helpMessage, bool required = true, bool takesValue = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EntityModelNameIndex,
                CommandFlags = { "-emn", "--entitymodelname" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = takesValue
            };
        }

        /// <summary>
        /// Required by default but never valued, since TakesValue is fixed to false. This makes it
        /// a switch that a command can require to be present.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public static CommandLineArgument EntityAudit(string helpMessage, bool required = true)
        {
            return new CommandLineArgument
            {
                IndexName = Arguments.EntityAuditIndex,
                CommandFlags = { "-ea", "--entityaudit" },
                HelpMessage = helpMessage,
                RequireArgument = required,
                TakesValue = false
            };
        }
    }
}
