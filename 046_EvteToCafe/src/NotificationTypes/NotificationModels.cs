using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using EvteTo.Cafe.GenericRestClient;

namespace EvteTo.Cafe.NotificationTypes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class NotificationAttachment
    {
        /// <summary>
        /// Left out of the JSON when null, so an attachment without a content id is sent as a plain
        /// file attachment with no "contentId" key.
        /// </summary>
        [JsonProperty(PropertyName = "contentId", NullValueHandling = NullValueHandling.Ignore)]
        public string ContentId { set; get; }

        /// <summary>
        /// Required.Always makes serialization and deserialization throw when the file name is
        /// missing or null.
        /// </summary>
        [JsonProperty(PropertyName = "fileName", Required = Required.Always)]
        public string FileName { set; get; }

        [JsonProperty(PropertyName = "mimeType", NullValueHandling = NullValueHandling.Ignore)]
        public string MimeType { set; get; }

        /// <summary>
        /// The converter carries this string as Base64 in the JSON; the property itself is read and
        /// set as an ordinary string.
        /// </summary>
        [JsonProperty(PropertyName = "value", Required = Required.Always)]
        [JsonConverter(typeof(JsonBase64Converter))]
        public string Value { set; get; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class Notification
    {
        /// <summary>
        /// Both lists start empty and have private setters, so callers add items to them instead of
        /// replacing them, and neither is null before serialization.
        /// </summary>
        public Notification()
        {
            Recipients = new List<NotificationPrincipal>();
            Attachments = new List<NotificationAttachment>();
        }

        /// <summary>
        /// This value is assigned by the notification system in case of success.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; } 

        /// <summary>
        /// The scenairo for a notification will be defined by the producing service.
        /// - CSP-2 has a scenario called csp-notifications-cloud-admins-password-expiry
        /// Other services may specify their own scenarios.
        /// </summary>
        [JsonProperty(PropertyName = "notificationScenarioId", Required = Required.Always)]
        public string ScenarioId { get; set; } 

        /// <summary>
        /// A recipients can be specified by email or username.
        /// </summary>
        [JsonProperty(PropertyName = "recipients")]
        public IList<NotificationPrincipal> Recipients { get; private set; }

        /// <summary>
        /// The contents of a notification will describe what should be sent. Possibilities include email templates, where an email will generate content based on a template and scenario rules.
        /// </summary>
        [JsonProperty(PropertyName = "content", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(MessageContentConverter))]
        public NotificationContent Content { get; set; }

        /// <summary>
        /// An entity Id that could be used to identify the origination of a message(password expiry notification from Directory Service user Id)
        /// </summary>
        [JsonProperty(PropertyName = "entityId", NullValueHandling = NullValueHandling.Ignore)]
        public string Entity { get; set; } 

        /// <summary>
        /// A service identifier (service communication id)
        /// </summary>
        [JsonProperty(PropertyName = "serviceId", NullValueHandling = NullValueHandling.Ignore)]
        public string Service { get; set; }
        
        /// <summary>
        /// Acceptable values: MEDIUM, HIGH, LOW. These values can be used by a template author.
        /// </summary>
        [JsonProperty(PropertyName = "priority", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(JsonEnumConverter))]
        public NotificationPriority Priority { get; set; }

        /// <summary>
        /// A list of attachments that should be merged with the content when the notification action occurs.
        /// </summary>
        [JsonProperty(PropertyName = "attachment", NullValueHandling = NullValueHandling.Ignore)]
        public IList<NotificationAttachment> Attachments { get; private set; } 
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class NotificationPrincipal
    {
        /// <summary>
        /// Both fields are required, so every recipient entry must carry an id and a type or the
        /// JSON reader throws.
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.Always)]
        public string Id { get; set; } 

        [JsonProperty(PropertyName = "type", Required = Required.Always)]
        [JsonConverter(typeof(JsonEnumConverter))]
        public NotificationPrincipalType PrincipalType { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class NotificationDeliveryStatus
    {
        /// <summary>
        /// The list starts empty so that a status built in code serializes as an empty array; the
        /// list is required and a null would throw.
        /// </summary>
        public NotificationDeliveryStatus()
        {
            RecipientDeliveryStatus = new List<RecipientDeliveryStatus>();
        }

        [JsonProperty(PropertyName = "notificationId", Required = Required.Always)]
        public Guid NotificationId { get; set; }

        [JsonProperty(PropertyName = "deliveryStatus", Required = Required.Always)]
        [JsonConverter(typeof(JsonEnumConverter))]
        public DeliveryStatus DeliveryStatus { get; set; }

        /// <summary>
        /// The private setter still lets Json.NET fill this list on read, since it reuses the list
        /// the constructor created.
        /// </summary>
        [JsonProperty(PropertyName = "recipientDeliveryStatuses", Required = Required.Always)]
        public IList<RecipientDeliveryStatus> RecipientDeliveryStatus { get; private set; } 
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class RecipientDeliveryStatus
    {
        [JsonProperty(PropertyName = "recipientId", Required = Required.Always)]
        public string Recipient { get; set; }

        [JsonProperty(PropertyName = "message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "status", Required = Required.Always)]
        [JsonConverter(typeof(JsonEnumConverter))]
        public DeliveryStatus DeliveryStatus { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class BaseInboundNotification
    {
        [JsonProperty(PropertyName = "@type", Required = Required.Always)]
        public string JavaType { get; protected set; } // don't set; use subclasses for specialized values, which set this field automatically.

        /// <summary>
        /// A reply will have a new id. It is ignored on input.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// This is the Notification Id previously returned in the POST REST call that created
        /// a notification. This must be a valid Id or the message will not be queued for any
        /// subscribers.
        /// </summary>
        [JsonProperty(PropertyName = "notificationId", Required = Required.Always)]
        public Guid NotificationId { get; set; }

        /// <summary>
        /// This token is generated and sent in the body of every Notification REST call that
        /// produced a notification. The token is specific by user and belongs to the sender.
        ///
        /// To comply, the receiving client stores this token and the user id, and
        /// returns them back with a reply in this field. Because it identifies not only
        /// the user (which is included here), but more importantly, the notification channel,
        /// this token is necessary to correctly route the message to the recipient.
        /// </summary>
        [JsonProperty(PropertyName = "userToken", Required = Required.Always)]
        public string UserToken { get; set; }

        /// <summary>
        /// This is the user id of the user on whose behalf this notification is sent.
        /// It was sent to the client in the body of the Notification REST call and needs
        /// to be sent back unchanged here.
        /// </summary>
        [JsonProperty(PropertyName = "userId", Required = Required.Always)]
        public string UserId { get; set; }

        /// <summary>
        /// <para>This is the action selected by the user. It must be one of the values
        /// specified in the action list sent in the body of Notification REST calls.</para>
        /// 
        /// <para>Specifying an unknown action will cause the response to be silently
        /// dropped.</para>
        /// </summary>
        [JsonProperty(PropertyName = "action", Required = Required.Always)]
        public string Action { get; set; }

        /// <summary>
        /// The user's reply subject.
        /// </summary>
        [JsonProperty(PropertyName = "subject", Required = Required.Always)]
        public string Subject { get; set; }

        /// <summary>
        /// The user's reply message.
        /// </summary>
        [JsonProperty(PropertyName = "body", Required = Required.Always)]
        public string Body { get; set; }

        /// <summary>
        /// This is the user whose reply is being returned. It must match the user id
        /// sent along with this notification in the body of a Notification REST call.
        /// </summary>
        [JsonProperty(PropertyName = "fromUser", Required = Required.Always)]
        public string FromUser { get; set; }

        /// <summary>
        /// The time the reply was received.
        /// </summary>
        [JsonProperty(PropertyName = "messageReceivedAt", Required = Required.Always)]
        public DateTime Received { get; set; }
    }

    public class InboundNotification : BaseInboundNotification
    {
        public const string JavaClassName = "InboundNotification";

        public InboundNotification()
        {
            this.JavaType = InboundNotification.JavaClassName;
        }
    }

    public class InboundNotificationConverter : JsonCreationConverter<BaseInboundNotification>
    {
        protected override BaseInboundNotification Create(Type objectType, Newtonsoft.Json.Linq.JObject jsonObject)
        {
            // Stays null when the key is absent, which leads to the "Type not specified" error
            // below.
            string javatype = null;
            var keyvalue = jsonObject[@"@type"];
            if (keyvalue != null)
            {
                javatype = keyvalue.ToString();
            }

            // A missing tag and an unknown tag both throw, so new reply types need a class here as
            // well as a subclass.
            if (javatype == null)
            {
                throw new TypeLoadException("Type not specified");
            }
            else if (javatype == InboundNotification.JavaClassName)
            {
                // Returns an empty instance; the values come from the JSON after Create returns.
                return new InboundNotification();
            }
            else
            {
                throw new TypeLoadException("Unknown @type tag:" + javatype);
            }
        }
    }

    /// <summary>
    /// Base for content kinds; JavaType has a protected setter, so only subclasses set the tag.
    /// </summary>
    public class NotificationContent
    {
        [JsonProperty(PropertyName = "@type", Required = Required.Always)]
        public string JavaType { get; protected set; } // don't set; use subclasses for specialized values, which set this field automatically.
    }

    public class StaticNotificationContent : NotificationContent
    {
        public const string JavaClassName = "StaticNotificationContent";

        public StaticNotificationContent()
        {
            this.JavaType = StaticNotificationContent.JavaClassName;
        }

        [JsonProperty(PropertyName = "subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { set; get; }

        [JsonProperty(PropertyName = "body", NullValueHandling = NullValueHandling.Ignore)]
        public string Body { set; get; }

        /// <summary>
        /// BodyFormat is a non-nullable enum, so the null check never leaves it out and the default
        /// value is always written.
        /// </summary>
        [JsonProperty(PropertyName = "bodyFormat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(JsonEnumConverter))]
        public EmailFormat BodyFormat { set; get; }
    }

    public class MessageContentConverter : JsonCreationConverter<NotificationContent>
    {
        protected override NotificationContent Create(Type objectType, Newtonsoft.Json.Linq.JObject jsonObject)
        {
            string javatype = null;
            var keyvalue = jsonObject[@"@type"];
            if (keyvalue != null)
            {
                javatype = keyvalue.ToString();
            }

            // Content with no tag or an unrecognized tag fails deserialization of the whole
            // notification.
            if (javatype == null)
            {
                throw new TypeLoadException("Type not specified");
            }
            else if (javatype == StaticNotificationContent.JavaClassName)
            {
                return new StaticNotificationContent();
            }
            else
            {
                throw new TypeLoadException("Unknown @type tag:" + javatype);
            }
        }
    }
}
