namespace WellaNor.Cdk.Tooling.Configuration
{
    using System.Configuration;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>
    /// Represents the activity toolbox configuration section.
    /// </summary>
    public sealed class ToolboxConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// The name of the activity toolbox configuration section.
        /// </summary>
        internal const string ToolboxConfigurationSectionSectionName = "toolboxConfigurationSection";

        /// <summary>
        /// The name of the visible activities property.
        /// </summary>
        internal const string VisibleActivitiesPropertyName = "visibleActivities";

        /// <summary>
        /// Gets the <see cref="ToolboxConfigurationSection"/> instance.
        /// </summary>
        public static ToolboxConfigurationSection Instance
        {
            [DebuggerStepThrough]
            get
            {
                // Returns null when the config file has no section with this name, so callers must
                // check before reading VisibleActivities.
                return (ToolboxConfigurationSection)ConfigurationManager.GetSection(ToolboxConfigurationSectionSectionName);
            }
        }

        /// <summary>
        /// Gets a collection of visible activities.
        /// </summary>
        [ReadOnly(true)]
        [ConfigurationProperty(VisibleActivitiesPropertyName, IsRequired = false, IsKey = false, IsDefaultCollection = false)]
        public VisibleActivitiesCollection VisibleActivities
        {
            // Being optional, an absent element still yields an empty collection from the base
            // class rather than null.
            [DebuggerStepThrough]
            get { return (VisibleActivitiesCollection)this[VisibleActivitiesPropertyName]; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this element is read-only.
        /// </summary>
        /// <returns>true if this element is read-only; otherwise, false.</returns>
        public override bool IsReadOnly()
        {
            // Returning false lets code change the section after it is loaded from the file; the
            // ReadOnly attributes only affect property grids.
            return false;
        }
    }
}
