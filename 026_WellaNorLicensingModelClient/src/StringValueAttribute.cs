using System;

namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// Allows to access enum values by name rather than by list position.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StringValueAttribute : Attribute
    {
        /// <summary>
        /// Stores the string value associated with each enum value.
        /// </summary>
        private string value;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringValueAttribute"/> class.
        /// </summary>
        /// <param name="value">Value.</param>
        public StringValueAttribute(string value)
        {
            // The value is stored as given, with no check; a null value makes Value return null.
            this.value = value;
        }

        /// <summary>
        /// Gets the string value.
        /// </summary>
        /// <value>String value.</value>
        public string Value
        {
            get 
            {
                // Read by reflection from the enum field; formats such as "{0}" are left for the
                // caller to fill.
                return this.value;
            }
        }    
    }
}   
