/*
 * Holds AvailableCustomizationElement entries for the theme and view sections, creating a fresh
 * element for each one parsed and keying it by its Name.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace WellaNor.Web.Common.Configuration
{
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    public class AvailableCustomizationElementCollection : ConfigurationElementCollection
    {
        public AvailableCustomizationElement this[int index]
        {
            get { return (AvailableCustomizationElement)(BaseGet(index)); }
            // Replacing at an index first removes any element already there, then inserts the new
            // one at that same position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new AvailableCustomizationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            AvailableCustomizationElement i = (AvailableCustomizationElement)element;
            return i.Name;
        }
    }
}
