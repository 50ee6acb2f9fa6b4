namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Linq;

    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Parsing;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Tools.Common;
    using Unity;

    /// <summary>
    /// Encapsulate the Schedule-Uninstall command
    /// </summary>
    public class SchedulesUninstallCommand
    {
        /// <summary>
        /// Dependency Container
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// Initializes a new instance of the SchedulesUninstallCommand class
        /// </summary>
        /// <param name="container">Dependency Container</param>
        public SchedulesUninstallCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        /// <summary>
        /// Gets the command line sub command
        /// </summary>
        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                    {
                        IndexName = "Schedule-Uninstall",
                        HelpMessage = ApplicationResources.Command_Help_ScheduleUninstall,
                        ExecuteCommand = Execute,
                        CommandLineArguments =
                            { 
                                Arguments.Schedule(ApplicationResources.Argument_Help_ScheduleUninstall_Schedule, required: true),
                                Arguments.RepositoryRootUri(), 
                                Arguments.Verbose()
                            }
                    };
            }
        }

        /// <summary>
        /// Validate that the workflow name associated with the schedule we are trying to uninstall is valid.
        /// </summary>
        /// <param name="scheduleId">The id of the schedule</param>
        /// <param name="uri">The root repository Uri.</param>
        private static void Validate(int scheduleId, string uri)
        {
            // Find the associatated schedules workflow name
            string wfName = ScheduleHelpers.GetWorkflowSchedulers(uri).Where(sched => sched.Id == scheduleId).Select(sched => sched.WorkflowDefinition.Name).FirstOrDefault();
            Validate(wfName);
        }

        /// <summary>
        /// Validate that the workflow name associated with the schedule we are trying to uninstall wasn't a core system workflow.
        /// </summary>
        /// <param name="workflowName">The name of the workflow.</param>
        private static void Validate(string workflowName)
        {
            // This comparison is ordinal and case-sensitive, so a core workflow name given in
            // another case is not blocked here.
            if (PreInstalled.AllWorkflows.Any(wf => string.CompareOrdinal(wf, workflowName) == 0))
            {
                throw new InvalidOperationException(ApplicationResources.Command_Exception_ActionNotAllowedOnWorkflow);
            }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parser">Parser with all the command line args that control this execution</param>
        /// <returns>Return Code</returns>
        private int Execute(CommandLineParser parser)
        {
            try
            {
                string schedule = parser.GetArgument(Arguments.ScheduleIndex);
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);
                int scheduleId;

                // First check if this is an id - First we try to parse the schedule argument as an int
                if (int.TryParse(schedule, out scheduleId))
                {
                    // This will throw if the scheduleId corresponds to a core system workflow.
                    Validate(scheduleId, uri);

                    // Doesn't throw out we have a valid schedule to uninstall
                    using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                    {
                        // The uninstall runs only when the commit executes the queued action.
                        uow.ManagedActions.Enqueue(() => ScheduleHelpers.UninstallSchedule(scheduleId, uri));

                        uow.Commit();
                    }
                }
                else
                {
                    // The schedule passed in is not an int - so it must be the name of a workflow - we derive the corresponding schedule.
                    // This throws if we are trying to uninstall a core system workflow.
                    Validate(schedule);

                    using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                    {
                        uow.ManagedActions.Enqueue(() => ScheduleHelpers.UninstallScheduleByName(schedule, uri));

                        uow.Commit();
                    }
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
