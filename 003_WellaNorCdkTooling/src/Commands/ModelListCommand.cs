/*
 * Defines the Model-List sub-command, which prints the names of all models in the repository as a
 * one-column table. Unlike the other commands it queues no action and never commits. It only reads
 * Model entities through a RepositoryModelEntities unit of work. Errors are reported as warnings
 * and return exit code 1.
 */
using System;
using System.Linq;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.Common.Utils;
using WellaNor.Repository.RepositoryModel;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
  using Model = WellaNor.Repository.RepositoryModel.Model;

  public class ModelListCommand
  {
    private readonly IUnityContainer container;
    public ModelListCommand(IUnityContainer container)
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
          IndexName = "Model-List",
          HelpMessage = ApplicationResources.Command_Help_ModelList,
          ExecuteCommand = Execute,
          CommandLineArguments =
          {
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
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
        {
          // Models are sorted by name and materialized with ToList while the unit of work is still
          // open, before the table is drawn.
          var models = unitOfWork.GetRepository<Model>().GetAll().OrderBy(m => m.Name).ToList();

          // The single column is headed by a resource string and filled from each model's Name.
          new Table<Model>
          {
            Columns =
            {
              new Column<Model>(ApplicationResources.Table_Header_ModelName, m => m.Name)
            }
          }
          .Draw(models);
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
