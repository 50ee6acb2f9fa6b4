/*
 * Classifies a WorkflowSchedule into one of five schedule-kind strings. The kind is derived only
 * from which optional fields are null.
 */
using System;
using System.Activities;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository.Core;
using System.ComponentModel;

namespace WellaNor.Repository.Activities.Internal
{
    [CdkVisible(false)]
    [Designer(typeof(WellaNor.Repository.Activities.Presentation.GetScheduleTypeDesigner))]
    public sealed class GetScheduleType : CodeActivity
    {
        [RequiredArgument]
        public InArgument<WorkflowSchedule> Schedule { get; set; }
        [RequiredArgument]
        public OutArgument<string> ScheduleType { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            // Schedule must be non-null, because its fields are read without a check.
            WorkflowSchedule schedule = this.Schedule.Get(context);

            // The checks run in order and the first match wins. No interval and no time of day
            // gives Once. Any interval gives Recurring, whatever else is set. Otherwise a time of
            // day is set: a null day of week gives Daily, a day of week alone gives Weekly, and a
            // day of week with OccurrenceOfMonth gives Monthly. Example: IntervalMinutes null,
            // TimeOfDay set, DayOfWeek set, OccurrenceOfMonth set gives "MonthlySchedule".
            if (schedule.IntervalMinutes == null && schedule.TimeOfDay == null)
                this.ScheduleType.Set(context, "OnceSchedule");
            else if (schedule.IntervalMinutes != null)
                this.ScheduleType.Set(context, "RecurringSchedule");
            else if ((int?)schedule.DayOfWeek == null) // daily schedule has no day of week
                this.ScheduleType.Set(context, "DailySchedule");
            else if ((int?)schedule.DayOfWeek != null && (int?)schedule.OccurrenceOfMonth == null)
                this.ScheduleType.Set(context, "WeeklySchedule");
            else 
                this.ScheduleType.Set(context, "MonthlySchedule");
        }
    }
}
