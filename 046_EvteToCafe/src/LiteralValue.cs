/*
 * Holds one literal's value, and the "type" string decides which members carry it. Literal.Build
 * puts a "complex" value's LiteralMap in Values and any other value in PropertyValue, while
 * BuildMultiple sets ElementTypeId and an empty Items list.
 */
namespace EvteTo.Cafe
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Union type which represents any literal value.
    /// </summary>
    [Serializable]
    public class LiteralValue
    {
        /// <summary>
        /// Gets or sets the type of the literal.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string PropertyType { get; set; }

        /// <summary>
        /// Gets or sets the value of literal.
        /// </summary>
        [JsonProperty(PropertyName = "value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public object PropertyValue { get; set; }

        /// <summary>
        /// This member and those below are left out of the JSON when null, so a literal serializes
        /// only the members its type uses.
        /// </summary>
        [JsonProperty(PropertyName = "componentTypeId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ComponentTypeId { get; set; }

        [JsonProperty(PropertyName = "componentId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ComponentId { get; set; }

        [JsonProperty(PropertyName = "classId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ClassId { get; set; }

        [JsonProperty(PropertyName = "typeFilter", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TypeFilter { get; set; }

        /// <summary>
        /// GetFirst returns this map when the type is "complex".
        /// </summary>
        [JsonProperty(PropertyName = "values", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public LiteralMap Values { get; set; }

        [JsonProperty(PropertyName = "elementTypeId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ElementTypeId { get; set; }

        /// <summary>
        /// Holds the elements of a "multiple" literal, each one typed by ElementTypeId.
        /// </summary>
        [JsonProperty(PropertyName = "items", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<LiteralValue> Items { get; set; }
    }
}
