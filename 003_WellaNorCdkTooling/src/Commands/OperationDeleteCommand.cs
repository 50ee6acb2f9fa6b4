/*
 * Defines the Operation-Delete sub-command, which removes a named operation through
 * OperationHelpers.DeleteOperation, optionally with a force flag. Execute queues the delete on a
 * ManagementModelEntities unit of work and commits it. Failures are written as a warning and
 * return exit code 1; success returns 0.
 */
using System;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.ManagementModel;
using WellaNor.Tools.Common;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
  public class OperationDeleteCommand
  {
    private readonly IUnityContainer container;
    public OperationDeleteCommand(IUnityContainer container)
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
        // Force is declared with only a help text, while the name argument takes two extra flags.
        return new CommandLineSubCommand
        {
          CommandLineArguments =
          {
            Arguments.Name(ApplicationResources.Argument_Help_OperationDelete_Name, true, true),
            Arguments.Force(ApplicationResources.Argument_Help_OperationDelete_Force),
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          },
          ExecuteCommand = Execute,
          HelpMessage = ApplicationResources.Command_Help_OperationDelete,
          IndexName = "Operation-Delete"
        };
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        var operationName = parser.GetArgument(Arguments.NameIndex);
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<ManagementModelEntities>(uri))
        {
          // The name and URI are read into locals first, but the force flag is read from the
          // parser inside the lambda. It is therefore checked when the queued action runs rather
          // than when it is enqueued.
          unitOfWork.ManagedActions.Enqueue(
            () => OperationHelpers.DeleteOperation(operationName, parser.IsArgumentSet(Arguments.ForceIndex), uri));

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
