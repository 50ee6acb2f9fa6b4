/*
 * Request to create machines from a template for a group, with requesting user, owner, reason,
 * name/value property lists and allocation constraints. GetAllocationConstraintsAsList builds the
 * constraint item list from a dictionary, and GetPropertyValue reads one entry of Properties.
 */
namespace WellaNor.ManagementModel.Common.Requests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WellaNor.ManagementModel.Common.Shim;

    public class MachineRequest
    {
        public Guid TemplateId { get; set; }

        public Guid GroupId { get; set; }

        public String RequestingUser { get; set; }

        public String Owner { get; set; }

        public String Reason { get; set; }

        public List<NameValue> Properties { get; set; }

        public List<NameValue> RequestInputProperties { get; set; }

        public List<AllocationConstraintItem> AllocationConstraints { get; set; }

        /// <summary>
        /// Uses the appropriate list of strings for the allocation constraints
        /// </summary>
        /// <param name="allocConstraintsDictionary">
        /// The allocation constraints dictionary.
        /// </param>
        /// <returns>
        /// The list of allocation constraints.
        /// </returns>
        public static List<AllocationConstraintItem> GetAllocationConstraintsAsList(IDictionary<string, string> allocConstraintsDictionary)
        {
            // Null input gives null, but an empty dictionary gives an empty list, unlike
            // AllocateRequest's reverse method, which returns null for no items.
            List<AllocationConstraintItem> list = null;

            if (allocConstraintsDictionary != null)
            {
                list = new List<AllocationConstraintItem>(allocConstraintsDictionary.Count);
                foreach (string key in allocConstraintsDictionary.Keys)
                {
                    // Adds one item per key in the dictionary's enumeration order; {"a":"1"}
                    // becomes a single item with Key "a" and Value "1".
                    list.Add(new AllocationConstraintItem() { Key = key, Value = allocConstraintsDictionary[key] });
                }
            }

            return list;
        }

        public string GetPropertyValue(string propertyName)
        {
            // Compares names with ordinal, case-sensitive string.Equals and returns the first
            // match's Value, or null when none match; Properties must be non-null because Where
            // throws on null.
            var property = Properties.Where(p=>p.Name.Equals(propertyName)).FirstOrDefault();

            return property == null ? null : property.Value;
        }

        public class AllocationConstraintItem
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }
    }
}
