using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WellaNor.Web.Common.Refactoring.Models
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public static class CustomPropertyMapper
    {
        /// <summary>
        /// Caches the mapped property descriptors per runtime type so reflection over attributes
        /// runs once per type.
        /// </summary>
        private static Hashtable mapCache = new Hashtable();
        private static object cacheLock = new object();

        /// <summary>
        /// Copies custom property values onto mapped typed properties and removes each consumed
        /// entry from the list, so what remains afterwards is only unmapped properties.
        /// </summary>
        public static void Hydrate(object item)
        {
            // expect items to have properties
            IList<CustomPropertyInputModel> customProperties
                = item.GetType().GetProperty("Properties").GetValue(item, null) as IList<CustomPropertyInputModel>;
            foreach (var mappedProperty in GetMappedProperties(item))
            {
                // Single() requires exactly one mapping attribute, which AllowMultiple = false on
                // the attribute guarantees.
                var customPropertyMappingAttribute = mappedProperty.Attributes.OfType<CustomPropertyMappingAttribute>().Single();
                var customPropertyName = customPropertyMappingAttribute.CustomPropertyName;
                if (customProperties != null)
                {
                    var customProperty = customProperties.FirstOrDefault(p => p.Name == customPropertyName);
                    if (customProperty == null)
                    {
                        // if custom properties exist but one does not for this,
                        // this was a saved object that was a premium and is 
                        // available in express
                        SetValueToDefault(item, mappedProperty);
                    }
                    else
                    {
                        // native properties are serialized as capital string, such as 'TRUE'
                        // so caution must be used when serializing native strings.
                        mappedProperty.SetValue(item, mappedProperty.Converter.ConvertFromInvariantString(customProperty.Value));
                        // Removing the entry means calling Hydrate twice on the same item resets
                        // the properties to defaults on the second pass.
                        customProperties.Remove(customProperty); 
                    }
                }
                else
                {
                    // if none exist, save memory space by just
                    // setting values to default.
                    SetValueToDefault(item, mappedProperty);
                }
            }
        }

        /// <summary>
        /// Writes non-null typed values back into the Properties list, updating entries with
        /// matching names or appending new ones; null values leave any existing entry untouched.
        /// </summary>
        public static void Dehydrate(object item)
        {
            // expect items to have properties
            IList<CustomPropertyInputModel> customProperties
                = item.GetType().GetProperty("Properties").GetValue(item, null) as IList<CustomPropertyInputModel>;
            foreach (var mappedProperty in GetMappedProperties(item))
            {
                var customPropertyMappingAttribute = mappedProperty.Attributes.OfType<CustomPropertyMappingAttribute>().Single();
                var customPropertyName = customPropertyMappingAttribute.CustomPropertyName;
                // native properties are serialized as capital strings, such as 'TRUE',
                // so caution needs to be used when serializing as strings.
                var value = mappedProperty.GetValue(item);
                if (value != null)
                {
                    // Unlike Hydrate, this assumes the Properties list is non-null and throws
                    // otherwise.
                    var customProperty = customProperties.FirstOrDefault(p => p.Name == customPropertyName);
                    if (customProperty == null)
                    {
                        customProperty = new CustomPropertyInputModel() { Name = customPropertyName };
                        customProperties.Add(customProperty);
                    }
                    // ToString() uses the current culture, while Hydrate parses with the invariant
                    // culture, so culture-sensitive types may not round-trip.
                    customProperty.Value = value.ToString();
                }
            }
        }

        private static IEnumerable<PropertyDescriptor> GetMappedProperties(object item)
        {
            // Reads happen outside the lock; the second lookup inside the lock stops two threads
            // from both adding the same type, which Hashtable.Add would reject.
            var mappedProperties = mapCache[item.GetType()] as IEnumerable<PropertyDescriptor>;
            if (mappedProperties == null)
            {
                lock (cacheLock)
                {
                    mappedProperties = mapCache[item.GetType()] as IEnumerable<PropertyDescriptor>;
                    if (mappedProperties == null)
                    {
                        // The Where is deferred, so the cached sequence filters attributes again
                        // each time it is enumerated.
                        mappedProperties = TypeDescriptor.GetProperties(item).OfType<PropertyDescriptor>().Where(
                        prop => prop.Attributes.OfType<CustomPropertyMappingAttribute>().Any());
                        mapCache.Add(item.GetType(), mappedProperties);
                    }
                }
            }
            return mappedProperties;
        }

        private static void SetValueToDefault(object item, PropertyDescriptor propertyDescriptor)
        {
            Type type = propertyDescriptor.PropertyType;
            // Only non-nullable value types get their default value; nullable types and reference types get null.
            if (type.IsValueType && Nullable.GetUnderlyingType(type) is Type == false)
            {
                // The default value is created for the property's own type, so the setter
                // receives a value of the type it expects.
                propertyDescriptor.SetValue(item, Activator.CreateInstance(type));
            }
            else
            {
                propertyDescriptor.SetValue(item, null);
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class CustomPropertyMappingAttribute : Attribute
    {
        private readonly string customPropertyName;

        /// <summary>
        /// Constructs a new instance of the <see cref="CustomPropertyMappingAttribute"/> taking the property name of the property that
        /// should be used to dehydrate the custom property.
        /// </summary>
        /// <param name="customPropertyName">The name of the custom property that maps to the native property.</param>
        public CustomPropertyMappingAttribute(string customPropertyName)
        {
            this.customPropertyName = customPropertyName;
        }

        /// <summary>
        /// Gets the name of the custom property that maps to the native property.
        /// </summary>
        public string CustomPropertyName
        {
            get
            {
                return customPropertyName;
            }
        }
    }
}
