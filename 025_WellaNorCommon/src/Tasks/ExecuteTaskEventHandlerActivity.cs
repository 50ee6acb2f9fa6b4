/*
 * ExecuteTaskActivity that also implements IEventActivity, adding no members of its own.
 */
using System.Workflow.Activities;

namespace WellaNor.Common.Tasks
{
    public class ExecuteTaskEventHandlerActivity : ExecuteTaskActivity, IEventActivity
    {
    }
}
