/*
 * Sends e-mail either through a notification client from the client factory or directly over SMTP.
 * For direct SMTP, any settings the caller leaves empty are filled from global properties. A
 * template send looks up an EmailTemplate by name and writes the arguments into an XML document.
 * It then runs the template's subject and body XSLT over that document and passes both results,
 * marked as HTML, to the notification path. Single-recipient overloads wrap the address in a list
 * and delegate to the list overloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using WellaNor.Common.Utils;
using WellaNor.External.Email;
using WellaNor.Repository.CoreModel;
using WellaNor.Repository.Tracking;
using EvteTo.Cafe;

namespace WellaNor.Repository.Core
{
    /// <summary>Helper methods to send e-mail using template or without it.</summary>
    public static class CoreEmailHelper
    {
        /// <summary>Sends email to recipient using specified template and email event name.</summary>
        public static void SendEmailUsingTemplate(
            string toRecipient,
            string tenantId,
            string templateUniqueCode,
            IDictionary<string, object> args)
        {
            // The single address becomes a one-element list, so it goes through the same template,
            // send and logging path as a multi-recipient call.
            SendEmailUsingTemplate(
                new List<string> { toRecipient },
                tenantId,
                templateUniqueCode,
                args);
        }

        /// <summary>Sends email to recipient using specified template.</summary>
        public static void SendEmailUsingTemplate(
            IEnumerable<string> toRecipients,
            string tenantId,
            string templateUniqueCode,
            IDictionary<string, object> args)
        {
            // Throws InvalidOperationException before anything is generated or sent if no template
            // has this name.
            var template = GetEmailTemplate(templateUniqueCode);
            // Subject and body are separate XSLT stylesheets, each applied to the same argument
            // set.
            var subject = GenerateTextFromTemplate(template.SubjectTemplate, args);
            var body = GenerateTextFromTemplate(template.BodyTemplate, args);

            // No cc or bcc recipients and no attachments; the body is always sent as HTML.
            SendNotification(
                toRecipients,
                null,
                null,
                tenantId,
                templateUniqueCode,
                subject,
                body,
                true,
                null);

            // Aggregate joins the addresses as "a, b, c"; it needs at least one element, so an
            // empty recipient list throws here after the send has run.
            Logs.WriteDebugFormatted("Email {0} sent to '{1}'.", templateUniqueCode,
                toRecipients.Aggregate((current, next) => current + ", " + next));
        }
        
        /// <summary>Sends email using default email settings from global properties.</summary>
        public static void SendEmailUsingDefaults(
            string fromEmailAddress,
            IEnumerable<string> toEmailAddresses,
            IEnumerable<string> ccEmailAddresses,
            IEnumerable<string> bccEmailAddresses,
            string subject,
            string body,
            string smtpServer,
            int? smtpPort,
            bool? enableSsl,
            string userName,
            string password,
            bool isBodyHtml)
        {
            // Only the server decides whether anything is sent; with no server in the argument or
            // the global property, the method logs a warning and returns without sending.
            if (string.IsNullOrEmpty(smtpServer))
            {
                // Use default settings from global property
                smtpServer = GlobalPropertyHelper.GetValue("EmailDefault.SmtpServer");
                if (string.IsNullOrEmpty(smtpServer))
                {
                    Logs.WriteWarning(AssemblyStrings.EmailNotConfigured);
                    return;
                }
            }

            // A missing, zero or negative port falls back, so passing 0 ends up as the configured
            // port or 25.
            if (!smtpPort.HasValue || !(smtpPort > 0))
            {
                smtpPort = GlobalPropertyHelper.GetValue<int>("EmailDefault.SmtpPort", 25);
            }

            // Only a null flag is replaced; an explicit false from the caller is kept.
            if (!enableSsl.HasValue)
            {
                enableSsl = GlobalPropertyHelper.GetValue<bool>("EmailDefault.EnableSSL", false);
            }

            // Empty credentials fall back to the global values, which themselves default to empty
            // strings.
            if (string.IsNullOrEmpty(userName))
            {
                userName = GlobalPropertyHelper.GetValue("EmailDefault.UserName", string.Empty);
            }

            if (string.IsNullOrEmpty(password))
            {
                password = GlobalPropertyHelper.GetValue("EmailDefault.Password", string.Empty);
            }

            // The from address has no default beyond the global property, so it may still be null
            // when passed on.
            if (string.IsNullOrEmpty(fromEmailAddress))
            {
                fromEmailAddress = GlobalPropertyHelper.GetValue("EmailDefault.FromAddress");
            }

            EmailHelper.SendEmail(
                fromEmailAddress,
                toEmailAddresses,
                ccEmailAddresses,
                bccEmailAddresses,
                subject,
                body,
                smtpServer,
                smtpPort.GetValueOrDefault(25),
                enableSsl.GetValueOrDefault(false),
                userName,
                password,
                isBodyHtml);
        }

        /// <summary>Sends notification to specified recipient through the notification service.</summary>
        public static void SendNotification(
            string toRecipient,
            string tenantId,
            string templateUniqueCode,
            string subject,
            string body,
            bool isBodyHtml,
            IEnumerable<System.Net.Mail.Attachment> attachments)
        {
            SendNotification(
                new List<string> { toRecipient },
                null,
                null,
                tenantId,
                templateUniqueCode,
                subject,
                body,
                isBodyHtml,
                attachments);
        }

        /// <summary>Sends notification to specified recipients through the notification service.</summary>
        public static void SendNotification(
            IEnumerable<string> toRecipients,
            IEnumerable<string> ccRecipients,
            IEnumerable<string> bccRecipients,
            string tenantId,
            string templateUniqueCode,
            string subject,
            string body,
            bool isBodyHtml,
            IEnumerable<System.Net.Mail.Attachment> attachments)
        {
            // Result blocks until the factory's async creation finishes; a failure there surfaces
            // as an AggregateException from this call.
            var notificationClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<NotificationClient>().Result;
            EmailHelper.SendNotification(
                notificationClient,
                tenantId,
                toRecipients,
                ccRecipients,
                bccRecipients,
                templateUniqueCode,
                subject,
                body,
                isBodyHtml,
                attachments);
        }

        /// <summary>
        /// Opens a model context and returns the first template whose Name equals the unique code.
        /// </summary>
        private static EmailTemplate GetEmailTemplate(string templateUniqueCode)
        {
            var model = ModelContextFactory.CreateModelContext<CoreModelEntities>();
            var template = model.EmailTemplates.Where(e => e.Name == templateUniqueCode).FirstOrDefault();
            if (template == null)
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture,
                        "Email template not found for unique code '{0}'", templateUniqueCode));
            }
            return template;
        }

        /// <summary>
        /// Builds a Parameters XML document from the arguments and transforms it with the given
        /// XSLT, returning the output text.
        /// </summary>
        private static string GenerateTextFromTemplate(string templateXslt, IDictionary<string, object> args)
        {
            using (MemoryStream argsStream = new MemoryStream())
            {
                // Generate xml for template
                StreamWriter stringWriter = new StreamWriter(argsStream);
                // The writer buffers, so every write is flushed before serializers append directly
                // to the same stream; without the flushes, text and serialized objects would land
                // out of order.
                stringWriter.Write("<Parameters>");
                stringWriter.Flush();
                foreach (var kvp in args)
                {
                    // String values become an element named after the key, with key and value both
                    // HTML-encoded; for example, key Name with value "A&B" gives
                    // <Name>A&amp;B</Name>.
                    if (kvp.Value is string)
                    {
                        stringWriter.Write(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "<{0}>{1}</{0}>",
                                WebUtility.HtmlEncode(kvp.Key),
                                WebUtility.HtmlEncode(kvp.Value.ToString())));
                        stringWriter.Flush();
                    }
                    else if (kvp.Value is Exception)
                    {
                        // An exception is written as an Exception element holding its encoded
                        // message, whatever its key is.
                        Exception ex = kvp.Value as Exception;
                        stringWriter.Write(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "<Exception>{0}</Exception>",
                                WebUtility.HtmlEncode(ex.Message)));
                        stringWriter.Flush();
                    }
                    else if (kvp.Value != null)
                    {
                        // Non-null objects are serialized straight into the stream, using the
                        // data-contract serializer when the type carries DataContractAttribute and
                        // XML serialization otherwise; null values are skipped.
                        bool isDataObject = Attribute.IsDefined(kvp.Value.GetType(), typeof(System.Runtime.Serialization.DataContractAttribute));
                        if (isDataObject)
                        {
                            SerializeUtils.SerializeEntity(argsStream, kvp.Value);
                        }
                        else
                        {
                            SerializeUtils.XmlSerializeObject(argsStream, kvp.Value);
                        }
                    }
                }
                stringWriter.Write("</Parameters>");
                stringWriter.Flush();

                // Derived from: http://msdn.microsoft.com/en-us/library/ms256168.aspx
                argsStream.Seek(0, SeekOrigin.Begin);
                XPathDocument sourceDocument = new XPathDocument(argsStream);
                StringBuilder resultBuffer = new StringBuilder();
                XslCompiledTransform transformer = new XslCompiledTransform();
                using (StringReader stringReader = new StringReader(templateXslt))
                {
                    // With XmlResolver set to null, the stylesheet loader does not fetch external
                    // references while reading the template.
                    transformer.Load(new XmlTextReader(stringReader) { XmlResolver = null });
                }
                using (StringWriter resultsStream = new StringWriter(resultBuffer, CultureInfo.InvariantCulture))
                {
                    // No XSLT argument list is passed, so the stylesheet can only read values from
                    // the Parameters document.
                    transformer.Transform(sourceDocument, null, resultsStream);
                }
                return resultBuffer.ToString();
            }
        }
    }
}
