using System.Workflow.Activities;

namespace WellaNor.Common.WorkItems
{
    /// <summary>
    /// Event-driven variant of the <see cref="ExecuteWorkItemTaskActivity"/> component, exposed through the
    /// <see cref="IEventActivity"/> interface.
    /// </summary>
    public class ExecuteWorkItemTaskEventHandlerActivity : ExecuteWorkItemTaskActivity, IEventActivity
    {
    }
}
