/*
 * Defines the Events-Uninstall sub-command, which removes the events of one named workflow from
 * the repository model. Execute reads the workflow name and the repository root URI and refuses
 * names of pre-installed workflows. It then queues the uninstall helper on a unit of work, which
 * is committed. Failures return exit code 1 after a warning.
 */
using System;
using System.Linq;
using WellaNor.Common.Parsing;

namespace WellaNor.Cdk.Tooling.Commands
{
    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Tools.Common;
    using Unity;

    public class EventsUninstallCommand
    {
        private IUnityContainer container;

        public EventsUninstallCommand(IUnityContainer container)
        {
            if(container == null)
                throw new ArgumentNullException("container");

            this.container = container;
        }

        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand
                {
                    IndexName = "Events-Uninstall",
                    HelpMessage = ApplicationResources.Command_Help_EventsUninstall,
                    ExecuteCommand = Execute,
                    CommandLineArguments =
                        {
                            Arguments.Name(ApplicationResources.Argument_Help_EventsInstall_Name, true, true),
                            Arguments.RepositoryRootUri(),
                            Arguments.Verbose()
                        }
                };
            }
        }

        private static void Validate(string workflowName)
        {
            // Comparison is ordinal and case-sensitive, so only an exact match with a
            // pre-installed workflow name is refused here, whereas the Events-Install check
            // ignores case.
            if(PreInstalled.AllWorkflows.Any(wf => string.CompareOrdinal(wf, workflowName) == 0))
            {
                throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnWorkflow);
            }
        }

        private int Execute(CommandLineParser parser)
        {
            try
            {
                var workflowName = parser.GetArgument(Arguments.NameIndex);
                var uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // Validation runs before the unit of work is created, so a refused name never
                // reaches the uninstall helper.
                Validate(workflowName);

                var unitOfWorkFactory = new UnitOfWorkFactory(this.container);

                using(var unitOfWork = unitOfWorkFactory.CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // The lambda only queues the uninstall, and Commit follows immediately inside
                    // the using block.
                    unitOfWork.ManagedActions.Enqueue(() => EventsHelpers.UninstallEvents(workflowName, uri));
                    unitOfWork.Commit();
                }
            }
            catch(Exception e)
            {
                if (parser.IsArgumentSet(Arguments.VerboseIndex))
                    parser.WriteWarning(e);
                else
                    parser.WriteWarning(e.Message);

                return 1;
            }
            return 0;
        }
    }
}
