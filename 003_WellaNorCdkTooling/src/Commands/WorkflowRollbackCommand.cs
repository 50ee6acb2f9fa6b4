/*
 * Rolls a named workflow back either to its previous version or to a given revision number.
 * Execute first rejects names listed in PreInstalled.ProtectedWorkflows and then reads the
 * revision argument. It queues either RollbackWorkflowPreviousVersion or RollbackWorkflow on a
 * unit of work, which it commits. Rejections, parse errors and commit failures all end in the
 * catch, which writes a warning and returns 1.
 */
using System;
using System.Globalization;
using System.Linq;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.Repository.RepositoryModel;
using Unity;
using WellaNor.Tools.Common;

namespace WellaNor.Cdk.Tooling.Commands
{
    public class WorkflowRollbackCommand
    {
        // Members
        private IUnityContainer container;

        #region Constructor

        public WorkflowRollbackCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        #endregion

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                {
                    IndexName = "Workflow-Rollback",
                    HelpMessage = ApplicationResources.Command_Help_WorkflowRollback,
                    ExecuteCommand = Execute,                    
                    CommandLineArguments = { 
                        Arguments.Name(ApplicationResources.Argument_Help_WorkflowCommands_Name, true, true),
                        Arguments.Revision(ApplicationResources.Argument_Help_WorkflowRollback_Revision, true, true),
                        Arguments.RepositoryRootUri(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// The match is ordinal and case-sensitive, so only a name spelled exactly like a protected
        /// entry is refused. The uninstall command checks PreInstalled.AllWorkflows instead.
        /// </summary>
        private static void Validate(string workflowName)
        {
            if (PreInstalled.ProtectedWorkflows.Any(wf => string.CompareOrdinal(wf, workflowName) == 0))
            {
                throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnWorkflow);
            }            
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                // Parse arguments                
                string workflowName = parser.GetArgument(Arguments.NameIndex);
                string repositoryLocation = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // Validation runs before the revision is read and before any unit of work is
                // opened, so a refused name never reaches the repository.
                Validate(workflowName);
                                
                string version = parser.GetArgument(Arguments.RevisionIndex);
                
                using (var uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(repositoryLocation))
                {
                    // The keyword "previous" is matched ignoring case, so "Previous" or "PREVIOUS"
                    // also select the previous-version rollback.
                    if (StringComparer.OrdinalIgnoreCase.Compare(version, "previous") == 0)
                    {
                        uow.ManagedActions.Enqueue(() => WorkflowHelpers.RollbackWorkflowPreviousVersion(workflowName, repositoryLocation));
                    }
                    else
                    {
                        // Any other value must be an integer in invariant format: "3" rolls back
                        // to revision 3. "v3" throws FormatException and a missing value throws
                        // ArgumentNullException, both inside the using block, so nothing is
                        // committed.
                        int workflowVersion = int.Parse(version, CultureInfo.InvariantCulture);
                        uow.ManagedActions.Enqueue(() => WorkflowHelpers.RollbackWorkflow(workflowName, workflowVersion, repositoryLocation));
                    }

                    uow.Commit();
                }                
            }
            catch (Exception exception)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                {
                    parser.WriteWarning(exception);
                }
                else
                {
                    parser.WriteWarning(exception.Message);
                }

                return 1;
            }

            return 0;
        }        
    }
}
