using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.NotificationTypes 
{
    /// <summary>
    /// Specifies the status of a notification delivery.
    /// </summary>
    public enum DeliveryStatus 
    {        
        /// <summary>
        /// Delivery is in progress.
        /// </summary>
        [Description("INPROGRESS")]
        InProgress,

        /// <summary>
        /// The notification was successfully delivered to all specified recipients.
        /// </summary>
        [Description("SENT")]
        Sent,

        /// <summary>
        /// The notification was delivered to all specified recipients, but at least one
        /// delivery has failed.
        /// </summary>
        [Description("SENT_WITH_FAILURES")]
        SentWithFailures,

        /// <summary>
        /// The notification was not delivered to any recipients.
        /// </summary>
        [Description("FAILED")]
        Failed,

        /// <summary>
        /// Delivery is disabled for the notification.
        /// </summary>
        [Description("DISABLED")]
        Disabled,
    }

    /// <summary>
    /// Specifies the format type for email notifications.
    /// </summary>
    public enum EmailFormat 
    {
        /// <summary>
        /// The Description text, not the member name, is the value sent.
        /// </summary>
        [Description("HTML")]
        Html,

        /// <summary>
        /// The member is Plain but the wire value is "PLAIN_TEXT".
        /// </summary>
        [Description("PLAIN_TEXT")]
        Plain,
    }

    /// <summary>
    /// Whether a notification recipient is a single user or a group.
    /// </summary>
    public enum NotificationPrincipalType 
    {
        /// <summary>
        /// Specifies a qualified user principal type.
        /// </summary>
        [Description("USER")]
        User,

        /// <summary>
        /// Specifies a qualified group type.
        /// </summary>
        [Description("GROUP")]
        Group,
    }

    /// <summary>
    /// Specifies the priority of a given notification.
    /// </summary>
    public enum NotificationPriority 
    {
        /// <summary>
        /// Has no Description, unlike the other members, so it has no wire value; it is the default
        /// for an unset priority.
        /// </summary>
        None = 0,

        /// <summary>
        /// A notification with the highest priority possible.
        /// </summary>
        [Description("HIGHEST")]
        Highest = 1,

        /// <summary>
        /// A notification with higher priority than normal.
        /// </summary>
        [Description("HIGH")]
        High = 2,

        /// <summary>
        /// A notification with normal priority.
        /// </summary>
        [Description("NORMAL")]
        Normal = 3,

        /// <summary>
        /// A notification with lower priority than normal.
        /// </summary>
        [Description("LOW")]
        Low = 4,

        /// <summary>
        /// A notification with the lowest priority possible.
        /// </summary>
        [Description("LOWEST")]
        Lowest = 5
    }
}
