using System.Configuration;

namespace EvteTo.RaldaVik.Management.Agent
{
    /// <summary>
    /// Interface of the configuration manager wrapper.
    /// </summary>
    public interface IConfigurationManagerWrapper
    {
        /// <summary>
        /// Gets the configuration section corresponding to the provided name.
        /// </summary>
        /// <typeparam name="T">The configuration section type.</typeparam>
        /// <param name="sectionName">The name of the configuration section.</param>
        /// <returns>The configuration section.</returns>
        T GetSection<T>(string sectionName) where T : ConfigurationSection, new();

        /// <summary>
        /// Saves a given configuration section.
        /// </summary>
        /// <param name="configSection">The new configuration section that should be persisted in the configuration.</param>
        void SaveSection(ConfigurationSection configSection);

        /// <summary>
        /// Create a backup copy of the Management Agent configuration file.
        /// </summary>
        void BackupConfiguration();
    }
}
