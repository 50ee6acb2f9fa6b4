namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Reads one named custom property from the property list of a management endpoint, a machine
    /// or a blueprint.
    /// </summary>
    public static class PropertyHelper
    {
        /// <summary>
        /// The value of the property with the given name (case ignored; the first one wins), or null
        /// when the list is null or has no such property.
        /// </summary>
        public static string GetProperty(IEnumerable<ManagementEndpointProperty> properties, string name)
        {
            return GetProperty(properties, p => p.Name, p => p.Value, name);
        }

        public static string GetProperty(IEnumerable<VirtualMachineProperty> properties, string name)
        {
            return GetProperty(properties, p => p.PropertyName, p => p.PropertyValue, name);
        }

        public static string GetProperty(IEnumerable<VirtualMachineTemplateProperty> properties, string name)
        {
            return GetProperty(properties, p => p.PropertyName, p => p.PropertyValue, name);
        }

        private static string GetProperty<T>(IEnumerable<T> properties, Func<T, string> nameOf, Func<T, string> valueOf, string name)
        {
            if (properties == null)
            {
                return null;
            }

            var property = properties.FirstOrDefault(p => string.Equals(nameOf(p), name, StringComparison.OrdinalIgnoreCase));
            return property == null ? null : valueOf(property);
        }
    }
}
