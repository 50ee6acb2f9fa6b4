using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.Services.Client;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.EvteToModel;

namespace WellaNor.EvteToModel
{
    /// <summary>
    /// An abstract class that represents a common contract to be followed by every class that support a device reconfiguration
    /// </summary>    
    public abstract class ReconfigureDevice
    {
        #region Data Members

        /// <summary>
        /// Holds the ManagementModel Context.
        /// </summary>
        private ManagementModelEntities ctx;

        /// <summary>
        /// Holds the Virtual machine entity.
        /// </summary>
        private EvteToModelEntities evtetoCtx;

        #endregion

        #region Public and Internal Properties

        /// <summary>
        /// Gets the virtual machine.
        /// </summary>
        /// <value>
        /// Specifies the virtual machine.
        /// </value>
        /// <exception cref="PropertyNotFoundException"/>
        internal abstract VirtualMachine VirtualMachine { get; }

        /// <summary>
        /// Gets the reconfigure request.
        /// </summary>
        /// <value>
        /// Reconfigure request content.
        /// </value>
        internal abstract ReconfigureRequest ReconfigureRequest { get; }

        /// <summary>
        /// Representation of Management model data context.
        /// </summary>
        internal ManagementModelEntities Ctx
        {
            get
            {
                // The context is created on first use and reused afterward, so every change made
                // through it stays pending until it is saved, and instances are not meant to share
                // it across threads.
                if (ctx == null)
                {
                    ctx = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                }

                return ctx;
            }
        }

