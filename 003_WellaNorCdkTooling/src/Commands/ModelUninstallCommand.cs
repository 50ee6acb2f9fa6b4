/*
 * Defines the Model-Uninstall sub-command, which removes an installed model, identified by its
 * assembly file name, through ModelHelpers.UninstallModel. Execute first checks that the file does
 * not belong to a pre-installed model. It then queues the uninstall on a RepositoryModelEntities
 * unit of work and commits it. Exceptions become a warning and exit code 1.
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
  public class ModelUninstallCommand
  {
    private readonly IUnityContainer container;
    public ModelUninstallCommand(IUnityContainer container)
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
          IndexName = "Model-Uninstall",
          HelpMessage = ApplicationResources.Command_Help_ModelUninstall,
          ExecuteCommand = Execute,
          CommandLineArguments =
          {
            Arguments.FileName(ApplicationResources.Argument_Help_ModelUninstall_FileName, true, true),
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          }
        };

        return commandDefinition;
      }
    }

    /// <summary>
    /// Takes the first model from ModelHelpers.GetModels whose CLR type's assembly file name equals
    /// the argument exactly. If none matches, nothing is thrown and the uninstall goes ahead. If
    /// one matches a pre-installed name by ordinal comparison, the action is refused with
    /// InvalidOperationException.
    /// </summary>
    private static void Validate(string modelFileName, string uri)
    {
      var installedModel = ModelHelpers.GetModels(uri).Where(m =>
                          m.ClrType.Assembly.FileName == modelFileName).FirstOrDefault();

      if (installedModel
        != null
        && PreInstalled.Models.Any(model => string.CompareOrdinal(model, installedModel.Name) == 0))
      {
        throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnModel);
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);
        var assemblyName = parser.GetArgument(Arguments.FileNameIndex);

        // The check queries the models separately, before the unit of work for the uninstall is
        // created.
        Validate(assemblyName, uri);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
        {
          unitOfWork.ManagedActions.Enqueue(
            () => ModelHelpers.UninstallModel(assemblyName, uri));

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
