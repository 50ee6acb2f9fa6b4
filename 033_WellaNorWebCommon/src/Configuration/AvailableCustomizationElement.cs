/*
 * Describes one selectable customization entry in configuration, with values read and written
 * through the base element's indexer by attribute name. AvailableCustomizationElementCollection
 * keys these entries by Name, and the theme and view sections each hold one such collection.
 */
using System.Web;
using System.Configuration;

namespace WellaNor.Web.Common.Configuration
{
    public class AvailableCustomizationElement : ConfigurationElement
    {
        /// <summary>
        /// Required and used as the key, so each entry in a collection needs its own name.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("displayName", IsRequired = false, IsKey = false)]
        public string DisplayName
        {
            get { return (string)this["displayName"]; }
            set { this["displayName"] = value; }
        }

        [ConfigurationProperty("viewExtension", IsRequired = false, IsKey = false)]
        public string ViewExtension
        {
            get { return (string)this["viewExtension"]; }
            set { this["viewExtension"] = value; }
        }
    }
}
