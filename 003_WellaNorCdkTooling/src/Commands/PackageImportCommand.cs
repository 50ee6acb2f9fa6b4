/*
 * Imports a package file into a SQL Server database named on the command line, running the import
 * as a queued action of a repository unit of work. CommandDefinition builds the argument set and
 * links related arguments through DependsOn. Execute reads those values and falls back to
 * application settings for any missing credentials. It then enqueues PackageHelpers.ImportPackage
 * on a unit of work over RepositoryModelEntities and commits it. Any exception becomes a warning
 * and return code 1.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Configuration;
    using System.Globalization;

    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Parsing;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Tools.Common;
    using Unity;

    /// <summary>
    /// Encapsulate the Packag-Import Command
    /// </summary>
    public class PackageImportCommand
    {
        /// <summary>
        /// Dependency container
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// Initializes a new instance of the PackageImportCommand class
        /// </summary>
        /// <param name="container">Dependency Container</param>
        public PackageImportCommand(IUnityContainer container)
        {
            // Rejecting null here lets Execute use the container field without a check of its own.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        /// <summary>
        /// Gets the Command Line Sub-Command
        /// </summary>
        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                // Server and database are both required; the remaining arguments are optional.
                CommandLineArgument sqlServerArg = Arguments.SqlServer(ApplicationResources.Argument_Help_Common_SqlServer, required: true);
                CommandLineArgument sqlDatabaseArg = Arguments.SqlDatabase(ApplicationResources.Argument_Help_Common_SqlDatabase, required: true);
                // Records that the database argument depends on the server argument.
                sqlDatabaseArg.DependsOn.Add(sqlServerArg);
                // The app-setting key names are formatted into the help text, and Execute looks up
                // the same two keys when an argument is absent.
                CommandLineArgument userArg = Arguments.User(string.Format(CultureInfo.CurrentCulture, ApplicationResources.Argument_Help_Common_User, "Default Sql User"));
                CommandLineArgument passwordArg = Arguments.Password(string.Format(CultureInfo.CurrentCulture, ApplicationResources.Argument_Help_Common_Password, "Default Sql Password"));
                // User and password each depend on the other, so the link runs in both directions
                // rather than one.
                userArg.DependsOn.Add(passwordArg);
                passwordArg.DependsOn.Add(userArg);

                // The locally built argument objects are the ones placed in the list, so the
                // DependsOn links set above belong to the registered arguments.
                return new CommandLineSubCommand()
                {
                    IndexName = "Package-Import",
                    HelpMessage = ApplicationResources.Command_Help_PackageImport,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                            Arguments.FileName(ApplicationResources.Argument_Help_PackageImport_FileName, required: true),
                            sqlServerArg,
                            sqlDatabaseArg,
                            userArg,
                            passwordArg,
                            Arguments.RepositoryRootUri(),
                            Arguments.Verbose()
                        }
                };
            }
        }

        /// <summary>
        /// Executes the Package-Import command
        /// </summary>
        /// <param name="parser">Parser with all the command line args that control this execution</param>
        /// <returns>Return Code</returns>
        public int Execute(CommandLineParser parser)
        {
            // Unlike the other commands, Execute here is public, so it can be called directly with
            // a parser as well as through CommandDefinition.
            try
            {
                string packageFile = parser.GetArgument(Arguments.FileNameIndex);
                string server = parser.GetArgument(Arguments.SqlServerIndex);
                string database = parser.GetArgument(Arguments.SqlDatabaseIndex);

                // If there are no arguments of username and password, then fall back to the configured defaults
                string username = parser.GetArgument(Arguments.UserIndex) ?? ConfigurationManager.AppSettings["Default Sql User"];
                    // The ?? fallback applies only when GetArgument returns null; if the app
                    // setting is also absent, the value stays null and is passed on to
                    // ImportPackage as it is.
                    string password = parser.GetArgument(Arguments.PasswordIndex) ?? ConfigurationManager.AppSettings["Default Sql Password"];
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // The unit of work is opened against the same root uri that is also handed to
                // ImportPackage.
                using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // ImportPackage is not called here; it is queued on the unit of work, and the
                    // lambda captures the local values for when the queued action runs.
                    uow.ManagedActions.Enqueue(() => PackageHelpers.ImportPackage(packageFile, server, database, username, password, uri));

                    // Commit sits inside the using block so it happens before disposal; an
                    // exception from Commit reaches the catch below.
                    uow.Commit();
                }
            }
            catch (Exception exception)
            {
                // With the verbose switch the whole exception is written; otherwise only its
                // Message is written.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    parser.WriteWarning(exception);
                }
                else
                {
                    parser.WriteWarning(exception.Message);
                }

                // Status 1 reports failure; 0 is returned only when Commit completes without
                // throwing.
                return 1;
            }

            return 0;
        }
    }
}
