namespace EvteTo.RaldaVik.Installation.Common
{
    #region Using Directives

    using EvteTo.RaldaVik.ComponentHelper;

    #endregion

    /// <summary>
    /// This class represents information about a selected RaldaVik worker component.
    /// </summary>
    public abstract class WorkerInstallSettings : InstallBasicServerSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerInstallSettings"/> class.
        /// </summary>
        protected WorkerInstallSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerInstallSettings"/> class.
        /// </summary>
        /// <param name="component">The component.</param>
        protected WorkerInstallSettings(ComponentInfo component)
            : base(component)
        {
        }

        /// <summary>
        /// Gets or sets the name of the instance.
        /// </summary>
        /// <value>The name of the instance.</value>
        public string InstanceName { get; set; }

        /// <summary>
        /// Gets or sets the repository service host.
        /// </summary>
        /// <value>The instance of the repository service host.</value>
        public string RepositoryServiceHost { get; set; }

        /// <summary>
        /// Gets or sets the manager service host.
        /// </summary>
        /// <value>The instance of the manager service host.</value>
        public string ManagerServiceHost { get; set; }

        /// <summary>
        /// Gets or sets the product GUID.
        /// </summary>
        /// <value>The product GUID.</value>
        public string ProductGuid { get; set; }

        /// <summary>
        /// Gets or sets the name of the configuration file.
        /// </summary>
        /// <value>The name of the configuration file.</value>
        public string ConfigurationFile { get; set; }
    }
}
