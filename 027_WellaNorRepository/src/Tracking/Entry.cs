/*
 * Models one Atom feed entry for a tracking log record, with the record's details held in
 * content.properties. The parameterless constructor fills every member with defaults, and the
 * detailed constructor chains to it before copying in the event data.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Security.Principal;

namespace WellaNor.Repository.Tracking
{
    /// <summary>
    /// The root element name and the Atom namespace make the serialized output an Atom entry, which
    /// matches the application/atom+xml content type used when posting.
    /// </summary>
    [XmlRoot("entry", Namespace = "http://www.w3.org/2005/Atom", IsNullable = false)]
    public class Entry 
    {
        public string title { get; set; }
        public DateTime updated { get; set; }
        public string id { get; set; }
        
        [XmlElement("author")]
        public Author author { get; set; }
        public Content content { get; set; }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor, and building author, content and
        /// properties here means no serialized part starts out null.
        /// </summary>
        public Entry()
            : base()
        {
            this.id = string.Empty;
            this.title = string.Empty;
            this.updated = DateTime.UtcNow;
            this.author = new Author() { name = string.Empty };
            this.content = new Content()
            {
                type = "application/xml",
                properties = new Properties()
                {
                    Id = 0,
                    LogDatetimeLocal = DateTime.Now,
                    LogDatetimeUTC = DateTime.UtcNow,
                    UserName = WindowsIdentity.GetCurrent().Name,
                    MachineName = System.Environment.MachineName
                }
            };
        }

        /// <summary>
        /// Chaining to this() is required, because content.properties would otherwise be null and
        /// each assignment below would throw.
        /// </summary>
        public Entry(TraceEventType severity, string instanceName, int category, int sourceId, string message, string stackTrace) : this()
        {
            this.content.properties.InstanceName = instanceName;
            this.content.properties.Message = message;
            // Stores the enum's numeric value, so TraceEventType.Error is saved as 2.
            this.content.properties.Severity = (int)severity;
            this.content.properties.StackTrace = stackTrace;
            this.content.properties.TrackingCategoryId = category;
            this.content.properties.TrackingSourceId = sourceId;
        }
    }
}
