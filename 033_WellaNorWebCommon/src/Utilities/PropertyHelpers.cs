using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Common.Shim;

namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// Helpers that maintain custom property lists and filter them for runtime use, display and
    /// serialization.
    /// </summary>
    public static class PropertyHelpers
    {
        
        /// <summary>
        /// Adds a custom property to the list, or updates the existing property with the same name.
        /// </summary>
        /// <param name="properties">Custom properties to add</param>
        /// <param name="name">Property name</param>
        /// <param name="value">Property value</param>
        /// <param name="isHidden">Determines if the property is hidden or visible to the user</param>
        /// <param name="isRunTime">Indicates if the property is a runtime property</param>
        /// <param name="isEncrypted">Indicates if the property is encrypted or not</param>
        /// <param name="allowDuplicates">
        /// For most instances of adding a property, we don't want to have a property listed twice.
        /// This Boolean determines if we want to do a check for duplications before adding the property to the list
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "RunTime")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static void AddProperty(this List<CustomProperty> properties, string name, string value, bool isHidden = false,
                                       bool isRunTime = false, bool isEncrypted = false, bool allowDuplicates = false)
        {
            // Name matching is exact and case-sensitive; only the first match is updated.
            var existingPropery = properties.Find(ep => (ep.PropertyName == name));
            // With allowDuplicates set, a second entry with the same name is appended and the
            // existing one is left as it was.
            if ((null == existingPropery) || (allowDuplicates))
            {
                properties.Add(new CustomProperty
                                {
                                    PropertyName = name,
                                    PropertyValue = value,
                                    IsHidden = isHidden,
                                    IsRuntime = isRunTime,
                                    IsEncrypted = isEncrypted
                                });
            }
            else
            {
                existingPropery.PropertyValue = value;
                existingPropery.IsHidden = isHidden;
                existingPropery.IsRuntime = isRunTime;
                existingPropery.IsEncrypted = isEncrypted;
            }
        }

        /// <summary>
        /// Sizing, lease and placement values that the request page sets itself, so they are kept
        /// off the generic property display.
        /// </summary>
        private static string[] propertiesToHideFromRequest = new[]
                                  {
                                      "VirtualMachine.LeaseDays", "VirtualMachine.Memory.Size", "VirtualMachine.Disk0.Size", "VirtualMachine.CPU.Count", "Vrm.DataCenter.Location", "hostname", "MaximumProvisionedMachines"
                                  };


        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<CustomProperty> ToRuntimePropertiesList(this List<CustomProperty> properties)
        {
            if (null == properties)
            {
                return new List<CustomProperty>();
            }

            // A null list gives an empty list, so callers can enumerate without checks.
            return properties.Where(ep => ep.IsRuntime == true).ToList();
        }

        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.StartsWith(System.String)")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<CustomProperty> ToDisplayPropertiesList(this List<CustomProperty> properties, bool hideDiskProperties)
        {
            if (null == properties)
            {
                return new List<CustomProperty>();
            }

            // Drops names starting with "__", properties with null values, runtime properties and
            // the names listed above. A property with a null name would throw in StartsWith.
            var displayProperties = properties.Where(ep => (false == ep.PropertyName.StartsWith("__")) &&
                                                           (null != ep.PropertyValue) &&
                                                           (ep.IsRuntime == false) &&
                                                           !propertiesToHideFromRequest.Contains(ep.PropertyName));
            if (hideDiskProperties)
            {
                // Matches every "VirtualMachine.Disk" name, not only Disk0, and ignores case.
                displayProperties = displayProperties.Where(p => !p.PropertyName.StartsWith("VirtualMachine.Disk", StringComparison.OrdinalIgnoreCase)).ToList();
            }

            return displayProperties.ToList();
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static Collection<NameValue> ToNameValueList(this List<CustomProperty> properties)
        {
            // convert names in Shim.CustomProperty (from Custom Properties for template) to Serialized values
            var machineProperties = new Collection<NameValue>();
            // Entries are copied field by field in list order; a null list throws here, unlike the
            // two filters above.
            properties.ForEach(ep => machineProperties.Add(new NameValue
                                                            {
                                                                Name = ep.PropertyName,
                                                                Value = ep.PropertyValue,
                                                                IsEncrypted = ep.IsEncrypted,
                                                                IsHidden = ep.IsHidden,
                                                                IsRuntime = ep.IsRuntime
                                                            }));
            return machineProperties;
        }
    }
}
