/*
 * Removes one or more skills from a named workflow. Execute reads the workflow name, the
 * comma-separated skills and the repository location. It queues a
 * WorkflowHelpers.RemoveWorkflowSkills call on a new unit of work and commits it. Apart from the
 * helper and the help text, the steps match the add-skills command.
 */
using System;
using System.Linq;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Common.Parsing;
using WellaNor.Repository.RepositoryModel;
using Unity;
using WellaNor.Tools.Common;

namespace WellaNor.Cdk.Tooling.Commands
{
    public class WorkflowRemoveSkillsCommand
    {
        // Members
        private IUnityContainer container;

        #region Constructor

        /// <summary>
        /// Execute builds a fresh UnitOfWorkFactory from this container on each run, so a null
        /// container is refused here.
        /// </summary>
        public WorkflowRemoveSkillsCommand(IUnityContainer container)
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
                    IndexName = "Workflow-Remove-Skills",
                    HelpMessage = ApplicationResources.Command_Help_WorkflowRemoveSkills,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                    {
                        Arguments.Name(ApplicationResources.Argument_Help_WorkflowCommands_Name, true, true),
                        Arguments.Skills(ApplicationResources.Argument_Help_WorkflowRemoveSkills_Skills, true, true),
                        Arguments.RepositoryRootUri(),
                        Arguments.Verbose()
                    }
                };
            }
        }

        /// <summary>
        /// Exceptions are written as warnings, in full when verbose and as a message otherwise. The
        /// return value is 0 on success and 1 when an exception was caught.
        /// </summary>
        private int Execute(CommandLineParser parser)
        {
            try
            {
                // Parse arguments                
                string workflowName = parser.GetArgument(Arguments.NameIndex);
                string skillsRawString = parser.GetArgument(Arguments.SkillsIndex);
                // Below, the skills argument becomes a lazily evaluated sequence of trimmed names.
                // For example, " Export ,Audit" becomes "Export" and "Audit" once the helper
                // enumerates it. An empty or missing argument becomes null instead.
                string repositoryLocation = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // Parse skill names provided as a comma-separated string
                var skills = !String.IsNullOrEmpty(skillsRawString) ?
                                      from s in skillsRawString.Split(',')
                                      select s.Trim() : null;
                
                // The factory is used once, to create the unit of work that carries the queued
                // removal.
                IUnitOfWorkFactory uowFactory = new UnitOfWorkFactory(container);

                // All version of the workflow are updated
                using (IUnitOfWork<RepositoryModelEntities> uow = uowFactory.CreateUnitOfWork<RepositoryModelEntities>(repositoryLocation))
                {
                    // Only the closure over workflowName, skills and repositoryLocation is queued;
                    // the helper is not called on this line. Commit is the only other call on the
                    // unit of work before it is disposed.
                    uow.ManagedActions.Enqueue(() => WorkflowHelpers.RemoveWorkflowSkills(workflowName, skills, repositoryLocation));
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
