/*
 * Reads a view configuration section: an optional default view name plus a collection of available
 * views, each keyed by its name.
 */
using System.Configuration;

namespace WellaNor.Web.Common.Configuration
{
    public class CustomViewsSection : ConfigurationSection
    {
        [ConfigurationProperty("defaultCustomView", IsRequired = false, IsKey = false)]
        public string DefaultCustomView
        {
            get { return (string)this["defaultCustomView"]; }
            set { this["defaultCustomView"] = value; }
        }

        /// <summary>
        /// Optional, so a section may give only a default view without listing any available views.
        /// </summary>
        [ConfigurationProperty("availableCustomViews", IsRequired = false, IsKey = false)]
        public AvailableCustomizationElementCollection AvailableCustomViews
        {
            get { return (AvailableCustomizationElementCollection)this["availableCustomViews"]; }
        }
    }
}