        /// <summary>
        /// Gets VirtualMachine model data context.
        /// </summary>
        internal EvteToModelEntities EvteToCtx
        {
            get
            {
                if (evtetoCtx == null)
                {
                    evtetoCtx = ModelContextFactory.CreateModelContext<EvteToModelEntities>();
                }

                return evtetoCtx;
            }

            set { evtetoCtx = value; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ReconfigureDevice"/> class.
        /// </summary>
        public ReconfigureDevice(EvteToModelEntities datacontext)
        {
            // A null argument is allowed, and the EvteToCtx getter then creates a context on first
            // use.
            this.evtetoCtx = datacontext;
        }

        #endregion
        #region Public and Protected Methods

        /// <summary>
        /// Validates if device configuration can be performed.
        /// </summary>
        /// <returns>
        /// True if ready to configure.
        /// </returns>
        /// <exception cref="ValidationException"/>
        public abstract bool Validate();

        /// <summary>
        /// Commits pending changes.
        /// </summary>
        /// <param name="success">
        /// Commits if true; else not committed.
        /// </param>
        public abstract void Commit(bool success);

        /// <summary>
        /// Gets device unique key which is used to build device property name
        /// </summary>
        /// <param name="machineProperties">List of device properties.</param>
        /// <param name="devicePropertyFix">Device prefix key.</param>
        /// <param name="uniquePropertySuffix">The device unique name.</param>
        /// <param name="value">The device property value.</param>
        /// <returns>A key in between 0 - 99.</returns>
        public static int GetIndex(IEnumerable<VirtualMachineProperty> machineProperties, string devicePropertyFix, string uniquePropertySuffix, string value)
        {
            int index = 0;

            try
            {
                // devicePropertyFix is a regular expression, not a literal prefix, and may match
                // anywhere in the name. The value is compared with ordinal, case-sensitive
                // equality. When several properties match, the first one in the enumeration wins.
                VirtualMachineProperty property = machineProperties.Where(
                    vmp => Regex.IsMatch(vmp.PropertyName, devicePropertyFix, RegexOptions.IgnoreCase | RegexOptions.Singleline) &&
                    vmp.PropertyName.EndsWith(uniquePropertySuffix,
                    StringComparison.OrdinalIgnoreCase) && vmp.PropertyValue == value).FirstOrDefault();

                if (property != null)
                {
                    // Only the first run of one or two digits in the name counts, so a prefix that
                    // contains digits itself would yield the wrong index, and a third digit is
                    // left out of the number.
                    Match devicePropertyKeyName = Regex.Match(property.PropertyName, @"\d{1,2}");
                    if (devicePropertyKeyName.Success)
                    {
                        index = int.Parse(devicePropertyKeyName.Value, CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            
            // Zero comes back both when no property matches and when the matched name holds no
            // digits, so callers cannot tell these cases apart from a real index of 0.
            return index;
        }

        /// <summary>
        /// Returns device key appeared on a device property
        /// </summary>
        /// <param name="propertyName">Property name from where the key to get.</param>
        /// <returns>Returns the device unique key number</returns>
        protected static int GetDeviceKeyFromPropertyName(string propertyName)
        {
            int uniqueKey = 0;
            // As in GetIndex, a name without digits gives 0, and only the first one- or two-digit
            // run is read.
            Match devicePropertyKeyName = Regex.Match(propertyName, @"\d{1,2}");
            if (devicePropertyKeyName.Success)
            {
                uniqueKey = int.Parse(devicePropertyKeyName.Value, CultureInfo.InvariantCulture);
            }

            return uniqueKey;
        }

        /// <summary>
        /// Set the machine property if the value is not empty
        /// </summary>
        /// <param name="name">Property name to set</param>
        /// <param name="value">The property value to set</param>
        protected void SetPropertyIfNotNull(string name, string value)
        {
            // Only null skips the write; an empty string is still stored.
            if (value == null)
            {
                return;
            }

            // Property names are matched exactly here, unlike the case-insensitive matching in
            // GetIndex and GetNextIndex, so a name differing only in case adds a second property.
            VirtualMachineProperty vmp = Ctx.VirtualMachineProperties.Where(p => p.VirtualMachine.VirtualMachineID == this.VirtualMachine.VirtualMachineID && p.PropertyName == name).FirstOrDefault();
            
            if (vmp != null)
            {
                vmp.PropertyValue = value;
                Ctx.UpdateObject(vmp);
            }
            else
            {
                // A new property needs both the entity add and the link to its machine so the data
                // service saves the relationship, and it is also added to the local collection so
                // later reads of VirtualMachine see it before a reload.
                VirtualMachineProperty newVmp = new VirtualMachineProperty { PropertyName = name, PropertyValue = value };
                Ctx.AddToVirtualMachineProperties(newVmp);
                Ctx.SetLink(newVmp, p => p.VirtualMachine, VirtualMachine);
                VirtualMachine.VirtualMachineProperties.Add(newVmp);
            }
        }

        /// <summary>
        /// Gets the next available index for the specified device.
        /// </summary>
        /// <param name="devicePropertyPrefix">The prefix of the device property names.</param>
        /// <param name="uniquePropertySuffix">The suffix name of the device property</param>
        /// <returns>The next available index for the device.</returns>
        protected int GetNextIndex(string devicePropertyPrefix, string uniquePropertySuffix)
        {
            // With no matching device properties the maximum stays 0 and the result is 1, so
            // numbering starts at 1. The result is one past the highest index present, not the
            // lowest gap, so after deleting index 2 from 1, 2, 3 the next index is 4.
            int maxIndex = 0;

            try
            {
                // Query all of the device properties for the vm
                List<VirtualMachineProperty> vmVhds = Ctx.VirtualMachineProperties.Where(vmp => vmp.VirtualMachine.VirtualMachineID == VirtualMachine.VirtualMachineID).ToList();
                
                // Isolate the current device property by the specified name
                List<VirtualMachineProperty> vmcontrollers = vmVhds.Where(vmp =>
                    Regex.IsMatch(vmp.PropertyName, devicePropertyPrefix, RegexOptions.IgnoreCase | RegexOptions.Singleline) &&
                                                        vmp.PropertyName.EndsWith(uniquePropertySuffix, StringComparison.OrdinalIgnoreCase)).ToList();

                // Find the max index for the current device type
                vmcontrollers.ForEach(prop =>
                {
                    // Names that match the prefix and suffix but hold no digits count as zero and
                    // do not raise the maximum.
                    Match propIndexMatch = Regex.Match(prop.PropertyName, @"\d{1,2}");
                    if (propIndexMatch.Success)
                    {
                        int propIndex = int.Parse(propIndexMatch.Value, CultureInfo.InvariantCulture);
                        if (propIndex > maxIndex)
                            maxIndex = propIndex;
                    }
                });
            }
            catch (Exception)
            {
                throw;
            }
            
            // Add one so that we're using the next available index
            return maxIndex + 1;
        }

        /// <summary>
        /// Get the index of the specific item
        /// </summary>
        /// <param name="existingIndices">Original list of SCSI id and controller id with their indexes</param>
        /// <returns>A reconciled list of SCSI indexes</returns>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        protected Dictionary<string, int> GetReconciledIndices(Dictionary<string, int> existingIndices)
        {
            // Hold a var for the "predicted" order
            int order = 0;

            // Hold a var to waypoint the order
            int lastOrder = 0;

            // Create a dictionary for the predicted order
            Dictionary<string, int> reconciledList = new Dictionary<string, int>();

            // Iterate over the dictionary entries and "fix" the order.
            existingIndices.ToList().ForEach(action =>
            {
                int newOrder = action.Value;

                // Runs of equal non-zero values share one rank, and each new non-zero value starts
                // the next rank, so values 3, 3, 7, 2 become 1, 1, 2, 3. A value of zero or less
                // keeps the current rank instead of opening one, so a leading 0 maps to 0. Ranks
                // follow the dictionary's enumeration order, not sorted values, so equal values
                // that are not adjacent get different ranks.
                if ((lastOrder != newOrder) && (newOrder > 0))
                {
                    lastOrder = action.Value;
                    order++;
                }

                // Add the "predicted" order to the dictionary of reconciled indexes.
                reconciledList.Add(action.Key, order);
            });

            // Return the predicted ordering to be used in the ReconfigureDevice
            return reconciledList;
        }

        #endregion
    }
}
