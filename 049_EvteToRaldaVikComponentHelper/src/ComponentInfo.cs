namespace EvteTo.RaldaVik.ComponentHelper
{
    using System;

    /// <summary>
    /// Info of a component
    /// </summary>
    public class ComponentInfo
    {
        /// <summary>
        /// Initializes a new instance of the ComponentInfo class.
        /// </summary>
        /// <param name="displayName">The display name of the component</param>
        /// <param name="type">The type of the component</param>
        /// <param name="version">The component's version</param>
        /// <param name="installPath">The installation path for the component</param>
        /// <param name="registryKeyForCurrentVersion">The registry key of the current component's version</param>
        public ComponentInfo(string displayName, ComponentTypes? type, Version version, string installPath, string registryKeyForCurrentVersion)
        {
            // Version and InstallPath may be null when the install path or binary could not be
            // found; the instance is still built.
            this.DisplayName = displayName;
            this.Type = type;
            this.Version = version;
            this.InstallPath = installPath;
            this.RegistryKeyForCurrentVersion = registryKeyForCurrentVersion;
            // Every instance starts with no condition. Condition and RegistryKeyForCurrentVersion
            // are the only members that can change after construction.
            this.Condition = ComponentCondition.None;
        }

        /// <summary>
        /// Gets the display name for the component.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the component type
        /// </summary>
        public ComponentTypes? Type { get; private set; }

        /// <summary>
        /// Gets the installation path for the component
        /// </summary>
        public string InstallPath { get; private set; }

        /// <summary>
        /// Gets the version of the component
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// Gets or sets the condition of the component
        /// </summary>
        public ComponentCondition Condition { get; set; }

        /// <summary>
        /// Gets or sets the registry key for the current version of the component
        /// </summary>
        public string RegistryKeyForCurrentVersion { get; set; }
    }
}
