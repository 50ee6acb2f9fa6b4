/*
 * Defines the Model-Config-Export sub-command, which writes the configuration of a named model to
 * an output file through ModelHelpers.ExportModelConfig. Execute first rejects models listed in
 * PreInstalled.Models, then queues the export on a RepositoryModelEntities unit of work and
 * commits it. Any exception, including that rejection, is reported as a warning and yields exit
 * code 1.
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
  public class ModelConfigExportCommand
  {
    private readonly IUnityContainer container;
    public ModelConfigExportCommand(IUnityContainer container)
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
          IndexName = "Model-Config-Export",
          ExecuteCommand = Execute,
          HelpMessage = ApplicationResources.Command_Help_ModelConfigExport,
          CommandLineArguments =
          {
            Arguments.Name(ApplicationResources.Argument_Help_ModelConfigExport_Name, true, true),
            Arguments.OutputFile(ApplicationResources.Argument_Help_Common_Output, true, true),
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          }
        };

        return commandDefinition;
      }
    }

    /// <summary>
    /// Throws InvalidOperationException when the name equals a pre-installed model. CompareOrdinal
    /// is case-sensitive, so a name that differs from a listed model only in letter case is not
    /// rejected here.
    /// </summary>
    private static void Validate(string modelName)
    {
      if (PreInstalled.Models.Any(model => string.CompareOrdinal(model, modelName) == 0))
      {
        throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnModel);
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        var modelName = parser.GetArgument(Arguments.NameIndex);
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

        // Validation runs before the output path is read and before any unit of work is created,
        // so a rejected model opens no repository context.
        Validate(modelName);

        var outFilename = parser.GetArgument(Arguments.OutputFileIndex);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
        {
          unitOfWork.ManagedActions.Enqueue(
            () => ModelHelpers.ExportModelConfig(modelName, outFilename, uri));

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
