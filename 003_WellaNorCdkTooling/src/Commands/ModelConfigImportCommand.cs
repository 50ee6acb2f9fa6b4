/*
 * Defines the Model-Config-Import sub-command, which applies a security configuration file to the
 * repository at the given URI through ModelHelpers.ImportModelConfig. The config file is the only
 * command-specific argument; the model it targets is taken from the file itself during validation.
 * Execute validates the file, then queues the import on a RepositoryModelEntities unit of work and
 * commits. Failures become a warning and exit code 1.
 */
using System;
using System.Linq;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Tools.Common;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
  public class ModelConfigImportCommand
  {
    private readonly IUnityContainer container;
    public ModelConfigImportCommand(IUnityContainer container)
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
        var commandDefinition = new CommandLineSubCommand
        {
          IndexName = "Model-Config-Import",
          HelpMessage = ApplicationResources.Command_Help_ModelConfigImport,
          ExecuteCommand = Execute,
          CommandLineArguments =
          {
            Arguments.SecurityConfigFile(ApplicationResources.Argument_Help_Common_SecurityConfig, true, true),
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          }
        };

        return commandDefinition;
      }
    }

    /// <summary>
    /// Loads the config with SecurityHelpers.LoadAndValidateConfig, which also receives the
    /// repository URI. The import is refused when the config's model field equals a pre-installed
    /// model name by ordinal comparison. Exceptions from loading propagate to Execute and end as
    /// exit code 1.
    /// </summary>
    private static void Validate(string securityConfigFile, string httpRootRepository)
    {
      var config = SecurityHelpers.LoadAndValidateConfig(securityConfigFile, httpRootRepository);

      if (PreInstalled.Models.Any(model => string.CompareOrdinal(model, config.model) == 0))
      {
        throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnModel);
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        var securityConfigFile = parser.GetArgument(Arguments.SecurityConfigFileIndex);
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

        Validate(securityConfigFile, uri);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
        {
          // Only the file path is queued, not the config object loaded during validation, so the
          // helper is handed the path again.
          unitOfWork.ManagedActions.Enqueue(
            () => ModelHelpers.ImportModelConfig(securityConfigFile, uri));

          unitOfWork.Commit();
        }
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
