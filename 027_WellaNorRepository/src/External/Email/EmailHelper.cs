/*
 * Sends one message in one of two ways: through an SMTP client with To, Cc and Bcc lists, or as a
 * single notification to every recipient with the attachment contents read as text. Neither method
 * keeps state between calls, and the notification method blocks until the service call completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using EvteTo.Cafe;
using EvteTo.Cafe.NotificationTypes;

namespace WellaNor.External.Email
{
    /// <summary>
    /// Sends e-mail, either straight through an SMTP server or as a notification of the CAFE
    /// notification service.
    /// </summary>
    public static class EmailHelper
    {
        /// <summary>
        /// Sends one message through the SMTP server; an empty user name sends without credentials.
        /// </summary>
        public static void SendEmail(string fromAddress, IEnumerable<string> toAddresses, IEnumerable<string> ccAddresses, IEnumerable<string> bccAddresses,
            string subject, string body, string smtpServer, int smtpPort, bool enableSsl, string userName, string password, bool isBodyHtml)
        {
            // The MailAddress constructor parses fromAddress and throws on a malformed address.
            // The using blocks dispose both the message and the client.
            using (var message = new MailMessage { From = new MailAddress(fromAddress), Subject = subject, Body = body, IsBodyHtml = isBodyHtml })
            using (var client = new SmtpClient(smtpServer, smtpPort) { EnableSsl = enableSsl })
            {
                AddAddresses(message.To, toAddresses);
                AddAddresses(message.CC, ccAddresses);
                AddAddresses(message.Bcc, bccAddresses);
                if (!string.IsNullOrEmpty(userName))
                {
                    client.Credentials = new NetworkCredential(userName, password);
                }
                // Sends synchronously, and SMTP failures reach the caller as exceptions.
                client.Send(message);
            }
        }

        /// <summary>
        /// Sends the message to every recipient (to, cc and bcc alike) as a notification of the
        /// tenant, under the scenario named by the template code; attachments go as text.
        /// </summary>
        public static void SendNotification(NotificationClient notificationClient, string tenantId, IEnumerable<string> toRecipients,
            IEnumerable<string> ccRecipients, IEnumerable<string> bccRecipients, string templateUniqueCode, string subject, string body,
            bool isBodyHtml, IEnumerable<Attachment> attachments)
        {
            var notification = new Notification
            {
                ScenarioId = templateUniqueCode,
                Content = new StaticNotificationContent { Subject = subject, Body = body, BodyFormat = isBodyHtml ? EmailFormat.Html : EmailFormat.Plain },
            };

            var none = Enumerable.Empty<string>();
            // Null lists count as empty, and duplicates are removed ignoring case, keeping the
            // first. For example, "A@x" in to and "a@x" in bcc give one recipient, and every
            // recipient is sent as a User, whichever list it came from.
            foreach (var recipient in (toRecipients ?? none).Concat(ccRecipients ?? none).Concat(bccRecipients ?? none).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                notification.Recipients.Add(new NotificationPrincipal { Id = recipient, PrincipalType = NotificationPrincipalType.User });
            }

            foreach (var attachment in attachments ?? Enumerable.Empty<Attachment>())
            {
                // The last argument leaves the attachment's stream open for the caller. Reading
                // starts at the stream's current position and detects a byte order mark,
                // defaulting to UTF-8.
                using (var reader = new StreamReader(attachment.ContentStream, Encoding.UTF8, true, 4096, true))
                {
                    notification.Attachments.Add(new NotificationAttachment
                    {
                        ContentId = attachment.ContentId,
                        FileName = attachment.Name,
                        MimeType = attachment.ContentType.MediaType,
                        Value = reader.ReadToEnd(),
                    });
                }
            }

            // Wait blocks until the service call ends, and a failure surfaces as an
            // AggregateException.
            notificationClient.CreateNotification(tenantId, notification).Wait();
        }

        private static void AddAddresses(MailAddressCollection collection, IEnumerable<string> addresses)
        {
            // A null list adds nothing, and each string is parsed as an address when it is added.
            foreach (var address in addresses ?? Enumerable.Empty<string>())
            {
                collection.Add(address);
            }
        }
    }
}
