using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// A list of management objects that can be searched by name or identity.
    /// </summary>
    public class ManagementObjectCollection<T> : Collection<T> where T : BaseManagementAgentObject
    {
        public ManagementObjectCollection()
        {
        }

        public ManagementObjectCollection(IList<T> items) : base(items)
        {
        }

        /// <summary>
        /// Throws ArgumentException naming the item when no item has that name.
        /// </summary>
        public T GetItemByName(string name)
        {
            var item = this.FirstOrDefault(i => i.Name == name);
            if (item == null)
            {
                throw new ArgumentException(string.Format("No item named '{0}' was found.", name), "name");
            }
            return item;
        }

        /// <summary>
        /// Throws ArgumentException naming the identity when no item has it.
        /// </summary>
        public T GetItemByIdentity(string identity)
        {
            var item = this.FirstOrDefault(i => i.Identity == identity);
            if (item == null)
            {
                throw new ArgumentException(string.Format("No item with identity '{0}' was found.", identity), "identity");
            }
            return item;
        }

        public bool ContainsItemWithIdentity(string identity)
        {
            return this.Any(i => i.Identity == identity);
        }
    }
}
