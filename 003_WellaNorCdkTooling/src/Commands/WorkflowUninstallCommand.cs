/*
 * Uninstalls a named workflow from a repository. Execute refuses any name found in
 * PreInstalled.AllWorkflows. It then opens a unit of work, queues a
 * WorkflowHelpers.UninstallWorkflow call for that name and location, and commits. Any exception,
 * including the refusal, is written as a warning and the command returns 1.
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
    public class WorkflowUninstallCommand    
    {        
        // Members
        private IUnityContainer container;

        #region Constructor

        public WorkflowUninstallCommand(IUnityContainer container)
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
                    IndexName = "Workflow-Uninstall",
                    HelpMessage = ApplicationResources.Command_Help_WorkflowUninstall,
                    ExecuteCommand = Execute,                    
                    CommandLineArguments = { 
                        Arguments.Name(ApplicationResources.Argument_Help_WorkflowUninstall_Name, true, true),
                        Arguments.RepositoryRootUri(),                         
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// This is an exact, case-sensitive ordinal match against PreInstalled.AllWorkflows, a
        /// separate list from the ProtectedWorkflows checked by the rollback command.
        /// </summary>
        private static void Validate(string workflowName)
        {
            if (PreInstalled.AllWorkflows.Any(wf => string.CompareOrdinal(wf, workflowName) == 0))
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

                // The check comes before the unit of work is created, so a refused name leaves the
                // repository untouched.
                Validate(workflowName);

                using (var uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(repositoryLocation))
                {                    
                    // The uninstall is only queued here, with the name and location captured.
                    // Commit on the next line is the last call on the unit of work before it is
                    // disposed.
                    uow.ManagedActions.Enqueue(() => WorkflowHelpers.UninstallWorkflow(workflowName, repositoryLocation));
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
