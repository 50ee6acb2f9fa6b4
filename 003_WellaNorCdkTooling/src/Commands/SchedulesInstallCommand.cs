namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Globalization;
    using System.Linq;

    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Parsing;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Tools.Common;
    using Unity;

    /// <summary>
    /// Encapsulate the Schedule-Install command.
    /// </summary>
    public class SchedulesInstallCommand
    {
        /// <summary>
        /// Dependency container.
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// Initializes a new instance of the SchedulesInstallCommand class.
        /// </summary>
        /// <param name="container">Dependency container.</param>
        public SchedulesInstallCommand(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        /// <summary>
        /// Gets the command line sub-command.
        /// </summary>
        public CommandLineSubCommand CommandDefinition
        {
            get
            {
                return new CommandLineSubCommand()
                    {
                        IndexName = "Schedule-Install",
                        HelpMessage = ApplicationResources.Command_Help_ScheduleInstall,
                        ExecuteCommand = Execute,
                        CommandLineArguments =
                            { 
                                Arguments.ScheduleConfigFile(ApplicationResources.Argument_Help_ScheduleInstall_ScheduleConfigFile, required: true),
                                Arguments.RepositoryRootUri(), 
                                Arguments.Verbose()
                            }
                    };
            }
        }

        /// <summary>
        /// Validate that the schedule config file is valid and doesn't include any schedules for core workfows.
        /// </summary>
        /// <param name="scheduleConfigFilename">The xml schedule configuration for schedules.</param>
        private static void Validate(string scheduleConfigFilename)
        {
            // Loading may itself throw for an invalid file, which ends the command with exit code
            // 1.
            var config = ScheduleHelpers.LoadAndValidateScheduleConfig(scheduleConfigFilename);

            // Make sure we don't include any schedules for core system workflows.
            var invalidScheduledWorkflows =
                config.scheduleWorkflow.Where(scheduledWorkflow => PreInstalled.AllWorkflows.Contains(scheduledWorkflow.workflow, StringComparer.OrdinalIgnoreCase))
                    .Select(wf => wf.workflow);

            // The filtered sequence is lazy and is enumerated again when joining names for the
            // message.
            if (invalidScheduledWorkflows.Any())
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        ApplicationResources.Command_Exception_ActionNotAllowedOnFollowingWorkflows,
                        string.Join(Environment.NewLine, invalidScheduledWorkflows)));
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parser">Parser with all the command line arguments which control this execution.</param>
        /// <returns>Return status code.</returns>
        private int Execute(CommandLineParser parser)
        {
            try
            {
                string scheduleConfigFilename = parser.GetArgument(Arguments.ScheduleConfigFileIndex);
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                // This will throw if we try to schedule any schedules for core system workflows.
                Validate(scheduleConfigFilename);

                using (IUnitOfWork<RepositoryModelEntities> uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    // Installation only happens when the commit executes the queued action.
                    uow.ManagedActions.Enqueue(() => ScheduleHelpers.InstallScheduleConfig(scheduleConfigFilename, uri));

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
