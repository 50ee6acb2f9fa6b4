using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using WellaNor.Repository.Activities.Internal;
using WellaNor.Repository.Activities.Presentation;
using WellaNor.Repository.Tracking;
using WellaNor.Repository.TrackingModel;

namespace WellaNor.Repository.Activities
{
    /// <summary>
    /// The <see cref="CodeActivity"/> that writes an audit log entry for an action.
    /// </summary>
    [DisplayName("Audit the Action")]
    [CdkVisible(false)]
    [Designer(typeof(AuditActionDesigner))]
    [ToolboxBitmap(typeof(AuditAction), "Presentation.Repo_Toolbox.bmp")]
    public sealed class AuditAction : CodeActivity
    {
        /// <summary>
        /// Action Id
        /// </summary>
        [RequiredArgument]
        public InArgument<int> ActionId { get; set; }

        /// <summary>
        /// Message. (Recommended format: AppName {{{{EntityName}} {{{EntityInstanceName}}} - Additional params value: {{{PropName1}}}={{{PropValue1}}}, {{{PropName2}}}={{{PropValue2}}}"
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Message { get; set; }

        /// <summary>
        /// Entity instance Id
        /// </summary>
        public InArgument<string> EntityInstanceId { get; set; }

        /// <summary>
        /// Entity instance name
        /// </summary>
        public InArgument<string> EntityInstanceName { get; set; }

        /// <summary>
        /// Name of the entity
        /// </summary>
        public InArgument<string> EntityName { get; set; }


        /// <summary>
        /// When overridden runs the activity's execution logic.
        /// </summary>
        /// <param name="context">The context of the activity. This object is used to get the environment information that the activity is executing under.</param>
        protected override void Execute(CodeActivityContext context)
        {
            // Starts empty so the audit entry never gets a null user when the workflow host
            // supplies no extension.
            String userName = String.Empty;
            var extension = context.GetExtension<DEMWorkflowExtension>();
            if (extension!=null)
            {
                userName = extension.UserName;
            }
            
            // Only the base fields are written here; group and property details need
            // AuditActionExt.
            RepoAuditing.WriteAction(ActionId.Get(context), Message.Get(context), userName, EntityInstanceId.Get(context),
                EntityInstanceName.Get(context), EntityName.Get(context));
        }
    }

    /// <summary>
    /// The <see cref="CodeActivity"/> that writes an audit log entry for an action, with user, group and property details.
    /// </summary>
    [Designer(typeof(AuditActionExtDesigner))]
    [CdkVisible(false)]
    [ToolboxBitmap(typeof(AuditActionExt), "Presentation.Repo_Toolbox.bmp")]
    [DisplayName("Audit the Action")]
    public sealed class AuditActionExt : CodeActivity
    {
        /// <summary>
        /// Action Id
        /// </summary>
        [RequiredArgument]
        public InArgument<int> ActionId { get; set; }

        /// <summary>
        /// Message. (Recommended format: AppName {{{{EntityName}} {{{EntityInstanceName}}} - Additional params value: {{{PropName1}}}={{{PropValue1}}}, {{{PropName2}}}={{{PropValue2}}}"
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Message { get; set; }

        /// <summary>
        /// Description of the user that performed the action
        /// </summary>
        public InArgument<string> UserName { get; set; }

        /// <summary>
        /// Entity instance Id
        /// </summary>
        public InArgument<string> EntityInstanceId { get; set; }

        /// <summary>
        /// Entity instance name
        /// </summary>
        public InArgument<string> EntityInstanceName { get; set; }

        /// <summary>
        /// Name of the entity
        /// </summary>
        public InArgument<string> EntityName { get; set; }

        /// <summary>
        /// When set, indicates which group of actions this audit log item belongs to
        /// </summary>
        public InArgument<Guid> GroupId { get; set; }

        /// <summary>
        /// When set, details the list of properties this log maps to
        /// </summary>
        public InArgument<IEnumerable<AuditLogItemProperty>> AuditProperties { get; set; }

        /// <summary>
        /// When overridden runs the activity's execution logic.
        /// </summary>
        /// <param name="context">The context of the activity. This object is used to get the environment information that the activity is executing under.</param>
        protected override void Execute(CodeActivityContext context)
        {
            // An explicit UserName wins; the host extension is consulted only when it is null or
            // empty.
            String userName = UserName.Get(context);
            if (string.IsNullOrEmpty(userName))
            {
                var extension = context.GetExtension<DEMWorkflowExtension>();
                if (extension != null)
                {
                    userName = extension.UserName;
                }
                else
                {
                    // Keeps the written user non-null when neither the argument nor an extension
                    // supplies one.
                    userName = string.Empty;
                }
            }

            // An unset GroupId arrives as Guid.Empty and an unset AuditProperties as null.
            RepoAuditing.WriteAction(ActionId.Get(context), Message.Get(context), userName, EntityInstanceId.Get(context),
                EntityInstanceName.Get(context), EntityName.Get(context), GroupId.Get(context), AuditProperties.Get(context));
        }
    }
}
