/*
 * Exposes a section's key/value entries; the empty property name with IsDefaultCollection lets add
 * elements sit directly inside the section.
 */
using System.Web;
using System.Configuration;

namespace WellaNor.Web.Common.Configuration
{
    public class CustomExtensionsSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsRequired = false, IsDefaultCollection = true)]
        public KeyValueConfigurationCollection CustomExtensions
        {
            get { return (KeyValueConfigurationCollection)this[""]; }
        }
    }
}
