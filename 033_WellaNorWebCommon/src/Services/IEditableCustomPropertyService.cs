using System.Collections.Generic;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IEditableCustomPropertyService provides all functionality for Editable Custom Properties
    /// </summary>
    public interface IEditableCustomPropertyService
    {
        /// <summary>
        /// Adds an editable custom property to a list of editable custom properties.
        /// </summary>
        /// <param name="editableCustomProperties">List of editable properties</param>
        /// <param name="editableCustomProperty">Property to add to the list of editable properties</param>
        void AddEditableCustomProperty(IList<EditableCustomProperty> editableCustomProperties, EditableCustomProperty editableCustomProperty);

        /// <summary>
        /// Edits an editable custom property and adds it to a list of editable custom properties.
        /// </summary>
        /// <param name="editableCustomProperties">List of editable properties</param>
        /// <param name="editableCustomProperty">Property to edit in the list of editable properties</param>
        void EditEditableCustomProperty(IList<EditableCustomProperty> editableCustomProperties, EditableCustomProperty editableCustomProperty);

        /// <summary>
        /// Deletes an editable custom property from a list of editable custom properties.
        /// </summary>
        /// <param name="editableCustomProperties">List of editable properties</param>
        /// <param name="editableCustomProperty">Property to delete from the list of editable properties</param>
        void DeleteEditableCustomProperty(IList<EditableCustomProperty> editableCustomProperties, EditableCustomProperty editableCustomProperty);

        /// <summary>
        /// Returns a scrambled custom property value if the sensitive property is progammatic and the intial value has been preserved. 
        /// </summary>
        /// <param name="originalValue">Original value</param>
        /// <param name="value">Custom property value</param>
        /// <returns>Scrambled value if the value is unchanged and programmatically set, otherwise custom property value.</returns>
        string ScramblePropertyValue(string originalValue, string value);

        /// <summary>
        /// Creates a list of IDynamicProperty objects from a dictionary of strings containing the 
        /// information needed to build dynamic properties.
        /// </summary>
        /// <param name="editableCustomProperties">List of a dictionary of strings containing the information
        /// needed to build dynamic properties.</param>
        /// <returns>A list of IDynamicProperty objects.</returns>
        IList<EditableCustomProperty> CreateDynamicProperties(IEnumerable<EditableCustomProperty> editableCustomProperties);

        /// <summary>
        /// Filters a list of IList values usually built from editable custom property lists.
        /// </summary>
        /// <param name="dynamicProperties">List of IDynamicProperty objects</param>
        /// <param name="listPropertyName">Name of the property to return "ex: CostProfile"</param>
        /// <param name="filterValue">Value to filter property list on "ex: CostProfile=CP1"</param>
        /// <returns>Filtered list values</returns>
        IEnumerable<string> FilterPropertyValueList(IEnumerable<EditableCustomProperty> dynamicProperties, string listPropertyName, string filterValue);
    }
}
