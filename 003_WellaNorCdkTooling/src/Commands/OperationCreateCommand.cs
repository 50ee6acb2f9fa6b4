/*
 * Defines the Operation-Create sub-command, which installs an operation from a definition file
 * through OperationHelpers.InstallOperation, using the given repository URI. The call is queued on
 * a ManagementModelEntities unit of work, which is then committed. Any exception is written as a
 * warning, in full in verbose mode, and gives exit code 1; otherwise the result is 0.
 */
using System;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.ManagementModel;
using WellaNor.Tools.Common;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
  public class OperationCreateCommand
  {
    private readonly IUnityContainer container;

    public OperationCreateCommand(IUnityContainer container)
    {
      if (container == null)
      {
        throw new ArgumentNullException("container");
      }

      this.container = container;
    }

    /// <summary>
    /// A new definition is built on each read. The operation definition argument is the only
    /// command-specific one.
    /// </summary>
    public CommandLineSubCommand CommandDefinition
    {
      get
      {
        return new CommandLineSubCommand
        {
          CommandLineArguments =
          {
            Arguments.OperationDefinition(ApplicationResources.Argument_Help_OperationCreate_OperationDefinition, true, true),
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          },
          ExecuteCommand = Execute,
          HelpMessage = ApplicationResources.Command_Help_OperationCreate,
          IndexName = "Operation-Create"
        };
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        var intputFile = parser.GetArgument(Arguments.OperationDefinitionIndex);
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);
    
        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<ManagementModelEntities>(uri))
        {
          // The helper receives the definition file's path and the repository URI, not the file's
          // content.
          unitOfWork.ManagedActions.Enqueue(
            () => OperationHelpers.InstallOperation(intputFile, uri));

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
