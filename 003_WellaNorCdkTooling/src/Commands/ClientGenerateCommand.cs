/*
 * Generates client text from an input file and a security config, then writes it to an output
 * file. CommandDefinition declares seven required arguments plus the root URI and verbose flag,
 * with dependency links between the SQL arguments. Execute checks that the input file exists and
 * picks one of two ClientHelpers generators by the file's extension. It queues that call on a unit
 * of work and commits. Only after the unit of work is disposed does it write the captured text to
 * disk. Any exception becomes a warning and exit code 1.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Globalization;
    using System.IO;
    using WellaNor.Tools.Common;
    using WellaNor.Common.Parsing;
    using WellaNor.Repository.RepositoryModel;
    using Unity;

    public class ClientGenerateCommand
    {
        public ClientGenerateCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        private IUnityContainer container;

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                // The arguments are built as locals first, so their DependsOn lists can refer to
                // each other before they are placed in the subcommand.
                CommandLineArgument file = Arguments.FileName(
                    ApplicationResources.Argument_Help_ClientGenerate_FileName,
                    required: true);

                CommandLineArgument securityConfig = Arguments.SecurityConfigFile(
                    ApplicationResources.Argument_Help_Common_SecurityConfig,
                    required: true);

                CommandLineArgument server = Arguments.SqlServer(
                    ApplicationResources.Argument_Help_Common_SqlServer,
                    required: true);

                CommandLineArgument database = Arguments.SqlDatabase(
                    ApplicationResources.Argument_Help_Common_SqlDatabase,
                    required: true);
                // The database argument lists the server argument in its DependsOn.
                database.DependsOn.Add(server);

                CommandLineArgument username = Arguments.User(
                    String.Format(CultureInfo.CurrentCulture, ApplicationResources.Argument_Help_Common_User, "Default Sql User"), 
                    required: true);

                CommandLineArgument password = Arguments.Password(
                    String.Format(CultureInfo.CurrentCulture, ApplicationResources.Argument_Help_Common_Password, "Default Sql Password"), 
                    required: true);
                // Username and password each list the other, so the dependency runs both ways.
                password.DependsOn.Add(username);
                username.DependsOn.Add(password);

                CommandLineArgument output = Arguments.OutputFile(
                    ApplicationResources.Argument_Help_ClientGenerate_Output,
                    required: true);

                return new CommandLineSubCommand()
                {
                    CommandLineArguments = 
                    {
                        file,
                        securityConfig,
                        output,
                        server,
                        database,
                        username,
                        password,
                        Arguments.RepositoryRootUri(),
                        Arguments.Verbose()
                    },
                    IndexName = "Client-Generate",
                    HelpMessage = ApplicationResources.Command_Help_ClientGenerate,
                    ExecuteCommand = Execute
                };
            }
        }

        private int Execute(CommandLineParser parser)
        {
            // Starts at 0 and is set to 1 only in the catch block, so the method has a single
            // return point.
            int exitCode = 0;

            try
            {
                string edmxFilePath = parser.GetArgument(Arguments.FileNameIndex);
                string securityConfigFilePath = parser.GetArgument(Arguments.SecurityConfigFileIndex);
                string outputFile = parser.GetArgument(Arguments.OutputFileIndex);
                string server = parser.GetArgument(Arguments.SqlServerIndex);
                string catalog = parser.GetArgument(Arguments.SqlDatabaseIndex);
                string username = parser.GetArgument(Arguments.UserIndex);
                string password = parser.GetArgument(Arguments.PasswordIndex);
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // Fails early with an InvalidOperationException built from
                // ToolStrings.FileNotFound and the path, before any unit of work is opened.
                if (!File.Exists(edmxFilePath))
                {
                    throw Tools.Common.Diagnostics.InvalidOperationException(ToolStrings.FileNotFound, edmxFilePath);
                }

                // Compared with ==, which is ordinal and case-sensitive. "model.edmx" takes the
                // edmx branch, but "model.EDMX" goes to GenerateClientCode.
                bool isEdmxFile = (new FileInfo(edmxFilePath)).Extension == ".edmx";

                // The queued lambdas capture and assign this local. Because it starts as
                // String.Empty, the later write always has a value even if no assignment happened.
                string clientText = String.Empty;

                using (var unitOfWork = new WellaNor.Cdk.Tooling.Repositories.UnitOfWorkFactory(this.container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    if (isEdmxFile)
                    {
                        unitOfWork.ManagedActions.Enqueue(
                            () =>
                            {
                                clientText = Tools.Common.ClientHelpers.GenerateClientEdmx(edmxFilePath, securityConfigFilePath);
                            });
                    }
                    else
                    {
                        unitOfWork.ManagedActions.Enqueue(
                            () =>
                            {
                                // Non-edmx input also receives the SQL server, database and
                                // credentials, with null passed as the second argument.
                                clientText = Tools.Common.ClientHelpers.GenerateClientCode(edmxFilePath, null, securityConfigFilePath, server, catalog, username, password);
                            });
                    }

                    unitOfWork.Commit();
                }

                // The write happens after the using block has ended. StreamWriter(string) creates
                // the file or overwrites an existing one.
                var streamWriter = new StreamWriter(outputFile);

                try
                {
                    streamWriter.Write(clientText);
                }
                finally
                {
                    // Disposing in finally closes the file even when Write throws.
                    streamWriter.Dispose();
                }
            }
            catch (Exception exception)
            {
                // With the verbose flag set, the full exception is written; otherwise only its
                // message.
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    parser.WriteWarning(exception);
                }
                else
                {
                    parser.WriteWarning(exception.Message);
                }

                exitCode = 1;
            }

            return exitCode;
        }
    }
}
