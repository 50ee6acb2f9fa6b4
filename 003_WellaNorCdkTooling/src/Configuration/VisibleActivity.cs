namespace WellaNor.Cdk.Tooling.Configuration
{
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;

    /// <summary>
    /// Represents an activity toolbox item configuration element.
    /// </summary>
    public sealed class VisibleActivity : ConfigurationElement
    {
        /// <summary>
        /// The fully qualified name of the activity type.
        /// </summary>
        internal const string FullNamePropertyName = "fullName";

        /// <summary>
        /// Gets the fully qualified name of the activity type.
        /// </summary>
        [ReadOnly(true)]
        [ConfigurationProperty(FullNamePropertyName, IsRequired = true, IsKey = true, IsDefaultCollection = false)]
        public string FullName
        {
            // Being the key, two entries with the same fullName are treated as one element within
            // the collection.
            [DebuggerStepThrough]
            get { return (string)this[FullNamePropertyName]; }
        }

        /// <summary>
        /// Gets a value indicating whether this element is read-only.
        /// </summary>
        /// <returns>true if this element is read-only; otherwise, false.</returns>
        public override bool IsReadOnly()
        {
            // Returning false keeps the element editable after loading, matching the section's own
            // override.
            return false;
        }
    }
}
