// Stand-in for Enterprise Library Common (Microsoft.Practices.EnterpriseLibrary.Common.Configuration):
// configuration sources, the block container and the configuration element bases that the blocks build on.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>Names the configuration element class that configures the marked provider type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType)
        {
            ConfigurationType = configurationType;
        }

        public Type ConfigurationType { get; private set; }
    }

    /// <summary>Where the blocks read their configuration sections from.</summary>
    public interface IConfigurationSource
    {
        ConfigurationSection GetSection(string sectionName);
    }

    /// <summary>Reads sections from the application's configuration file.</summary>
    public class SystemConfigurationSource : IConfigurationSource
    {
        public ConfigurationSection GetSection(string sectionName)
        {
            return ConfigurationManager.GetSection(sectionName) as ConfigurationSection;
        }
    }

    /// <summary>Holds sections added in code.</summary>
    public class DictionaryConfigurationSource : IConfigurationSource
    {
        private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>();

        public void Add(string name, ConfigurationSection section) { sections[name] = section; }
        public bool Contains(string name) { return sections.ContainsKey(name); }
        public bool Remove(string name) { return sections.Remove(name); }

        public ConfigurationSection GetSection(string sectionName)
        {
            ConfigurationSection section;
            return sections.TryGetValue(sectionName, out section) ? section : null;
        }
    }

    /// <summary>
    /// Implemented by a block's settings section: builds the block's objects (for instance the
    /// logging block's LogWriter) from the configuration. (Reduced form of the real provider interface.)
    /// </summary>
    public interface ITypeRegistrationsProvider
    {
        /// <summary>Returns an instance of <paramref name="serviceType"/>, or null when this block does not make it.</summary>
        object CreateInstance(Type serviceType, IConfigurationSource configurationSource);
    }

    /// <summary>The container that hands out the blocks' objects built from a configuration source.</summary>
    public class EnterpriseLibraryContainer
    {
        /// <summary>The section names of the blocks, as registered by default.</summary>
        private static readonly string[] BlockSectionNames = { "loggingConfiguration" };
        private static readonly object CurrentLock = new object();
        private static volatile EnterpriseLibraryContainer current;
        private readonly IConfigurationSource configurationSource;
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        private EnterpriseLibraryContainer(IConfigurationSource configurationSource)
        {
            this.configurationSource = configurationSource;
        }

        /// <summary>The container in use; by default one over the application's configuration file.</summary>
        public static EnterpriseLibraryContainer Current
        {
            get
            {
                if (current == null)
                {
                    lock (CurrentLock)
                    {
                        if (current == null)
                        {
                            current = CreateDefaultContainer();
                        }
                    }
                }

                return current;
            }
            set { current = value; }
        }

        public static EnterpriseLibraryContainer CreateDefaultContainer()
        {
            return CreateDefaultContainer(new SystemConfigurationSource());
        }

        public static EnterpriseLibraryContainer CreateDefaultContainer(IConfigurationSource configurationSource)
        {
            return new EnterpriseLibraryContainer(configurationSource);
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        /// <summary>Gives the one instance of the type, built on first request by the block whose section is configured.</summary>
        public object GetInstance(Type serviceType)
        {
            lock (instances)
            {
                object instance;
                if (instances.TryGetValue(serviceType, out instance))
                {
                    return instance;
                }

                foreach (var sectionName in BlockSectionNames)
                {
                    var provider = configurationSource.GetSection(sectionName) as ITypeRegistrationsProvider;
                    instance = provider == null ? null : provider.CreateInstance(serviceType, configurationSource);
                    if (instance != null)
                    {
                        return instances[serviceType] = instance;
                    }
                }

                throw new ConfigurationErrorsException("No configuration section provides an instance of " + serviceType.FullName);
            }
        }
    }

    /// <summary>A configuration element with a name (its key in collections).</summary>
    public class NamedConfigurationElement : ConfigurationElement
    {
        public const string NameProperty = "name";

        public NamedConfigurationElement() { }

        public NamedConfigurationElement(string name) { Name = name; }

        [ConfigurationProperty(NameProperty, IsKey = true, DefaultValue = "")]
        public string Name
        {
            get { return (string)this[NameProperty]; }
            set { this[NameProperty] = value; }
        }

        internal void Load(XmlReader reader)
        {
            DeserializeElement(reader, false);
        }
    }

    /// <summary>A named element that also names a type (attribute "type").</summary>
    public class NameTypeConfigurationElement : NamedConfigurationElement
    {
        public const string TypeProperty = "type";

        public NameTypeConfigurationElement() { }

        public NameTypeConfigurationElement(string name, Type type) : base(name) { Type = type; }

        [ConfigurationProperty(TypeProperty, DefaultValue = "")]
        public string TypeName
        {
            get { return (string)this[TypeProperty]; }
            set { this[TypeProperty] = value; }
        }

        public Type Type
        {
            get { return string.IsNullOrEmpty(TypeName) ? null : System.Type.GetType(TypeName, true); }
            set { TypeName = value == null ? string.Empty : value.AssemblyQualifiedName; }
        }
    }

    /// <summary>A collection of named elements, in "add" elements.</summary>
    public class NamedElementCollection<T> : ConfigurationElementCollection, IEnumerable<T>
        where T : NamedConfigurationElement, new()
    {
        public void Add(T element) { BaseAdd(element, true); }
        public T Get(string name) { return name == null ? null : (T)BaseGet(name); }
        public bool Contains(string name) { return Get(name) != null; }
        public void Clear() { BaseClear(); }

        public new IEnumerator<T> GetEnumerator()
        {
            foreach (T element in (System.Collections.IEnumerable)this)
            {
                yield return element;
            }
        }

        protected override ConfigurationElement CreateNewElement() { return new T(); }
        protected override object GetElementKey(ConfigurationElement element) { return ((T)element).Name; }
    }

    /// <summary>
    /// A collection whose "add" elements are of different element classes: the class is named by the
    /// attribute <see cref="ElementTypeAttributeName"/>, or else by the ConfigurationElementTypeAttribute
    /// on the type named by the "type" attribute.
    /// </summary>
    public class PolymorphicConfigurationElementCollection<T> : NamedElementCollection<T>
        where T : NameTypeConfigurationElement, new()
    {
        protected virtual string ElementTypeAttributeName { get { return null; } }

        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            if (elementName != AddElementName)
            {
                return base.OnDeserializeUnrecognizedElement(elementName, reader);
            }

            Type elementType = null;
            var elementTypeName = ElementTypeAttributeName == null ? null : reader.GetAttribute(ElementTypeAttributeName);
            if (!string.IsNullOrEmpty(elementTypeName))
            {
                elementType = Type.GetType(elementTypeName, true);
            }
            else
            {
                var typeName = reader.GetAttribute(NameTypeConfigurationElement.TypeProperty);
                var providerType = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, true);
                var attribute = providerType == null ? null
                    : (ConfigurationElementTypeAttribute)Attribute.GetCustomAttribute(providerType, typeof(ConfigurationElementTypeAttribute));
                elementType = attribute == null ? typeof(T) : attribute.ConfigurationType;
            }

            var element = (T)Activator.CreateInstance(elementType);
            element.Load(reader);
            Add(element);
            return true;
        }
    }
}
