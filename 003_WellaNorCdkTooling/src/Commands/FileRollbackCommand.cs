/*
 * Defines the File-Rollback sub-command. The definition lists the accepted arguments and hands
 * Execute to the parser as the command body. Execute reads the name, integer revision, iteration
 * and repository URI. It queues a FileHelpers.RollbackFile call on a unit of work built over
 * ManagementModelEntities for that URI, then commits it. Any exception is reported as a warning
 * and turned into exit code 1; success returns 0.
 */
using System;
using System.Globalization;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.ManagementModel;
using WellaNor.Tools.Common;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
  public class FileRollbackCommand
  {
    private readonly IUnityContainer container;

    public FileRollbackCommand(IUnityContainer container)
    {
      if (container == null)
      {
        throw new ArgumentNullException("container");
      }

      this.container = container;
    }

    /// <summary>
    /// A new definition is built on every read, and Execute reads each value back through the
    /// matching Arguments index constant.
    /// </summary>
    public CommandLineSubCommand CommandDefinition
    {
      get
      {
        return new CommandLineSubCommand
        {
          CommandLineArguments =
          {
            Arguments.Name(ApplicationResources.Argument_Help_FileCommands_Name, true, true),
            Arguments.Revision(ApplicationResources.Argument_Help_FileRollback_Revision, true, true),
            Arguments.Iteration(ApplicationResources.Argument_Help_FileCommands_Iteration, false, true),
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          },
          ExecuteCommand = Execute,
          HelpMessage = ApplicationResources.Command_Help_FileRollback,
          IndexName = "File-Rollback"
        };
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        // Revision is parsed with the invariant culture. A value that is not an integer, or that
        // overflows Int32, throws here and ends in the catch block with exit code 1.
        var revision = Convert.ToInt32(parser.GetArgument(Arguments.RevisionIndex), CultureInfo.InvariantCulture);
        var name = parser.GetArgument(Arguments.NameIndex);
        var version = parser.GetArgument(Arguments.IterationIndex);
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<ManagementModelEntities>(uri))
        {
          unitOfWork.ManagedActions.Enqueue(
            () => FileHelpers.RollbackFile(name, version, revision, uri));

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
