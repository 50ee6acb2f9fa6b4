namespace EvteTo.RaldaVik.ComponentHelper
{
    using System;

    /// <summary>
    /// Info of a component
    /// </summary>
    public class ComponentInfo
    {
        /// <summary>
        /// Initializes a new instance of the ComponentInfo class with no data.
        /// </summary>
        public ComponentInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ComponentInfo class with the data of another component.
        /// </summary>
        /// <param name="component">The component to copy</param>
        protected ComponentInfo(ComponentInfo component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            this.Name = component.Name;
            this.ComponentType = component.ComponentType;
            this.Version = component.Version;
            this.InstallDirectory = component.InstallDirectory;
            this.RegistryKey = component.RegistryKey;
            this.Condition = component.Condition;
        }

        /// <summary>
        /// Initializes a new instance of the ComponentInfo class.
        /// </summary>
        /// <param name="displayName">The display name of the component</param>
        /// <param name="type">The type of the component</param>
        /// <param name="version">The component's version</param>
        /// <param name="installPath">The installation path for the component</param>
        /// <param name="registryKeyForCurrentVersion">The registry key of the current component's version</param>
        public ComponentInfo(string displayName, ComponentTypes type, Version version, string installPath, string registryKeyForCurrentVersion)
        {
            // Version and InstallPath may be null when the install path or binary could not be
            // found; the instance is still built.
            this.Name = displayName;
            this.ComponentType = type;
            this.Version = version;
            this.InstallDirectory = installPath;
            this.RegistryKey = registryKeyForCurrentVersion;
            // Every instance starts with no condition.
            this.Condition = ComponentCondition.None;
        }

        /// <summary>
        /// Gets or sets the display name for the component.
        /// </summary>
        /// <value>The display name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the component type
        /// </summary>
        public ComponentTypes ComponentType { get; set; }

        /// <summary>
        /// Gets or sets the installation path for the component
        /// </summary>
        public string InstallDirectory { get; set; }

        /// <summary>
        /// Gets or sets the version of the component
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Gets or sets the condition of the component
        /// </summary>
        public ComponentCondition Condition { get; set; }

        /// <summary>
        /// Gets or sets the registry key for the current version of the component
        /// </summary>
        public string RegistryKey { get; set; }

        /// <summary>
        /// Changes the condition of the component. Derived components also store it where the
        /// component is registered.
        /// </summary>
        /// <param name="state">The new condition</param>
        /// <returns>True if the condition was changed</returns>
        public virtual bool ChangeCondition(ComponentCondition state)
        {
            this.Condition = state;
            return true;
        }
    }
}
