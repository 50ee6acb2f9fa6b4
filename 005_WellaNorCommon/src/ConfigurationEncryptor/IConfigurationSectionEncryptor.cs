namespace WellaNor.Common.ConfigurationEncryptor
{
    /// <summary>
    /// This interface includes method that is related with configuration section encryption
    /// </summary>
    internal interface IConfigurationSectionEncryptor
    {
        /// <summary>
        /// Encrypts a specified configuration section by using the specified protection provider.
        /// </summary>
        void ProtectConfigurationSection();

        /// <summary>
        /// Changes the value of the configuration option.
        /// </summary>
        /// <param name="name">The name of an option to change.</param>
        /// <param name="value">The new value of the option.</param>
        void SetConfigurationOption(string name, string value);
    }
}
