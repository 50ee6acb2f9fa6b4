namespace EvteTo.RaldaVik.Management.Agent.Configuration
{
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A strongly typed collection of <see cref="ManagementEndpointConfigurationElement"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    [ConfigurationCollection(typeof(ManagementEndpointConfigurationElement), AddItemName = "endpoint", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ManagementEndpointConfigurationElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// The collection declares no attributes of its own; only the child endpoint elements carry
        /// data.
        /// </summary>
        private static ConfigurationPropertyCollection properties = new ConfigurationPropertyCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementEndpointConfigurationElementCollection"/> class.
        /// </summary>
        public ManagementEndpointConfigurationElementCollection()
        {
        }

        /// <summary>
        /// Gets the collection type.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap means the file uses plain repeated <endpoint> elements, with no add,
                // remove or clear directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        /// <summary>
        /// Gets the name of elements in the collection.
        /// </summary>
        protected override string ElementName
        {
            // This must match the AddItemName "endpoint" in the class attribute, or the file's
            // elements will not be recognised.
            get { return "endpoint"; }
        }

        /// <summary>
        /// Gets the properties available in the collection.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Gets a management endpoint object at a given index.
        /// </summary>
        /// <param name="index">The index for accessing the management endpoint object.</param>
        /// <returns>The <see cref="ManagementEndpointConfigurationElement"/> at the index.</returns>
        public ManagementEndpointConfigurationElement this[int index]
        {
            get
            {
                return (ManagementEndpointConfigurationElement)base.BaseGet(index);
            }

            set
            {
                // The slot is emptied first so that the insert at the same index replaces the
                // element instead of shifting the others. An index beyond the end is left to the
                // base class.
                if (base.BaseGet(index) != null)
                {
                    base.BaseRemoveAt(index);
                }

                // Adding by index still applies the address key, so an address that duplicates
                // another entry is handled by the base collection's rules.
                base.BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Adds a <see cref="ManagementEndpointConfigurationElement"/> to the collection.
        /// </summary>
        /// <param name="element">The element to add.</param>
        public void Add(ManagementEndpointConfigurationElement element)
        {
            // Since address is the key, adding a second element with an existing address is
            // resolved by the base class; this list is never a plain append.
            base.BaseAdd(element);
        }

        /// <summary>
        /// Clears the <see cref="ManagementEndpointConfigurationElement"/> from the collection.
        /// </summary>
        public void Clear()
        {
            base.BaseClear();
        }

        /// <summary>
        /// Removes a <see cref="ManagementEndpointConfigurationElement"/> from the collection.
        /// </summary>
        /// <param name="element">The element to remove.</param>
        public void Remove(ManagementEndpointConfigurationElement element)
        {
            // Removal is by key, so any element with the same address is removed, even if it is a
            // different instance.
            base.BaseRemove(this.GetElementKey(element));
        }

        /// <summary>
        /// Removes a <see cref="ManagementEndpointConfigurationElement"/> from the collection at a specified index.
        /// </summary>
        /// <param name="index">The index at which the element will be removed.</param>
        public void RemoveAt(int index)
        {
            base.BaseRemoveAt(index);
        }

        /// <summary>
        /// Removes a <see cref="ManagementEndpointConfigurationElement"/> from the collection at a specified name.
        /// </summary>
        /// <param name="name">The name at which the element will be removed.</param>
        public void Remove(string name)
        {
            base.BaseRemove(name);
        }

        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </summary>
        /// <returns>
        /// A newly created <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ManagementEndpointConfigurationElement();
        }

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The System.Configuration.ConfigurationElement to return the key for.</param>
        /// <returns>
        /// An <see cref="T:System.Object"></see> that acts as the key for the specified System.Configuration.ConfigurationElement.
        /// </returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // The address is used as the key exactly as written. Addresses that differ only in
            // case or a trailing slash therefore count as different entries.
            return ((ManagementEndpointConfigurationElement
)element).Address;
        }
    }
}
