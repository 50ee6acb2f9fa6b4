using System;
using System.Xml.Serialization;

namespace WellaNor.Repository.Tracking
{
    /// <summary>
    /// The author element of an Atom <see cref="Entry"/>.
    /// </summary>
    public class Author
    {
        public string name { get; set; }
    }

    /// <summary>
    /// The content element of an Atom <see cref="Entry"/>: a TrackingLogItem's properties.
    /// </summary>
    public class Content
    {
        [XmlAttribute]
        public string type { get; set; }

        [XmlElement(Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
        public Properties properties { get; set; }
    }

    /// <summary>
    /// The data service properties of a TrackingLogItem.
    /// </summary>
    [XmlType(Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    public class Properties
    {
        public int Id { get; set; }
        public DateTime LogDatetimeLocal { get; set; }
        public DateTime LogDatetimeUTC { get; set; }
        public string UserName { get; set; }
        public string MachineName { get; set; }
        public string InstanceName { get; set; }
        public string Message { get; set; }
        public int Severity { get; set; }
        public string StackTrace { get; set; }
        public int TrackingCategoryId { get; set; }
        public int TrackingSourceId { get; set; }
    }
}
