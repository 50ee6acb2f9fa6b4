namespace WellaNor.Web.Common.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.Web.Common.Resources;
    using System.Reflection;
    using System.ServiceModel;
    using System.Data.Services.Client;

    /// <summary>
    /// <para>Defines the <see cref="EditableCustomPropertyService" /> class, a service class for working with management model dynamic provider and template properties.</para>
    /// <para>See <see cref="http://msdn.microsoft.com/en-us/library/ff649143.aspx"/> for more on service classes.</para>
    /// </summary>
    public class EditableCustomPropertyService : IEditableCustomPropertyService
    {
        private const string AdLookup = "AD.Lookup.";

        /// <summary>
        /// Initializes a new instance of the EditableCustomPropertyService class.
        /// </summary>
        /// <param name="sessionFactory">An instance of an <see cref="IBusinessSessionFactory"/>.</param>
        public EditableCustomPropertyService(IBusinessSessionFactory sessionFactory)
        {
            this.SessionFactory = sessionFactory;
        }

        /// <summary>
        /// Gets or sets the instance of an <see cref="IBusinessSessionFactory"/> used by this service.
        /// </summary>
        /// <value>
        /// The current instance of the <see cref="IBusinessSessionFactory"/>.
        /// </value>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Adds an <see cref="EditableCustomProperty"/> to the list specified.
        /// </summary>
        /// <param name="editableCustomProperties">The list of <see cref="EditableCustomProperty"/>.</param>
        /// <param name="editableCustomProperty">The editable custom property to add.</param>
        public virtual void AddEditableCustomProperty(IList<EditableCustomProperty> editableCustomProperties, EditableCustomProperty editableCustomProperty)
        {
            // A null list or null property is ignored silently rather than throwing.
            if (editableCustomProperties != null && editableCustomProperty != null)
            {
                // Validation runs before any mutation, so a property with a blank name never
                // receives an id or gets added.
                ValidateEditableCustomProperty(editableCustomProperty);

                // Ids are one more than the current maximum, or 1 for an empty list. For example,
                // with ids 1, 2 and 5 the new id is 6, so ids stay unique but may have gaps.
                editableCustomProperty.Id = editableCustomProperties.Count == 0 ? 1 : editableCustomProperties.Max((prop) => prop.Id) + 1;
                var originalValue = editableCustomProperty.PropertyValue;
                // Encrypted values are scrambled only when they differ from OriginalPropertyValue.
                // An unchanged value is kept as is, so an already scrambled value is not scrambled
                // a second time.
                editableCustomProperty.PropertyValue = (editableCustomProperty.IsEncrypted.GetValueOrDefault()) ? this.ScramblePropertyValue(editableCustomProperty.OriginalPropertyValue, originalValue) : originalValue;
                // OriginalPropertyValue must be set after the scramble call, because that call
                // compares against the previous original. Setting it first would make every value
                // look unchanged.
                editableCustomProperty.OriginalPropertyValue = originalValue;
                editableCustomProperties.Add(editableCustomProperty);
            }
        }

        /// <summary>
        /// Edits the specified <see cref="EditableCustomProperty"/>.
        /// </summary>
        /// <param name="editableCustomProperties">The list of <see cref="EditableCustomProperty"/>.</param>
        /// <param name="editableCustomProperty">The editable custom property to edit.</param>
        public virtual void EditEditableCustomProperty(IList<EditableCustomProperty> editableCustomProperties, EditableCustomProperty editableCustomProperty)
        {
            // Null arguments are ignored. An id with no match in the list is also ignored without
            // error.
            if (editableCustomProperties != null && editableCustomProperty != null)
            {
                ValidateEditableCustomProperty(editableCustomProperty);

                var originalProperty = editableCustomProperties.FirstOrDefault(p => p.Id == editableCustomProperty.Id);
                if (originalProperty != null)
                {
                    originalProperty.PropertyName = editableCustomProperty.PropertyName;
                    var originalValue = editableCustomProperty.PropertyValue;
                    // The same rule as in add applies: the incoming value is scrambled only if it
                    // differs from the incoming OriginalPropertyValue.
                    originalProperty.PropertyValue = (editableCustomProperty.IsEncrypted.GetValueOrDefault()) ? this.ScramblePropertyValue(editableCustomProperty.OriginalPropertyValue, originalValue) : originalValue;
                    originalProperty.OriginalPropertyValue = originalValue;
                    // Null flags are stored as false.
                    originalProperty.IsEncrypted = editableCustomProperty.IsEncrypted.GetValueOrDefault();
                    originalProperty.IsRuntime = editableCustomProperty.IsRuntime.GetValueOrDefault();
                }
            }
        }

        /// <summary>
        /// Deletes the specified <see cref="EditableCustomProperty"/>.
        /// </summary>
        /// <param name="editableCustomProperties">The list of <see cref="EditableCustomProperty"/>.</param>
        /// <param name="editableCustomProperty">The editable custom property to delete.</param>
        public virtual void DeleteEditableCustomProperty(IList<EditableCustomProperty> editableCustomProperties, EditableCustomProperty editableCustomProperty)
        {
            if (editableCustomProperties != null && editableCustomProperty != null)
            {
                // Deletion matches by Id only. The other fields of the passed property play no
                // part.
                var originalProperty = editableCustomProperties.FirstOrDefault(p => p.Id == editableCustomProperty.Id);
                if (originalProperty != null)
                {
                    editableCustomProperties.Remove(originalProperty);
                }
            }
        }

        /// <summary>
        /// Scrambles the value and returns it.
        /// </summary>
        /// <param name="originalValue">The property's original value.</param>
        /// <param name="value">The property's current value.</param>
        /// <returns>The property's current value that may have been scrambled.</returns>
        public virtual string ScramblePropertyValue(string originalValue, string value)
        {
            // Equal strings, including both null, return the value untouched. Any other value goes
            // to the scrambler.
            return string.Equals(value, originalValue, StringComparison.CurrentCulture) ? value : ScramblerHelpersClient.Scramble(value);
        }

        /// <summary>
        /// Creates a list of dynamic properties.
        /// </summary>
        /// <param name="editableCustomProperties">The list of <see cref="EditableCustomProperty"/>.</param>
        /// <returns>A list of final editable custom properties to bind to UI.</returns>
        public virtual IList<EditableCustomProperty> CreateDynamicProperties(IEnumerable<EditableCustomProperty> editableCustomProperties)
        {
            List<EditableCustomProperty> results = new List<EditableCustomProperty>();

            // Get the layouts for all the custom properties (from request form only, can only have value from one layout because form is filtered by layout)
            string layoutName = GetPropertyLayout(editableCustomProperties);

            // Get the definitions using the layout
            IEnumerable<PropertyDefinition> definitions = GetPropertyDefinitions(layoutName);

            // Get the hostname property
            EditableCustomProperty hostNameProperty = GetHostNameProperty(editableCustomProperties);

            // Add hoestname property manually, because it is required for many other custom properties
            if (hostNameProperty != null)
            {
                // The hostname property is always first in the result, ahead of every
                // definition-driven field.
                results.Add(CreateHostNameProperty(hostNameProperty));
            }

            // Get all the custom properties that are runtime
            IEnumerable<EditableCustomProperty> runtimeProperties = editableCustomProperties.Where(cp => cp.IsRuntime.GetValueOrDefault() && !cp.PropertyName.StartsWith(AdLookup, StringComparison.OrdinalIgnoreCase) && cp != hostNameProperty);

            // Create a dynamic property for each property definition
            foreach (var definition in definitions)
            {
                // Only definitions with a matching runtime property produce a field, and they keep
                // the definition order. Name matching here is case-sensitive.
                EditableCustomProperty runtimeProperty = runtimeProperties.Where((p) => p.PropertyName == definition.PropertyName).FirstOrDefault();
                if (runtimeProperty != null)
                {
                    EditableCustomProperty property = CreateDynamicEditableCustomProperty(definition, runtimeProperty, editableCustomProperties);
                    results.Add(property);
                }
            }

            // Get the list of definition property names and find any custom properties that dont exist in the definitions so we can bind those back to the UI as well
            // This is a base case for when a definition property has been deleted, but a custom property still exists
            var propertyDefinitionNames = definitions.Select(p => p.PropertyName);
            // Runtime properties with no definition are still returned, marked required and shown
            // as plain or password fields. They come after all definition-driven fields.
            var extraRuntimeProperties = runtimeProperties.Where(p => !propertyDefinitionNames.Contains(p.PropertyName));

            foreach (var runtimeProperty in extraRuntimeProperties)
            {
                // Encrypted extras use the password type so their values render masked.
                EditableCustomProperty property = runtimeProperty.IsEncrypted.GetValueOrDefault() ? new PasswordEditableCustomProperty() : new EditableCustomProperty();
                property.CopyProperties(runtimeProperty);
                property.IsRequired = true;
                results.Add(property);
            }

            return results;
        }

        /// <summary>
        /// Filters the PropertyValueList by FilterValue.
        /// </summary>
        /// <param name="dynamicProperties">The list of dynamic properties.</param>
        /// <param name="listPropertyName">The name of the list property to filter.</param>
        /// <param name="filterValue">The value to filter the list with.</param>
        /// <returns>All applicable PropertyValues for given filter value.</returns>
        public virtual IEnumerable<string> FilterPropertyValueList(IEnumerable<EditableCustomProperty> dynamicProperties, string listPropertyName, string filterValue)
        {
            IEnumerable<string> results = null;

            // Only a ListEditableCustomProperty matched by exact name is filtered. Any other match
            // gives an empty list.
            ListEditableCustomProperty property = dynamicProperties != null ? dynamicProperties.FirstOrDefault(p => p.PropertyName == listPropertyName) as ListEditableCustomProperty : null;

            if (property != null)
            {
                // Setting the filter value mutates the shared property instance, and
                // PropertyValueList is read after it. Reversing the two lines would return the
                // list for the previous filter.
                property.ValueExpressionFilterValue = filterValue;
                results = property.PropertyValueList;
            }

            // The method never returns null; an empty list stands in for no match.
            return results ?? new List<string>();
        }

        /// <summary>
        /// Validates the editable custom property.
        /// </summary>
        /// <param name="editableCustomProperty">The editable custom property.</param>
        private static void ValidateEditableCustomProperty(EditableCustomProperty editableCustomProperty)
        {
            if (string.IsNullOrWhiteSpace(editableCustomProperty.PropertyName))
            {
                throw new ServiceValidationException
                {
                    ValidationErrors = new[] { ValidationMessages.NameIsRequired }
                };
            }
        }

        /// <summary>
        /// Create the dynamic editable custom property to populate the full prop sheet.
        /// </summary>
        /// <param name="definition">The <see cref="PropertyDefinition"/> that will help with creating the editable custom propertiy.</param>
        /// <param name="originalProperty">The original <see cref="EditableCustomProperty"/>.</param>
        /// <param name="originalProperties">The list of <see cref="EditableCustomProperty"/>.</param>
        /// <returns>An editable custom property that was dynamically created from definition specified.</returns>
        private static EditableCustomProperty CreateDynamicEditableCustomProperty(PropertyDefinition definition, EditableCustomProperty originalProperty, IEnumerable<EditableCustomProperty> originalProperties)
        {
            EditableCustomProperty property = null;
            // Enum.Parse throws for a control type name that is not in ControlTypeEnum, and it is
            // case-sensitive.
            ControlTypeEnum controlType = (ControlTypeEnum)Enum.Parse(typeof(ControlTypeEnum), definition.ControlTypeName);

            switch (controlType)
            {
                case ControlTypeEnum.CheckBox:
                    property = new BooleanEditableCustomProperty();
                    break;
                case ControlTypeEnum.DateTimeEdit:
                    property = CreateDateTimeEditableCustomProperty(definition);
                    break;
                case ControlTypeEnum.DropDown:
                    property = CreateListEditableCustomProperty(definition, originalProperties, true);
                    break;
                case ControlTypeEnum.DropDownList:
                    property = CreateListEditableCustomProperty(definition, originalProperties, false);
                    break;
                case ControlTypeEnum.Integer:
                    property = CreateIntegerEditableCustomProperty(definition);
                    break;
                case ControlTypeEnum.Label:
                    property = new LabelEditableCustomProperty();
                    break;
                case ControlTypeEnum.Link:
                    property = new LinkEditableCustomProperty();
                    break;
                case ControlTypeEnum.Notes:
                    property = new NotesEditableCustomProperty();
                    break;
                case ControlTypeEnum.Password:
                    property = new PasswordEditableCustomProperty();
                    break;
                case ControlTypeEnum.TextBox:
                // SwitchControl and any unlisted enum value fall back to the plain property type.
                default:
                    property = new EditableCustomProperty();
                    break;
            }

            if (property != null)
            {
                // Values are copied from the runtime property first, and definition metadata then
                // overrides the display name, the required flag and the help text.
                property.CopyProperties(originalProperty);
                property.DisplayPropertyName = definition.DisplayName;
                property.IsRequired = definition.IsRequired;
                property.HelpText = definition.HelpText();

                var regex = definition.RegEx();
                // A regex is applied only when the definition supplies a non-empty one. Otherwise
                // the value copied from the runtime property stays in place.
                if (!string.IsNullOrEmpty(regex))
                {
                    property.RegularExpressionValidation = regex;
                    property.RegularExpressionErrorText = string.Format(CultureInfo.CurrentCulture, ValidationMessages.RegexFieldErrorText, regex);
                }
            }

            return property;
        }

        /// <summary>
        /// Creates the date time editable custom property.
        /// </summary>
        /// <param name="definition">The <see cref="PropertyDefinition"/> that will help with creating the editable custom propertiy.</param>
        /// <returns>An editable custom property, DateTime-type, that was dynamically created from definition specified.</returns>
        private static DateTimeEditableCustomProperty CreateDateTimeEditableCustomProperty(PropertyDefinition definition)
        {
            return new DateTimeEditableCustomProperty { MinValue = definition.MinValue().ToDateTime() };
        }

        /// <summary>
        /// Creates the integer editable custom property.
        /// </summary>
        /// <param name="definition">The <see cref="PropertyDefinition"/> that will help with creating the editable custom propertiy.</param>
        /// <returns>An editable custom property, int-type, that was dynamically created from definition specified.</returns>
        private static IntegerEditableCustomProperty CreateIntegerEditableCustomProperty(PropertyDefinition definition)
        {
            IntegerEditableCustomProperty property = new IntegerEditableCustomProperty();

            int? minValue = definition.MinValue().ToInt();
            int? maxValue = definition.MaxValue().ToInt();
            int interval = definition.Interval().ToInt() ?? 0;

            // A missing minimum becomes int.MinValue.
            minValue = minValue == null ? int.MinValue : minValue.Value;
            // A missing maximum, or one below the minimum, becomes int.MaxValue. For example, min
            // 10 with max 5 gives the range 10 to int.MaxValue.
            maxValue = maxValue == null || (maxValue < minValue) ? int.MaxValue : maxValue.Value;
            // A missing, zero or negative interval becomes 1.
            interval = interval <= 0 ? 1 : interval;

            property.MaxValue = maxValue.GetValueOrDefault();
            property.MinValue = minValue.GetValueOrDefault();
            property.Interval = interval;
            return property;
        }

        /// <summary>
        /// Creates the list editable custom property.
        /// </summary>
        /// <param name="definition">The <see cref="PropertyDefinition"/> that will help with creating the editable custom propertiy.</param>
        /// <param name="originalProperties">The list of original editable custom properties.</param>
        /// <param name="isEditable">If the control is Editable List.</param>
        /// <returns>An ListEditableCustomProperty that was dynamically created from definition specified.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "WellaNor.Web.Common.Services.LoggingService.LogException(System.String,System.Exception)")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "valueExpression")]
        private static ListEditableCustomProperty CreateListEditableCustomProperty(PropertyDefinition definition, IEnumerable<EditableCustomProperty> originalProperties, bool isEditable)
        {
            ListEditableCustomProperty property = new ListEditableCustomProperty { IsEditable = isEditable };
            property.DefinedPropertyValueList = definition.GetPropertyValueList();

            // Value expression should be xml of a List<PropertyValue>
            string valueExpression = definition.GetAttributeValueByType(PropertyAttributeTypeEnum.ValueExpression);
            if (!string.IsNullOrEmpty(valueExpression))
            {
                try
                {
                    // A malformed value expression is logged and skipped, and the list is built
                    // without ValueExpressionList. Only InvalidOperationException is caught here.
                    property.ValueExpressionList = WellaNor.Common.Utils.SerializeUtils.DeserializeEntity<List<PropertyValue>>(valueExpression);
                }
                catch (InvalidOperationException ex)
                {
                    LoggingService.LogException("Error in deserializing valueExpression: ", ex);
                }
            }

            // If there is a related property then we need to get its value from originalProperties.
            // If we find one, set its value and save off the related property name
            string relatedPropertyName = definition.GetAttributeValueByType(PropertyAttributeTypeEnum.Relationship);
            if (!string.IsNullOrEmpty(relatedPropertyName))
            {
                // The filter name is set even when no property with that name exists. In that case
                // the filter value stays unset.
                property.ValueExpressionFilterName = relatedPropertyName;
                EditableCustomProperty originalProperty = originalProperties.FirstOrDefault(p => p.PropertyName == relatedPropertyName);
                if (originalProperty != null)
                {
                    property.ValueExpressionFilterValue = originalProperty.PropertyValue;
                }
            }

            return property;
        }

        /// <summary>
        /// Gets the hostname property if it exists from the list of editable custom properties.
        /// </summary>
        /// <param name="editableCustomProperties">The list of <see cref="EditableCustomProperty"/>.</param>
        /// <returns>The EditableCustomProperty of hostname.</returns>
        private static EditableCustomProperty GetHostNameProperty(IEnumerable<EditableCustomProperty> editableCustomProperties)
        {
            // The match is case-insensitive, so "HostName" and "HOSTNAME" also count. Only the
            // first match is used.
            return editableCustomProperties.FirstOrDefault(p => string.Equals(p.PropertyName, "hostname", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Creates the hostname property.
        /// </summary>
        /// <param name="hostNameProperty">The host name property.</param>
        /// <returns>The <see cref="EditableCustomProperty"/> with hostname property details.</returns>
        private static EditableCustomProperty CreateHostNameProperty(EditableCustomProperty hostNameProperty)
        {
            // A fresh instance is built so that the source property's value is left unchanged when
            // the copy's value is cleared below.
            EditableCustomProperty property = new EditableCustomProperty();
            property.CopyProperties(hostNameProperty);
            property.DisplayPropertyName = CommonLabels.MachineName;
            property.IsRequired = true;

            // NOTE: Javascript regex is to accept valid machine name characters: "^([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]*[a-zA-Z0-9])$" which is enforced on server side.
            property.RegularExpressionValidation = "^([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\\-]*[a-zA-Z0-9])$";
            property.RegularExpressionErrorText = ValidationMessages.HostnameHasInvalidCharacters;

            // Always clear out the value for hostname, since its always provided by user
            property.PropertyValue = string.Empty;
            return property;
        }

        /// <summary>
        /// Gets the property layout name for editable custom properties.
        /// </summary>
        /// <param name="editableCustomProperties">The list of <see cref="EditableCustomProperty"/>.</param>
        /// <returns>The dynamic provider layout name for the specific custom properties.</returns>
        private static string GetPropertyLayout(IEnumerable<EditableCustomProperty> editableCustomProperties)
        {
            return editableCustomProperties.Where(cp => cp.PropertyName.Equals("VirtualMachine.Request.Layout", StringComparison.OrdinalIgnoreCase)).Select(cp => cp.PropertyValue).FirstOrDefault();
        }

        /// <summary>
        /// Gets the property definitions based on the layout sent.
        /// </summary>
        /// <param name="layoutName">The layout name to get the definitions for.</param>
        /// <returns>A list of matching definitions, or if no match is found then all.</returns>
        private IEnumerable<PropertyDefinition> GetPropertyDefinitions(string layoutName)
        {
            IBusinessSession session = this.SessionFactory.CreateSession();

            // If layout name is null/empty, then don't use layout and just get all definitions.
            if (string.IsNullOrEmpty(layoutName))
            {
                // Without a layout, definitions with a value expression come first, ordered by
                // that expression and then by name. The rest follow, ordered by name.
                List<PropertyDefinition> propertyDefinitions = session.GetRepository<PropertyDefinition>().GetAll().ToList();

                propertyDefinitions = propertyDefinitions
                    .OrderBy(
                        p =>
                        {
                            if (p.PropertyAttributes.Where(a => a.PropertyAttributeTypeName == PropertyAttributeTypeEnum.ValueExpression.ToString()).Select(a => a.AttributeValue)
                                .FirstOrDefault() != null)
                            {
                                return 0;
                            }

                            return 1;
                        })
                    .ThenBy(
                        p => p.PropertyAttributes.Where(a => a.PropertyAttributeTypeName == PropertyAttributeTypeEnum.ValueExpression.ToString()).Select(a => a.AttributeValue)
                            .FirstOrDefault())
                    .ThenBy(p => p.PropertyName)
                    .ToList();

                return propertyDefinitions;
            }
            else
            {
                // The expands load control instances together with their definitions, attributes,
                // attribute types and control types in one query.
                // CreateDynamicEditableCustomProperty reads ControlTypeName and the attributes
                // from these.
                ControlLayout layout = session
                    .GetRepository<ControlLayout>()
                    .GetAll()
                    .Expand(cl => cl.ControlInstances.First().PropertyDefinition.PropertyAttributes.First().PropertyAttributeType)
                    .Expand(cl => cl.ControlInstances.First().PropertyDefinition.ControlType)
                    .Filter(cl => cl.LayoutName == layoutName)
                    .FirstOrDefault();

                if (layout != null)
                {
                    // Control instances follow OrderIndex, with the property name breaking ties.
                    List<ControlInstance> controlInstances = layout.ControlInstances.OrderBy(ci => ci.OrderIndex).ThenBy(ci => ci.PropertyDefinition.PropertyName).ToList();
                    return controlInstances.Select(ci => ci.PropertyDefinition).ToList();
                }
                else
                {
                    // An unknown layout name is a validation error rather than a fallback to all
                    // definitions.
                    throw new ServiceValidationException { ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.UnableToLoadLayout, layoutName) } };
                }
            }
        }
    }
}
