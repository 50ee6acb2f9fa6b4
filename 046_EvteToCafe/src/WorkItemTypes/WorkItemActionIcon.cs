using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.WorkItemTypes
{
    /// <summary>
    /// Specifies the value of a work item action icon.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "inner class")]
    public class WorkItemActionIcon
    {
        /// <summary>
        /// Gets the unique ID of the icon.
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.DisallowNull)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets the name of the icon (e.g. "request.png", "return.gif").
        /// </summary>
        [JsonProperty(PropertyName = "name", Required = Required.DisallowNull)]
        public string Name { get; set; }

        /// <summary>
        /// Gets the content type of the file used for the image, such as "image/png" or "image/gif".
        /// </summary>
        [JsonProperty(PropertyName = "contentType", Required = Required.DisallowNull)]
        public string ContentType { get; set; }

        /// <summary>
        /// Gets the bytes of the icon itself.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This is the type it should be, also probably for performance reasons.")]
        [JsonProperty(PropertyName = "icon")]
        public byte[] Image { get; set; } 
    }
}
