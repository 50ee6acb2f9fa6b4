using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WellaNor.ManagementModel;

namespace WellaNor.EvteToModel
{
    /// <summary>
    /// Helper class to the manipulation of WellaNor Custom Properties. 
    /// </summary>
    public static class PropertyHelpers
    {
        /// <summary>
        /// Removes properties that match the specified regex from virtual machine properties.
        /// </summary>
        /// <param name="virtualMachine">The virtual machine whose properties to remove from. </param>
        /// <param name="ctx">The system context from which the virtual machine properties will be removed.</param>
        /// <param name="propertyNameRegex">The matching criteria on the properties.</param>
        public static void RemovePropertiesByName(VirtualMachine virtualMachine, ManagementModelEntities ctx,
                                           Regex propertyNameRegex)
        {
            // The matches are copied into a separate list first, so removing them from
            // VirtualMachineProperties inside the loop does not alter the sequence being
            // enumerated.
            List<VirtualMachineProperty> virtualMachinePropertiesToRemove =
                virtualMachine.VirtualMachineProperties.ToList().Where(vmp => propertyNameRegex.IsMatch(vmp.PropertyName)).
                    ToList();

            foreach (VirtualMachineProperty t in virtualMachinePropertiesToRemove)
            {
                // Each property is detached from the machine's collection and marked for deletion.
                // The deletes go out in one SaveChanges after the loop, which runs even when
                // nothing matched.
                virtualMachine.VirtualMachineProperties.Remove(t);
                ctx.DeleteObject(t);
            }
            ctx.SaveChanges();
        }

        /// <summary>
        /// Filters the properties of the virtual machine and returns a list of properties that match the specified regex.
        /// </summary>
        /// <param name="virtualMachine">The virtual machine from which to fetch the properties list.</param>
        /// <param name="ctx">The managment system context from which the virtual machine properties will be retrieved.</param>
        /// <param name="propertyNameRegex">The matching criteria on the properties.</param>
        /// <returns>List of virtual machine properties</returns>
        public static List<VirtualMachineProperty> FilterPropertiesByName(VirtualMachine virtualMachine,
                                                                          ManagementModelEntities ctx,
                                                                          Regex propertyNameRegex)
        {
            // The returned list is a copy, so later changes to VirtualMachineProperties do not
            // show up in it.
            return virtualMachine.VirtualMachineProperties.ToList().Where(vmp => propertyNameRegex.IsMatch(vmp.PropertyName)).
                    ToList();
        }

        /// <summary>
        /// Retrieves the value of a property given the property name.
        /// </summary>
        /// <param name="properties">The property list from which to retrieve the property value.</param>
        /// <param name="propertyname">the name of the property of interest.</param>
        /// <returns>The value of the property name, if found; otherwise, it returns the string empty.</returns>
        public static string RetrievePropertyValueByName(IEnumerable<CustomProperty> properties, string propertyname)
        {
            // Names compare case-insensitively; if several differ only by case, the first one in
            // sequence wins.
            CustomProperty property =
                properties.Where(p => p.PropertyName.Equals(propertyname, System.StringComparison.OrdinalIgnoreCase)).
                    FirstOrDefault();
            // A missing property and one whose value is empty both yield string.Empty.
            return property != null ? property.PropertyValue : string.Empty;
        }

        /// <summary>
        /// Sets a global property if not null.
        /// </summary>
        /// <param name="mgmtCtxt">The management context to use.</param>
        /// <param name="virtualMachine">The virtual machine to which the property should be set.</param>
        /// <param name="name">The unique property to set.</param>
        /// <param name="value">The value of the property.</param>
        public static void SetPropertyIfNotNull(ManagementModelEntities mgmtCtxt, VirtualMachine virtualMachine,
                                                string name, string value)
        {
            SetPropertyIfNotNull(mgmtCtxt, virtualMachine, name, value, false, false, false);
        }

        /// <summary>
        /// Sets a global property  if not null.
        /// </summary>
        /// <param name="mgmtCtxt">The management context to use.</param>
        /// <param name="virtualMachine">The virtual machine to which the property should be set.</param>
        /// <param name="name">The unique property to set.</param>
        /// <param name="value">The value of the property.</param>
        /// <param name="isHidden">if set to <c>true</c> [is hidden].</param>
        /// <param name="isRuntime">if set to <c>true</c> [is runtime].</param>
        /// <param name="isEncrypted">if set to <c>true</c> [is encrypted].</param>
        public static void SetPropertyIfNotNull(ManagementModelEntities mgmtCtxt, VirtualMachine virtualMachine,
                                                string name, string value, bool isHidden, bool isRuntime,
                                                bool isEncrypted)
        {
            // Null means leave the property untouched; an empty string is still written.
            if (value == null)
            {
                return;
            }
            var machineProperty =
                virtualMachine.VirtualMachineProperties.Where(
                    vmp => vmp.PropertyName.Equals(name, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            // For an existing property only the value changes; isHidden, isRuntime and isEncrypted
            // take effect only when a new property is created.
            if (machineProperty != null)
            {
                machineProperty.PropertyValue = value;
                mgmtCtxt.UpdateObject(machineProperty);
            }
            else
            {
                machineProperty = new VirtualMachineProperty
                                      {
                                          IsEncrypted = isEncrypted,
                                          IsHidden = isHidden,
                                          IsRuntime = isRuntime,
                                          PropertyName = name,
                                          PropertyValue = value
                                      };
                // The new property is registered with the context and linked to its machine so the
                // relationship is stored. It is also added to the local collection so a later
                // lookup on the same object finds it instead of adding a duplicate.
                mgmtCtxt.AddToVirtualMachineProperties(machineProperty);
                mgmtCtxt.SetLink<VirtualMachineProperty>(machineProperty, p => p.VirtualMachine, virtualMachine);
                virtualMachine.VirtualMachineProperties.Add(machineProperty);
            }

            // Every call saves at once, so setting several properties costs one round trip each.
            mgmtCtxt.SaveChanges();
        }

        /// <summary>
        /// Gets the device key from the propertyName based on a regex match.
        /// </summary>
        /// <param name="propertyName">A valid PropertyName possibly containing the device identifier.</param>
        /// <returns>The device key, if found; otherwise, zero is returned.</returns>
        public static int GetDeviceKeyFromPropertyName(string propertyName)
        {
            int index = 0;
            // The first run of one or two digits anywhere in the name is the key:
            // "VirtualMachine.Disk12.Size" gives 12 and "Disk123" also gives 12. A name without
            // digits gives 0, which cannot be told apart from device 0.
            Match indexMatch = Regex.Match(propertyName, "\\d{1,2}");
            if (indexMatch.Success)
            {
                index = int.Parse(indexMatch.Value, CultureInfo.InvariantCulture);
            }
            return index;
        }
    }
}
