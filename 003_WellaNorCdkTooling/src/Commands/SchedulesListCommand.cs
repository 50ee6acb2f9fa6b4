namespace WellaNor.Cdk.Tooling.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using WellaNor.Cdk.Tooling.Repositories;
    using WellaNor.Common.Parsing;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.RepositoryModel;

    using Unity;

    /// <summary>
    /// Encapsulate the Schedule-List command.
    /// </summary>
    public class SchedulesListCommand
    {
        /// <summary>
        /// Dependency container.
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// Initializes a new instance of the SchedulesListCommand class.
        /// </summary>
        /// <param name="container">Dependency container.</param>
        public SchedulesListCommand(IUnityContainer container)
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
                return new CommandLineSubCommand
                    {
                        IndexName = "Schedule-List",
                        HelpMessage = ApplicationResources.Command_Help_ScheduleList,
                        ExecuteCommand = Execute,
                        CommandLineArguments =
                            { 
                              Arguments.RepositoryRootUri(), 
                              Arguments.Verbose() 
                            }
                    };
            }
        }

        /// <summary>
        /// Gets a human readable string for the recurrence of this schedule.
        /// </summary>
        /// <param name="schedule">The schedule for which to determine the recurrence.</param>
        /// <returns>A human readable string for the recurrence of this schedule.</returns>
        private static string GetScheduleRecurrence(WorkflowSchedule schedule)
        {
            // Once - not an interval, not a specific day of the week and no time of day variable set.
            if (schedule.IntervalMinutes == null && schedule.TimeOfDay == null)
            {
                return ApplicationResources.Schedule_Once;
            }

            // Recurring - if interval variable is not null.
            if (schedule.IntervalMinutes != null)
            {
                return ApplicationResources.Schedule_Recurring;
            }

            // Daily - if no day of the week is set
            if ((int?)schedule.DayOfWeek == null)
            {
                return ApplicationResources.Schedule_Daily;
            }
            
            // Weekly - if a day of the week is set but no occurance of month
            if ((int?)schedule.DayOfWeek != null && (int?)schedule.OccurrenceOfMonth == null)
            {
                return ApplicationResources.Schedule_Weekly;
            }

            // Monthly - if a day of the week and occurance of month are set
            return ApplicationResources.Schedule_Monthly;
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
                string uri = parser.GetArgument(Arguments.RepositoryRootUriIndex);

                using (var uow = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(uri))
                {
                    var query =
                        uow.GetRepository<WorkflowSchedule>().GetAll().Expand(schedule => schedule.WorkflowDefinition).OrderBy(
                            schedule => schedule.Id).ToList();

                    Table<WorkflowSchedule> sampleTable = new Table<WorkflowSchedule>
                                                              {
                                                                  Columns =
                                                                      {
                                                                          new Column<WorkflowSchedule>(ApplicationResources.Table_Header_Id, sched => sched.Id.ToString()),
                                                                          new Column<WorkflowSchedule>(ApplicationResources.Table_Header_WorkflowName, sched => sched.WorkflowDefinition.Name),
                                                                          new Column<WorkflowSchedule>(ApplicationResources.Table_Header_Recurrence, sched => GetScheduleRecurrence(sched)),
                                                                          new Column<WorkflowSchedule>(ApplicationResources.Table_Header_NextScheduledRunLocalTime, sched => sched.NextRunDatetime.GetValueOrDefault().ToLocalTime().ToString(CultureInfo.CurrentUICulture))
                                                                      }
                                                              };

                    sampleTable.Draw(query);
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
