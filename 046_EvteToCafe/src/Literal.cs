namespace EvteTo.Cafe
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents an array element. That is basically key-value pair.
    /// </summary>
    [Serializable]
    public class Literal {
        /// <summary>
        /// Initializes a new empty instance of the <see cref="Literal"/> class.
        /// </summary>
        public Literal() {
            // A fresh Literal always has a non-null Value, so reading Value.PropertyType does not
            // throw before assignment.
            this.Value = new LiteralValue();
        }

        /// <summary>
        /// Gets or sets this argument key.
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets this argument value.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public LiteralValue Value { get; set; }

        /// <summary>
        /// Creates a simple literal with type String.
        /// </summary>
        /// <param name="key">The key <seealso cref="Key"/></param>
        /// <param name="value">The value <seealso cref="Value"/></param>
        /// <returns>New literal</returns>
        public static Literal Build(string key, object value) {
            return Literal.Build(key, value, "string");
        }

        /// <summary>
        /// Creates a simple literal
        /// </summary>
        /// <param name="key">The key <seealso cref="Key"/></param>
        /// <param name="value">The value <seealso cref="Value"/></param>
        /// <param name="type">
        /// The value <seealso cref="LiteralValue.PropertyType"/>. If it is
        /// "complex" value <paramref name="value"/> is stored in
        /// <seealso cref="LiteralValue.Values"/>.
        /// </param>
        /// <returns>New literal</returns>
        public static Literal Build(string key, object value, string type) {
            var literal = new Literal() { Key = key, Value = new LiteralValue() { PropertyType = type } };

            switch (type) {
                case "complex":
                    // A "complex" value that is not a LiteralMap becomes null here without an
                    // exception.
                    literal.Value.Values = value as LiteralMap;
                    break;
                default:
                    // Every other type stores the raw object unchanged, e.g. an Int32 with
                    // "integer".
                    literal.Value.PropertyValue = value;
                    break;
            }

            return literal;
        }

        /// <summary>
        /// Creates multiple literal
        /// </summary>
        /// <param name="key">The key <seealso cref="Key"/></param>
        /// <param name="type">
        /// The value <seealso cref="LiteralValue.ElementTypeId"/>.
        /// </param>
        /// <returns>New literal</returns>
        public static Literal BuildMultiple(string key, string type) {
            return new Literal() { 
                Key = key, 
                Value = new LiteralValue() { 
                    PropertyType = "multiple",
                    ElementTypeId = type,
                    Items = new List<LiteralValue>()
                } 
            };
        }
    }
}
