/*
 * Defines the Model-Install sub-command, which passes a model assembly, its security config and
 * SQL connection details to ModelHelpers.InstallModel. The definition links arguments through
 * DependsOn: the security config depends on the file name, the database on the server, and the
 * user and password on each other. Execute takes the user and password from the command line, or
 * from application settings when absent. It queues the install on a RepositoryModelEntities unit
 * of work and commits. On success it prints a restart notice and returns 0; any exception gives a
 * warning and exit code 1.
 */
using System;
using System.Configuration;
using System.Globalization;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Tools.Common;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
  public class ModelInstallCommand
  {
    private readonly IUnityContainer container;

    public ModelInstallCommand(IUnityContainer container)
    {
      if (container == null)
      {
        throw new ArgumentNullException("container");
      }

      this.container = container;
    }

    public CommandLineSubCommand CommandDefinition
    {
      get
      {
        // Arguments are kept in locals so the same instances can be linked through DependsOn and
        // then placed in the argument list. Each read of the property builds fresh instances, so
        // links never carry over between definitions.
        var fileNameRequiredArgument = Arguments.FileName(ApplicationResources.Argument_Help_ModelInstall_FileName, true, true);
        var securityConfigFileDependsOnArgument = Arguments.SecurityConfigFile(ApplicationResources.Argument_Help_Common_SecurityConfig, true, true);
        securityConfigFileDependsOnArgument.DependsOn.Add(fileNameRequiredArgument);

        var serverArgument = Arguments.SqlServer(ApplicationResources.Argument_Help_Common_SqlServer, true, true);
        var databaseDependsOnArgument = Arguments.SqlDatabase(ApplicationResources.Argument_Help_Common_SqlDatabase, true, true);
        databaseDependsOnArgument.DependsOn.Add(serverArgument);

        // The help texts are formatted with the literal setting keys that Execute falls back to.
        // These strings must stay equal to the AppSettings keys read below.
        var usernameArgument = Arguments.User(string.Format(CultureInfo.CurrentCulture, ApplicationResources.Argument_Help_Common_User, "Default Sql User"), false, true);
        var passwordArgument = Arguments.Password(string.Format(CultureInfo.CurrentCulture, ApplicationResources.Argument_Help_Common_Password, "Default Sql Password"), false, true);
        // Each of the pair is added to the other's DependsOn list, declaring user and password as
        // mutually dependent.
        usernameArgument.DependsOn.Add(passwordArgument);
        passwordArgument.DependsOn.Add(usernameArgument);

        var commandDefinition = new CommandLineSubCommand
        {
          IndexName = "Model-Install",
          HelpMessage = ApplicationResources.Command_Help_ModelInstall,
          ExecuteCommand = Execute,
          CommandLineArguments =
          {
            fileNameRequiredArgument,
            securityConfigFileDependsOnArgument,
            serverArgument,
            databaseDependsOnArgument,
            usernameArgument,
            passwordArgument,
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          }
        };

        return commandDefinition;
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        var assemblyFilename = parser.GetArgument(Arguments.FileNameIndex);
        var securityFilename = parser.GetArgument(Arguments.SecurityConfigFileIndex);
        var server = parser.GetArgument(Arguments.SqlServerIndex);
        var database = parser.GetArgument(Arguments.SqlDatabaseIndex);
        // A null argument falls back to the application setting with that key. If the setting is
        // also missing, the value stays null and is passed on as null.
        var username = parser.GetArgument(Arguments.UserIndex) ?? ConfigurationManager.AppSettings["Default Sql User"];
        var password = parser.GetArgument(Arguments.PasswordIndex) ?? ConfigurationManager.AppSettings["Default Sql Password"];
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
        {
          unitOfWork.ManagedActions.Enqueue(
            () => ModelHelpers.InstallModel(assemblyFilename, securityFilename, server, database, username, password, uri));

          unitOfWork.Commit();
        }

        // Reached only after Commit returns without throwing.
        Console.WriteLine(ApplicationResources.IISResetRestart);
      }
      catch (Exception ex)
      {
        if (parser.IsArgumentSet(Arguments.VerboseIndex))
        {
          parser.WriteWarning(ex);
        }
        else
        {
          parser.WriteWarning(ex.Message);
        }

        return 1;
      }

      return 0;
    }
  }
}
