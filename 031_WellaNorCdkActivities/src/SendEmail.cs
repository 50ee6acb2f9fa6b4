using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Activities.Expressions;
using WellaNor.Cdk.Activities.Presentation;
namespace WellaNor.Cdk.Activities {
    /// <summary>
    /// A convenient pre-configured way to send email.  If you are not familiar with "Send Email", choose "Repository/Send Email" from
	/// the Toolbox, and 'Repository.Send Email' will show up in your activities list.
    /// </summary>
    /// <example>
    /// <b>Note:</b> To use this example, please remember to view the hidden arguments.
    /// <code title="HandleError Sequence" xml:space="preserve">
    ///
    ///  SendEmail To: &quot;{administrator address}&quot;
    ///			Subject: &quot;{My Process Failed!}&quot;
    ///			Body: &quot;{My Machine 100-23-4-12 is back online}&quot;
    ///			Enabled Actions called &quot;OnFailure&quot; or &quot;OnTimeout&quot;
    /// </code>
    /// </example>
    [ToolboxBitmap(typeof(SendEmail), "Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(SendEmailDesigner))]
    public sealed class SendEmail : Activity {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendEmail"/> class.
        /// </summary>
        public SendEmail() {
            // The implementation is a factory so each workflow instance gets its own inner
            // activity; ArgumentValue binds each inner argument to this activity's argument of the
            // named string, so renaming a public argument without updating the name breaks the
            // binding.
            Implementation = () => new Repository.Activities.SendEmail() {
                To = new ArgumentValue<IEnumerable<string>> { ArgumentName = "To" },
                Subject = new ArgumentValue<string> { ArgumentName = "Subject"},
                Body = new ArgumentValue<string> { ArgumentName = "Body" },
                From = new ArgumentValue<string> { ArgumentName = "From" },
                SmtpServer = new ArgumentValue<string> { ArgumentName = "Host" },
                CC = new ArgumentValue<IEnumerable<string>> { ArgumentName = "CC" },
                Bcc = new ArgumentValue<IEnumerable<string>> { ArgumentName = "Bcc" },
                SmtpPort = Port,
                SmtpEnableSsl = EnableSsl,
                SmtpUserName = UserName,
                SmtpPassword = Password,
                IsHtml = false
            };
        }

        /// <summary>
        /// Gets or sets to list of email addresses to whom the email will be sent <i>to</i>.
        /// </summary>
        /// <value>
        /// The list of email addresses to whom the email will be sent <i>to</i>.
        /// </value>
        [RequiredArgument]
        public InArgument<IEnumerable<string>> To { get; set; }
        
        /// <summary>
        /// Gets or sets the address of the message sender.
        /// </summary>
        /// <value>
        /// The address of the message sender.
        /// </value>
        public InArgument<string> From { get; set; }

        /// <summary>
        /// Gets or sets the subject line for the email.
        /// </summary>
        /// <value>
        /// The subject line for the email.
        /// </value>
        [RequiredArgument]
        public InArgument<string> Subject { get; set; }

        /// <summary>
        /// Gets or sets the body of message.
        /// </summary>
        /// <value>
        /// The body of message.
        /// </value>
        [RequiredArgument]
        public InArgument<string> Body { get; set; }

        /// <summary>
        /// Gets or sets the smtp mail host server.
        /// </summary>
        /// <value>
        /// The smtp mail host server.
        /// </value>
        public InArgument<string> Host { get; set; }

        /// <summary>
        /// Gets or sets the list of email addresses that receive a carbon copy (cc) of the the mail message.
        /// </summary>
        /// <value>
        /// The list of email addresses that receive a carbon copy (cc) of the the mail message.
        /// </value>
        public InArgument<IEnumerable<string>> CC { get; set; }

        /// <summary>
        /// Gets or sets the list of email addresses that receive a blind carbon copy (bcc) of the the mail message.
        /// </summary>
        /// <value>
        /// The list of email addresses that receive a blind carbon copy (bcc) of the the mail message.
        /// </value>
        public InArgument<IEnumerable<string>> Bcc { get; set; }

        /// <summary>
        /// Gets or sets the SMTP mail port.
        /// </summary>
        /// <value>
        /// The SMTP mail port.
        /// </value>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable SSL].
        /// </summary>
        /// <value>
        ///   <c>true</c> if the host smtp server requires a secure connection; otherwise, <c>false</c>.
        /// </value>
        public bool EnableSsl { get; set; }

        /// <summary>
        /// Gets or sets the username that accesses the SMTP server.
        /// </summary>
        /// <value>
        /// The username that accesses the SMTP server.
        /// </value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password for the username used to access the SMTP server.
        /// </summary>
        /// <value>
        /// The password for the username used to access the SMTP server.
        /// </value>
        public string Password { get; set; }
    }
}
