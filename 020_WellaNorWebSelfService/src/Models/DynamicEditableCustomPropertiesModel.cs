/*
 * Holds a set of editable custom properties for a form, along with the callback route and input
 * name used with it. The property list is fixed when the object is constructed; later assignments
 * only copy values onto matching entries.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.Web.Common.Models;

    public class DynamicEditableCustomPropertiesModel
    {
        private IEnumerable<EditableCustomProperty> dynamicEditableCustomProperties;

        public DynamicEditableCustomPropertiesModel()
        {
            this.dynamicEditableCustomProperties = new List<EditableCustomProperty>();
        }

        public DynamicEditableCustomPropertiesModel(IEnumerable<EditableCustomProperty> dynamicEditableCustomProperties)
        {
            this.dynamicEditableCustomProperties = dynamicEditableCustomProperties;
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<EditableCustomProperty> DynamicEditableCustomProperties
        {
            get
            {
                // Each read returns a new list, so adding or removing items on the result leaves
                // the stored set unchanged.
                return this.dynamicEditableCustomProperties.ToList();
            }

            set
            {
                if (value != null)
                {
                    // Values are merged by Id: an incoming property updates PropertyValue on the
                    // stored entry with the same Id, and ids that are not stored are ignored, so
                    // the set never grows.
                    foreach (var property in value)
                    {
                        var prop = this.dynamicEditableCustomProperties.FirstOrDefault(p => p.Id == property.Id);

                        if (prop != null)
                        {
                            prop.PropertyValue = property.PropertyValue;
                        }
                    }
                }
            }
        }

        public string CallbackRoute { get; set; }

        public string FormInputName { get; set; }

        public bool IsNotEmpty 
        {
            get
            {
                return this.DynamicEditableCustomProperties != null && this.DynamicEditableCustomProperties.Any();
            }
        }
    }
}
