using System.Text;
using System.Net.Http;
using System.Web.Http;
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Common.Client
{
    /// <summary>
    /// Exception response that carries the request an response streams -- only
    /// HTML content is expected and the corresponding exception carries that content
    /// in a text form.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
    public class HtmlResponseException : HttpResponseException
    {
        /// <summary>
        /// Only appended to the message when set; the constructors shown never assign it, so it
        /// stays null.
        /// </summary>
        private string debuggingInfo;

        /// <summary>
        /// Creates a new exception instance.
        /// </summary>
        /// <param name="response">The HTTP response message to include in the exception message.</param>
        public HtmlResponseException(HttpResponseMessage response)
            : this(null, response)
        {
        }

        /// <summary>
        /// Creates a new exception instance.
        /// </summary>
        /// <param name="requestContent">The HTTP request content that triggered this exception.</param>
        /// <param name="response">The HTTP response message to include in the exception message.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Debugging routine, should not throw")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "requestContent")]
        public HtmlResponseException(ObjectContent requestContent, HttpResponseMessage response)
            : base(response)
        {
        }

        /// <summary>
        /// The underlying exception details.
        /// </summary>
        public override string Message
        {
            get
            {
                StringBuilder messageBuilder = new StringBuilder();
                // Formats as reason phrase and numeric status, for example "Not Found (404)".
                messageBuilder.AppendFormat("{0} ({1})", Response.ReasonPhrase, (int)Response.StatusCode);
                messageBuilder.AppendLine();
                messageBuilder.AppendLine("Request:");
                // Assumes the response still carries the request message that produced it; a
                // response built without one makes this line throw.
                messageBuilder.AppendFormat("{0} {1}", Response.RequestMessage.Method, Response.RequestMessage.RequestUri);
                messageBuilder.AppendLine();
                if (debuggingInfo != null)
                {
                    messageBuilder.AppendLine(debuggingInfo);
                }
                messageBuilder.AppendLine("Response:");
                // Blocks on the async read because a property getter cannot await; the content is
                // read every time Message is evaluated.
                messageBuilder.Append(Response.Content.ReadAsStringAsync().Result);
                return messageBuilder.ToString();
            }
        }
    }
}
