/*
 * Workflow activity that reads its bound arguments and sends them as a single message through
 * CoreEmailHelper.SendEmailUsingDefaults; it keeps no state between runs.
 */
using System.Activities;
using System.Collections.Generic;
using WellaNor.Repository.Core;

namespace WellaNor.Repository.Activities
{
    /// <summary>
    /// Sends one e-mail through SMTP; the SMTP settings left empty are taken from the EmailDefault.*
    /// global properties (see CoreEmailHelper.SendEmailUsingDefaults).
    /// </summary>
    [CdkVisible(false)]
    internal sealed class SendEmail : CodeActivity
    {
        /// <summary>
        /// To, Subject and Body carry RequiredArgument, so workflow validation rejects the activity
        /// when any of them is left unbound.
        /// </summary>
        [RequiredArgument]
        public InArgument<IEnumerable<string>> To { get; set; }

        public InArgument<IEnumerable<string>> CC { get; set; }

        public InArgument<IEnumerable<string>> Bcc { get; set; }

        public InArgument<string> From { get; set; }

        [RequiredArgument]
        public InArgument<string> Subject { get; set; }

        [RequiredArgument]
        public InArgument<string> Body { get; set; }

        public InArgument<bool> IsHtml { get; set; }

        public InArgument<string> SmtpServer { get; set; }

        /// <summary>
        /// Passed through as an int with no range check here.
        /// </summary>
        public InArgument<int> SmtpPort { get; set; }

        public InArgument<bool> SmtpEnableSsl { get; set; }

        public InArgument<string> SmtpUserName { get; set; }

        public InArgument<string> SmtpPassword { get; set; }

        /// <summary>
        /// Arguments are read in the helper's parameter order, not in declaration order: From goes
        /// first and IsHtml last. Re-check this call if either list changes.
        /// </summary>
        protected override void Execute(CodeActivityContext context)
        {
            CoreEmailHelper.SendEmailUsingDefaults(From.Get(context), To.Get(context), CC.Get(context), Bcc.Get(context),
                Subject.Get(context), Body.Get(context), SmtpServer.Get(context), SmtpPort.Get(context),
                SmtpEnableSsl.Get(context), SmtpUserName.Get(context), SmtpPassword.Get(context), IsHtml.Get(context));
        }
    }
}
