/*
 * Defines the File-Update sub-command, which passes a local file path, a name, an optional
 * iteration and a repository URI to FileHelpers.UpdateFile. Execute gathers the arguments, queues
 * the helper call on a ManagementModelEntities unit of work for that URI, and commits. The values
 * are held in locals captured by the lambda, which are not reassigned after queuing. Failures
 * become a warning and exit code 1; success returns 0.
 */
using System;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.ManagementModel;
using WellaNor.Tools.Common;
using Unity;

namespace WellaNor.Cdk.Tooling.Commands
{
  public class FileUpdateCommand
  {
    private readonly IUnityContainer container;
    public FileUpdateCommand(IUnityContainer container)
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
        return new CommandLineSubCommand
        {
          CommandLineArguments =
          {
            Arguments.Name(ApplicationResources.Argument_Help_FileCommands_Name, true, true),
            Arguments.FileName(ApplicationResources.Argument_Help_FileUpdate_FileName, true, true),
            Arguments.Iteration(ApplicationResources.Argument_Help_FileCommands_Iteration, false, true),
            Arguments.RepositoryRootUri(),
            Arguments.Verbose()
          },
          ExecuteCommand = Execute,
          HelpMessage = ApplicationResources.Command_Help_FileUpdate,
          IndexName = "File-Update"
        };
      }
    }

    private int Execute(CommandLineParser parser)
    {
      try
      {
        var filePath = parser.GetArgument(Arguments.FileNameIndex);
        var name = parser.GetArgument(Arguments.NameIndex);
        var version = parser.GetArgument(Arguments.IterationIndex);
        var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

        using (var unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<ManagementModelEntities>(uri))
        {
          unitOfWork.ManagedActions.Enqueue(
            () => FileHelpers.UpdateFile(filePath, name, version, uri));

          unitOfWork.Commit();
        }
      }
      catch (Exception ex)
      {
        // In verbose mode the whole exception goes to WriteWarning; otherwise only its message is
        // shown. Either way the command returns 1.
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
