/*
 * Reads a theme configuration section: an optional default theme name plus a collection of
 * available themes, each keyed by its name.
 */
using System.Web;
using System.Configuration;

namespace WellaNor.Web.Common.Configuration
{
    public class CustomThemesSection : ConfigurationSection
    {
        [ConfigurationProperty("defaultCustomTheme", IsRequired = false, IsKey = false)]
        public string DefaultCustomTheme
        {
            get { return (string)this["defaultCustomTheme"]; }
            set { this["defaultCustomTheme"] = value; }
        }

        /// <summary>
        /// Optional, so a section may name a default theme without listing any available themes.
        /// </summary>
        [ConfigurationProperty("availableCustomThemes", IsRequired = false, IsKey = false)]
        public AvailableCustomizationElementCollection AvailableCustomThemes
        {
            get { return (AvailableCustomizationElementCollection)this["availableCustomThemes"]; }
        }
    }
}
