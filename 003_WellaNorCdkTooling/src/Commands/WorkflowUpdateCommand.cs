/*
 * Registers a Workflow-Update subcommand that reads a workflow definition from a file and saves it
 * as a new revision under a given name. The command definition sets Execute as the handler, and
 * Execute reads the parser's name, file, description, repository root and verbose values back by
 * index. Execute refuses protected names first. It then keeps a unit of work for the repository
 * root open while it reads the file and saves its text. Any exception becomes a warning and exit
 * code 1, and success returns 0.
 */
namespace WellaNor.Cdk.Tooling.Commands
{
	using System;
	using System.IO;
	using System.Linq;
	using WellaNor.Common.Parsing;
	using WellaNor.Repository.RepositoryModel;
	using WellaNor.Tools.Common;
	using Unity;
	using Repositories;

	public class WorkflowUpdateCommand
	{
		private IUnityContainer container;

		public WorkflowUpdateCommand(IUnityContainer container)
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
					IndexName = "Workflow-Update",
					HelpMessage = ApplicationResources.Command_Help_WorkflowUpdate,
					ExecuteCommand = Execute,
					CommandLineArguments =
						{
							Arguments.FileName(ApplicationResources.Argument_Help_WorkflowUpdate_FileName, true, true),
							Arguments.Name(ApplicationResources.Argument_Help_WorkflowCommands_Name, true, true),
							Arguments.Description(ApplicationResources.Argument_Help_WorkflowCommands_Description, false, true),
							Arguments.RepositoryRootUri(),
							Arguments.Verbose(),
						}
				};
			}
		}

		private static void Validate(string workflowName)
		{
			// The comparison is ordinal, so a name is refused only when it matches a protected
			// entry exactly, including case.
			if (PreInstalled.ProtectedWorkflows.Any(wf => string.CompareOrdinal(wf, workflowName) == 0))
			{
				throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnWorkflow);
			}
		}

		private int Execute(CommandLineParser parser)
		{
			try
			{
				var workflowName = parser.GetArgument(Arguments.NameIndex);
				var fileName = parser.GetArgument(Arguments.FileNameIndex);
				var workflowDescription = parser.GetArgument(Arguments.DescriptionIndex) ?? string.Empty;
				var repoRootUri = parser.GetArgument(Arguments.RepositoryRootUriIndex);
				Validate(workflowName);
				var uowFactory = new UnitOfWorkFactory(container);
				using (uowFactory.CreateUnitOfWork<RepositoryModelEntities>(repoRootUri, new string[0])) 
				using (var sr = new StreamReader(fileName))
				{
					var workflowXaml = sr.ReadToEnd();
					WorkflowHelpers.SaveNewWorkflowRevision(workflowName, workflowXaml, workflowDescription, repoRootUri);
				}
			}
			catch (Exception ex)
			{
				// With the verbose flag the whole exception is written; without it only the
				// message is written.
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
