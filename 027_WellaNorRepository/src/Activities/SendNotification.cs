/*
 * Workflow activity that sends an e-mail notification: at run time it reads its recipient, tenant,
 * subject and body arguments and passes them directly to a shared e-mail helper.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Mail;
using WellaNor.Repository.Activities.Presentation;
using WellaNor.Repository.Core;

namespace WellaNor.Repository.Activities
{
    [Designer(typeof(SendNotificationDesigner))]
    [ToolboxBitmap(typeof(SendNotification), "Presentation.Repo_Toolbox.bmp")]
    [CdkVisible(false)]	
    public sealed class SendNotification : CodeActivity
    {
        [RequiredArgument]
        public InArgument<IEnumerable<String>> To { get; set; }

        [RequiredArgument]
        public InArgument<String> TenantId { get; set; }

        [RequiredArgument]
        public InArgument<String> Subject { get; set; }

        [RequiredArgument]
        public InArgument<String> Body { get; set; }

        public InArgument<bool> IsHtml { get; set; }

        public InArgument<IEnumerable<String>> CC { get; set; }

        public InArgument<IEnumerable<String>> Bcc { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            // The order of arguments matters here: To, CC and Bcc come first, then the tenant,
            // then Subject, Body and IsHtml, with null in the two remaining slots.
            CoreEmailHelper.SendNotification(To.Get(context), CC.Get(context), Bcc.Get(context), TenantId.Get(context), null, Subject.Get(context),Body.Get(context),IsHtml.Get(context),null);
        }
        
    }
}
