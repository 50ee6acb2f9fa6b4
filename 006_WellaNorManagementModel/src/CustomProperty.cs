using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WellaNor.ManagementModel
{
    /// <summary>
    /// A named custom property. The property entities of profiles, templates, groups, reservations,
    /// hosts, endpoints and machines derive from it, so their properties can be merged in one list;
    /// a plain instance carries a property that belongs to no entity.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class CustomProperty
    {
        /// <summary>
        /// The properties a merge takes.
        /// </summary>
        public enum PropertyType
        {
            /// <summary>Every property.</summary>
            AllProperties,

            /// <summary>The properties a build profile contributes: all but the internal "__" ones.</summary>
            Profile,
        }

        private const string InternalPropertyPrefix = "__";

        public virtual string PropertyName { get; set; }

        public virtual string PropertyValue { get; set; }

        public virtual bool IsHidden { get; set; }

        public virtual bool IsRuntime { get; set; }

        public virtual bool IsEncrypted { get; set; }

        public bool IsPropertyOfType(PropertyType propertyType)
        {
            switch (propertyType)
            {
                case PropertyType.Profile:
                    return this.PropertyName != null && !this.PropertyName.StartsWith(InternalPropertyPrefix, StringComparison.Ordinal);
                default:
                    return true;
            }
        }

        /// <summary>
        /// The ids listed in a property value such as that of "__buildprofile_order" (comma
        /// separated Guids), in their order; none for a missing property or an empty value.
        /// </summary>
        public static List<Guid> GetGuidList(CustomProperty property)
        {
            var ids = new List<Guid>();
            if (property == null || string.IsNullOrEmpty(property.PropertyValue))
            {
                return ids;
            }

            foreach (var part in property.PropertyValue.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Guid id;
                if (Guid.TryParse(part.Trim(), out id))
                {
                    ids.Add(id);
                }
            }

            return ids;
        }

        /// <summary>
        /// Merges the properties of the given type from source into target: one whose name (in any
        /// letter case) is already there replaces that entry in place, the others are appended.
        /// So the list merged last wins.
        /// </summary>
        public static void MergeProperties(List<CustomProperty> target, List<CustomProperty> source, PropertyType propertyType)
        {
            foreach (var property in source.Where(p => p != null && p.IsPropertyOfType(propertyType)))
            {
                int index = target.FindIndex(p => string.Equals(p.PropertyName, property.PropertyName, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                {
                    target[index] = property;
                }
                else
                {
                    target.Add(property);
                }
            }
        }
    }
}
