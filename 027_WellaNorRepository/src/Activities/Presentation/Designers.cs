/*
 * Declares one empty ActivityDesigner subclass per repository activity. None overrides anything,
 * so each shows its activity exactly as the base designer does, and each activity has its own
 * designer type to extend.
 */
using System.Activities.Presentation;

namespace WellaNor.Repository.Activities.Presentation
{
    // The designers of the repository activities: the activity is shown with its arguments edited
    // in the property grid.

    public class GenericObjectDesigner : ActivityDesigner
    {
    }

    public class GenericLinkDesigner : ActivityDesigner
    {
    }

    public class SaveChangesDesigner : ActivityDesigner
    {
    }

    public class LoadPropertyDesigner : ActivityDesigner
    {
    }

    public class InvokePowerShellDesigner : ActivityDesigner
    {
    }

    public class DisposePowerShellRunspaceDesigner : ActivityDesigner
    {
    }

    public class GetScheduleTypeDesigner : ActivityDesigner
    {
    }

    public class GetGlobalPropertyValueDesigner : ActivityDesigner
    {
    }

    public class WriteExceptionToLogDesigner : ActivityDesigner
    {
    }

    public class WriteCustomToLogDesigner : ActivityDesigner
    {
    }

    public class SendNotificationDesigner : ActivityDesigner
    {
    }

    public class AuditActionDesigner : ActivityDesigner
    {
    }

    public class AuditActionExtDesigner : ActivityDesigner
    {
    }
}
